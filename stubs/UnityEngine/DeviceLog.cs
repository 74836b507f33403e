// Stand-in for the device's own log (Android's logcat), where the native SDKs write apart from Unity's
// Debug log, which the game switches off: each line goes to the program's standard output.
using System.Collections.Generic;
using System.Linq;

internal static class DeviceLog
{
    public static void Write(string sdk, string text) => System.Console.WriteLine("[" + sdk + "] " + text);

    /// <summary>An event's values as "key=value, …" (nothing when it has none).</summary>
    public static string Values<T>(IEnumerable<KeyValuePair<string, T>> values)
        => values == null ? "" : " " + string.Join(", ", values.Select(v => v.Key + "=" + v.Value));
}
