using UnityEngine;

/// <summary>
/// Push notifications. No push service is part of this build, so Init only records that the SDK
/// was started.
/// </summary>
public class SDKOneSignal : MonoBehaviour
{
    private static SDKOneSignal _instance;

    public static SDKOneSignal Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("SDKOneSignal");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<SDKOneSignal>();
            }
            return _instance;
        }
    }

    private string appKey = SDKConstant.ONE_SIGNAL;

    public void Init()
    {
        Debug.Log("SDKOneSignal: no push service for " + appKey);
    }
}
