/*
 * Provides a lazily created singleton that survives scene loads and starts Amplitude analytics
 * with the key from SDKConstant, with session events and logging turned on.
 */
using Game;
using UnityEngine;

public class SDKAmplitude : MonoBehaviour
{
    private static SDKAmplitude _instance;

    public static SDKAmplitude Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("SDKAmplitude");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<SDKAmplitude>();
            }
            return _instance;
        }
    }

    private string appKey = SDKConstant.AMPLITUDE_KEY;

    /// <summary>
    /// Reading Instance alone does not start the SDK; Init has to be called separately.
    /// </summary>
    public void Init()
    {
        var amplitude = Amplitude.Instance;
        amplitude.trackSessionEvents(true);
        amplitude.logging = true;
        amplitude.init(appKey);
    }

}
