// Stand-in for the Appodeal ads SDK (the old API the project calls): there is no ad to show, so nothing
// is loaded, caching a rewarded video fails, and show does nothing (both said in the device log).
using System.Collections.Generic;
using AppodealAds.Unity.Common;

namespace AppodealAds.Unity.Common
{
    public interface IInterstitialAdListener
    {
    }

    public interface INonSkippableVideoAdListener
    {
    }

    public interface IRewardedVideoAdListener
    {
        void onRewardedVideoFailedToLoad();
    }

    public interface IPermissionGrantedListener
    {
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

        private static IRewardedVideoAdListener _rewardedVideoListener;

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

        /// <summary>
        /// Always false, unlike Appodeal, where it tells whether an ad of the given types is
        /// loaded; canShow follows it, so nothing can show here.
        /// </summary>
        public static bool isLoaded(int adTypes) => false;

        public static bool isPrecache(int adTypes) => false;

        public static bool canShow(int adTypes) => isLoaded(adTypes);

        public static bool canShow(int adTypes, string placement) => isLoaded(adTypes);

        /// <summary>
        /// Gives default, a null name with amount zero, where Appodeal returns the reward set for
        /// the placement.
        /// </summary>
        public static KeyValuePair<string, double> getRewardParameters(string placement) => default;

        public static bool show(int adTypes) => show(adTypes, "default");

        public static bool show(int adTypes, string placement)
        {
            DeviceLog.Write("Appodeal", "no ad to show (" + placement + ")");
            return false;
        }
    }
}
