/*
 * Starts the MRGS SDK from a lazily created singleton that persists across scenes, and forwards
 * app focus changes to it.
 */
using UnityEngine;
using MRGS;

public class SDKMRGService : MonoBehaviour
{
    private string appKey = SDKConstant.MRGS_APP_SECRET;

    #region init SDK
    private static SDKMRGService _instance;
    public static SDKMRGService Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("SDKMRGService");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<SDKMRGService>();
            }
            return _instance;
        }
    }

    public void Init()
    {
        // Passes a delegate that ignores the server data JSON, a fixed app id and the secret from
        // SDKConstant.
        MRGService.getInstance().init(new LoadServerDataDelegate(), "YOUR_MRGS_APP_ID", this.appKey);

    }

    class LoadServerDataDelegate : IMRGSServerDataDelegate
    {
        public void loadServerDataDidFinished(string jsonString)
        {

        }

    }

    void OnApplicationFocus(bool hasFocus)
    {
        // Gaining focus calls onStart and losing it calls onStop, so the SDK sees each foreground
        // period.
        if (hasFocus)
        {
            MRGService.getInstance().onStart();
        }
        else
        {
            MRGService.getInstance().onStop();
        }
    }
    #endregion
}
