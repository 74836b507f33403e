/*
 * Wraps the Appodeal ad SDK as a lazily created singleton that persists across scenes and acts as
 * its listener for interstitial, non-skippable video, rewarded video and permission callbacks.
 * Init must run first: it looks up the game services, sets SDK options, initializes for rewarded
 * video and registers this object for rewarded callbacks. showRewardedVideo keeps the reward
 * description that the later finished callback needs. That callback only raises a flag, and Update
 * then reports the reward to the server and analytics. Closing an interstitial runs a one-shot
 * action that callers assign to _onInterstitialClosed.
 */
using UnityEngine;
using UnityEngine.UI;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;

public class SDKAppodeal : MonoBehaviour,
    IInterstitialAdListener, INonSkippableVideoAdListener, IRewardedVideoAdListener, IPermissionGrantedListener
{
    /// <summary>
    /// Invoked once when an interstitial closes and then cleared, so a caller must assign it again
    /// before each show.
    /// </summary>
    public System.Action _onInterstitialClosed;
    private string appKey = SDKConstant.APPODEAL_APPKEY;
    /// <summary>
    /// Toggled between two texts by the loaded and shown callbacks; nothing else in this class
    /// reads it.
    /// </summary>
    private string interstitialLabel = "CACHE INTERSTITIAL";

    int buttonWidth;
    int buttonHeight;
    int toggleSize;
    private GUIStyle buttonStyle;
    private bool testingToggle = false;
    private bool loggingToggle = false;

    public int countShow = 0;


    #region init SDK
    private static SDKAppodeal _instance;
    public static SDKAppodeal Instance
    {
        get
        {
            // Unity's overloaded null check is also true after the object has been destroyed, so a
            // new GameObject is created in that case as well.
            if (_instance == null)
            {
                GameObject go = new GameObject("SDKAppodeal");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<SDKAppodeal>();
            }
            return _instance;
        }
    }

    private Game.IServices _services;
    private Game.RewardVideoDescription _rewardData;

    public void Init()
    {
        var service = FindObjectOfType<Game.Services>();
        if (service != null)
        {
            _services = service.GetComponent<Game.IServices>();
        }
        else
        {
            Debug.Log("SDKAppodeal no finde Services");
        }

        Debug.Log("SDKAppodeal services " + _services);

        Appodeal.requestAndroidMPermissions(this);

        Appodeal.setLogLevel(Appodeal.LogLevel.Verbose);       // other logging option - Appodeal.LogLevel.None, Appodeal.LogLevel.Info
        Debug.Log("Appodeal Init");

        Appodeal.disableLocationPermissionCheck();
        Appodeal.disableWriteExternalStoragePermissionCheck();
        Appodeal.setTriggerOnLoadedOnPrecache(Appodeal.REWARDED_VIDEO, true);
        Appodeal.muteVideosIfCallsMuted(true);

        // Auto-caching plus an immediate cache request keep a rewarded video ready; initialize is
        // given only the rewarded video type, and the rewarded callbacks are set after it.
        Appodeal.setAutoCache(Appodeal.REWARDED_VIDEO, true);
        Appodeal.initialize(this.appKey, Appodeal.REWARDED_VIDEO);
        Appodeal.setRewardedVideoCallbacks(this);
        Appodeal.cache(Appodeal.REWARDED_VIDEO);
    }
    #endregion

    #region Interstitial
    public bool showInterstitial()
    {
        // Precache ads are not shown here; when none is ready, a load is started and false lets
        // the caller carry on without an ad.
        if (Appodeal.isLoaded(Appodeal.INTERSTITIAL) && !Appodeal.isPrecache(Appodeal.INTERSTITIAL))
        {
            Appodeal.show(Appodeal.INTERSTITIAL);
            return true;
        }
        else
        {
            Appodeal.cache(Appodeal.INTERSTITIAL);
            return false;
        }
    }
    #endregion

    #region Rewarded Video
    public void showRewardedVideo(Game.RewardVideoDescription data)
    {
        // Stored for OnCompleteVideoAd, which reads its Id once the SDK reports the video
        // finished; a later call overwrites it.
        _rewardData = data;
        UnityEngine.Debug.Log("Reward currency: "
              + Appodeal.getRewardParameters(data.PlacementName).Key
              + ", amount: "
              + Appodeal.getRewardParameters(data.PlacementName).Value);

        if (Appodeal.canShow(Appodeal.REWARDED_VIDEO, data.PlacementName))
        {
            Appodeal.show(Appodeal.REWARDED_VIDEO, data.PlacementName);
        }
        // A cache request follows whether or not a video was shown, so the next one starts
        // loading.
        Appodeal.cache(Appodeal.REWARDED_VIDEO);
    }

    public bool IsCanShowRewardedVideo()
    {
        // Checks without a placement name, unlike showRewardedVideo.
        return Appodeal.canShow(Appodeal.REWARDED_VIDEO);
    }

    #endregion

    #region Lifecycle
    void OnApplicationFocus(bool hasFocus)
    {
        // Resumes the SDK each time the app regains focus; losing focus does nothing here.
        if (hasFocus)
        {
            Appodeal.onResume();
        }
    }
    #endregion

    #region Interstitial callback handlers

    public void onInterstitialLoaded(bool isPrecache)
    {
        this.interstitialLabel = "SHOW INTERSTITIAL";
        UnityEngine.Debug.Log("Interstitial loaded");
    }

    public void onInterstitialFailedToLoad()
    {
        UnityEngine.Debug.Log("Interstitial failed to load");
    }

    public void onInterstitialShown()
    {
        this.interstitialLabel = "CACHE INTERSTITIAL";
        UnityEngine.Debug.Log("Interstitial opened");
    }

    public void onInterstitialClicked()
    {
        UnityEngine.Debug.Log("Interstitial clicked");
    }

    public void onInterstitialClosed()
    {
        UnityEngine.Debug.Log("Interstitial closed");

        if (_onInterstitialClosed != null)
        {
            _onInterstitialClosed();
            _onInterstitialClosed = null;
        }
    }

    #endregion

    #region NonSkippable Video callback handlers

    public void onNonSkippableVideoLoaded()
    {
        UnityEngine.Debug.Log("NonSkippable Video loaded");
    }

    public void onNonSkippableVideoFailedToLoad()
    {
        UnityEngine.Debug.Log("NonSkippable Video failed to load");
    }

    public void onNonSkippableVideoShown()
    {
        UnityEngine.Debug.Log("NonSkippable Video opened");
    }

    public void onNonSkippableVideoClosed(bool isFinished)
    {
        UnityEngine.Debug.Log("NonSkippable Video, finished:" + isFinished);
    }

    public void onNonSkippableVideoFinished()
    {
        UnityEngine.Debug.Log("NonSkippable Video finished");
    }

    #endregion

    #region Rewarded votes Video callback handlers

    public void onRewardedVideoLoaded()
    {
        UnityEngine.Debug.Log("Rewarded Video loaded");
    }

    public void onRewardedVideoFailedToLoad()
    {
        UnityEngine.Debug.Log("Rewarded Video failed to load");
    }

    public void onRewardedVideoShown()
    {
        UnityEngine.Debug.Log("Rewarded Video opened");
    }

    public void onRewardedVideoClosed(bool isFinished)
    {
        // Closing only logs; the reward itself arrives through onRewardedVideoFinished.
        UnityEngine.Debug.Log("Rewarded Video closed, finished:" + isFinished);
    }

    public void OnCompleteVideoAd()
    {
        // Looks the services up again instead of using _services, and needs _rewardData from the
        // last showRewardedVideo call. It sends the player's NetId and the reward id to the
        // server, then reports the same id with its description from the reward video manager to
        // analytics.
        Game.IServices services = FindObjectOfType<Game.Services>();
        Game.IPlayer player = services.GetService<Game.IPlayer>();
        services.GetService<Game.IClientTransmitter>(). OnRewardedVideoFinished(player.NetId, _rewardData.Id);
        services.GetService<Game.IGameAnalytics>().ReportShowRewardVideo(_rewardData.Id, 
            services.GetService<Game.IRewardVideoManager>().GetRewadVideo(_rewardData.Id));
    }
    /// <summary>
    /// Set by the finished callback and consumed by the next Update, so the reward report runs
    /// inside Unity's frame loop; several finishes before one Update produce a single report.
    /// </summary>
    private bool addReward = false;
    private void Update()
    {
        if (addReward)
        {
            OnCompleteVideoAd();
            addReward = false;
        }
    }
    public void onRewardedVideoFinished(int amount, string name)
    {
        addReward = true;
        UnityEngine.Debug.Log("Rewarded Video Reward: " + amount + " " + name);
    }
    #endregion

    #region Android permissions callback handlers

    public void writeExternalStorageResponse(int result)
    {
        // A result of 0 is logged as granted and any other value as refused.
        if (result == 0)
        {
            UnityEngine.Debug.Log("WRITE_EXTERNAL_STORAGE permission granted");
        }
        else
        {

            UnityEngine.Debug.Log("WRITE_EXTERNAL_STORAGE permission grant refused");
        }
    }

    public void accessCoarseLocationResponse(int result)
    {

        if (result == 0)
        {
            UnityEngine.Debug.Log("ACCESS_COARSE_LOCATION permission granted");
        }
        else
        {
            UnityEngine.Debug.Log("ACCESS_COARSE_LOCATION permission grant refused");
        }
    }
    #endregion
}
