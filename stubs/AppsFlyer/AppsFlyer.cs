// Stand-in for the AppsFlyer SDK: the events it is given are kept in the process (TrackedEvents) and, in
// debug mode, written to the device log; nothing is sent, so no conversion data comes back.
using System.Collections.Generic;
using UnityEngine;

public class AppsFlyer : MonoBehaviour
{
    private static bool _isDebug;
    private static string _appId;
    private static string _devKey;

    /// <summary>Stand-in API: every event tracked so far with its values.</summary>
    public static readonly List<KeyValuePair<string, Dictionary<string, string>>> TrackedEvents = new List<KeyValuePair<string, Dictionary<string, string>>>();

    public static void setIsDebug(bool shouldEnable) => _isDebug = shouldEnable;

    public static void setAppID(string appleAppId) => _appId = appleAppId;

    public static void init(string devKey, string callbackObjectName) => _devKey = devKey;

    public static void trackEvent(string eventName, string eventValue)
        => trackRichEvent(eventName, new Dictionary<string, string> { { "eventValue", eventValue } });

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        TrackedEvents.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, eventValues));
        if (_isDebug)
            DeviceLog.Write("AppsFlyer", eventName + DeviceLog.Values(eventValues));
    }
}
