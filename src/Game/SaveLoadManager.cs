/*
 * Stores and reads strings by key through Unity's PlayerPrefs with no caching or transformation;
 * LoadString returns the supplied default when the key is missing, and the other two calls check
 * or delete single keys.
 */
using UnityEngine;

namespace Game
{
    public class SaveLoadManager : ISaveLoadManager
    {
        void ISaveLoadManager.SaveString(string key, string data)
        {
            PlayerPrefs.SetString(key, data);
        }
        
        string ISaveLoadManager.LoadString(string key, string defaultData)
        {
            return PlayerPrefs.GetString(key, defaultData);
        }

        bool ISaveLoadManager.HasSaveToKey(string key)
        {
            return PlayerPrefs.HasKey(key);
        }

        void ISaveLoadManager.ClearSaveForKey(string key)
        {
            PlayerPrefs.DeleteKey(key);
        }
    }
}
