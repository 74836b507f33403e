// Stand-in for the Amplitude analytics SDK: the events and user properties it is given are kept in the
// process (LoggedEvents, UserProperties) and, with logging on, written to the device log; nothing is sent.
using System.Collections.Generic;

public class Amplitude
{
    private static Amplitude _instance;
    private string _apiKey;
    private bool _trackSessionEvents;

    public bool logging;

    public static Amplitude Instance => _instance ?? (_instance = new Amplitude());

    /// <summary>Stand-in API: every event logged so far, with its properties (null when it had none).</summary>
    public List<KeyValuePair<string, IDictionary<string, object>>> LoggedEvents { get; } = new List<KeyValuePair<string, IDictionary<string, object>>>();

    /// <summary>Stand-in API: the user's properties as set so far.</summary>
    public Dictionary<string, object> UserProperties { get; } = new Dictionary<string, object>();

    public void init(string apiKey) => _apiKey = apiKey;

    public void trackSessionEvents(bool enabled) => _trackSessionEvents = enabled;

    public void setUserId(string userId)
    {
    }

    public void setUserProperty(string property, int value) => UserProperties[property] = value;

    public void setUserProperty(string property, string value) => UserProperties[property] = value;

    public void addUserProperty(string property, int value)
        => UserProperties[property] = (UserProperties.TryGetValue(property, out object old) && old is int i ? i : 0) + value;

    public void logEvent(string evt) => logEvent(evt, null);

    public void logEvent(string evt, IDictionary<string, object> properties)
    {
        LoggedEvents.Add(new KeyValuePair<string, IDictionary<string, object>>(evt, properties));
        if (logging)
            DeviceLog.Write("Amplitude", evt + DeviceLog.Values(properties));
    }
}
