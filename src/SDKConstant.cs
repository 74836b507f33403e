/// <summary>
/// Holds static string keys read by the SDK wrappers: the Appodeal, MRGS and MyTracker wrappers
/// copy theirs into fields when created, and SDKManager passes the AppsFlyer key to AppsFlyer.init.
/// </summary>
public class SDKConstant
{
    public static string APPODEAL_APPKEY = "YOUR_APPODEAL_APP_KEY";
    public static string ONE_SIGNAL = "YOUR_ONESIGNAL_APP_ID";
    public static string APPSFLYER_ANDROID = "YOUR_APPSFLYER_DEV_KEY";
    public static string AMPLITUDE_KEY = "YOUR_AMPLITUDE_API_KEY";
    public static string MY_TRAKER_KEY = "YOUR_MYTRACKER_SDK_KEY";
    public static string MRGS_APP_SECRET = "YOUR_MRGS_APP_SECRET";

}
