// Stand-in for the Appodeal ads SDK (the old API the project calls): there is no ad to show, so nothing
// is loaded, caching a rewarded video fails, and show does nothing (both said in the device log). Only a
// test may load an ad (LoadAdForTest); showing it then runs the listener's callbacks as the SDK would.
using System.Collections.Generic;
using AppodealAds.Unity.Common;

namespace AppodealAds.Unity.Common
{
    public interface IInterstitialAdListener
    {
        void onInterstitialLoaded(bool isPrecache);
        void onInterstitialFailedToLoad();
        void onInterstitialShown();
        void onInterstitialClosed();
        void onInterstitialClicked();
    }

    public interface INonSkippableVideoAdListener
    {
        void onNonSkippableVideoLoaded();
        void onNonSkippableVideoFailedToLoad();
        void onNonSkippableVideoShown();
        void onNonSkippableVideoFinished();
        void onNonSkippableVideoClosed(bool finished);
    }

    public interface IRewardedVideoAdListener
    {
        void onRewardedVideoLoaded();
        void onRewardedVideoFailedToLoad();
        void onRewardedVideoShown();
        void onRewardedVideoFinished(int amount, string name);
        void onRewardedVideoClosed(bool finished);
    }

    public interface IPermissionGrantedListener
    {
        void writeExternalStorageResponse(int result);
        void accessCoarseLocationResponse(int result);
    }
}

namespace AppodealAds.Unity.Api
{
    public class Appodeal
    {
        public const int INTERSTITIAL = 3;
        public const int REWARDED_VIDEO = 128;

        public enum LogLevel
        {
            Verbose
        }

        private static int _loaded;
        private static KeyValuePair<string, double> _reward;
        private static IRewardedVideoAdListener _rewardedVideoListener;

        /// <summary>Test hook: an ad of these types is loaded, with this reward for a rewarded video.</summary>
        public static void LoadAdForTest(int adTypes, string rewardCurrency = "", double rewardAmount = 0)
        {
            _loaded |= adTypes;
            _reward = new KeyValuePair<string, double>(rewardCurrency, rewardAmount);
        }

        public static void initialize(string appKey, int adTypes) => DeviceLog.Write("Appodeal", "initialized");

        public static void setLogLevel(LogLevel log)
        {
        }

        public static void requestAndroidMPermissions(IPermissionGrantedListener listener)
        {
        }

        public static void disableLocationPermissionCheck()
        {
        }

        public static void disableWriteExternalStoragePermissionCheck()
        {
        }

        public static void setTriggerOnLoadedOnPrecache(int adTypes, bool onLoadedTriggerBoth)
        {
        }

        public static void muteVideosIfCallsMuted(bool value)
        {
        }

        public static void setAutoCache(int adTypes, bool autoCache)
        {
        }

        public static void onResume()
        {
        }

        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener) => _rewardedVideoListener = listener;

        /// <summary>No ad network answers: a rewarded video that is not loaded fails to load.</summary>
        public static void cache(int adTypes)
        {
            if ((adTypes & REWARDED_VIDEO) != 0 && !isLoaded(REWARDED_VIDEO))
            {
                DeviceLog.Write("Appodeal", "rewarded video failed to load: no ad");
                _rewardedVideoListener?.onRewardedVideoFailedToLoad();
            }
        }

        public static bool isLoaded(int adTypes) => (_loaded & adTypes) != 0;

        public static bool isPrecache(int adTypes) => false;

        public static bool canShow(int adTypes) => isLoaded(adTypes);

        public static bool canShow(int adTypes, string placement) => isLoaded(adTypes);

        public static KeyValuePair<string, double> getRewardParameters(string placement) => _reward;

        public static bool show(int adTypes) => show(adTypes, "default");

        public static bool show(int adTypes, string placement)
        {
            if (!canShow(adTypes, placement))
            {
                DeviceLog.Write("Appodeal", "no ad to show (" + placement + ")");
                return false;
            }
            _loaded &= ~adTypes;
            if ((adTypes & REWARDED_VIDEO) != 0 && _rewardedVideoListener != null)
            {
                _rewardedVideoListener.onRewardedVideoShown();
                _rewardedVideoListener.onRewardedVideoFinished((int)_reward.Value, _reward.Key);
                _rewardedVideoListener.onRewardedVideoClosed(true);
            }
            return true;
        }
    }
}
