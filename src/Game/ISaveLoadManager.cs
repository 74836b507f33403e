/*
 * Strings are saved, loaded with an optional default, checked and cleared, all keyed by string.
 */
namespace Game
{
    public interface ISaveLoadManager
    {
        void SaveString(string key, string data);
        /// <summary>
        /// defaultData is null unless given, so callers that omit it must handle a null result.
        /// </summary>
        string LoadString(string key, string defaultData = null);
        bool HasSaveToKey(string key);
        void ClearSaveForKey(string key);
    }
}
