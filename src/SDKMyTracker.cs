/*
 * Creates and starts the MyTracker SDK from a lazily created singleton that persists across
 * scenes, and reports app pauses to it.
 */
using Mycom.Tracker.Unity;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SDKMyTracker : MonoBehaviour
{

    private string appKey = SDKConstant.MY_TRAKER_KEY;


    #region init
    private static SDKMyTracker _instance;
    public static SDKMyTracker Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("SDKMyTracker");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<SDKMyTracker>();
            }
            return _instance;
        }
    }



    public void Init()
    {
        // The tracker is created with the SDKConstant key before Init is called.
        MyTracker.Create(this.appKey);

        MyTracker.Init();
    }

  


    public void OnApplicationPause(bool pause)
    {
        // Both pause and resume are passed through, since the flag tells the tracker which one
        // happened.
        MyTracker.OnPause(pause);
    }
    #endregion

}
