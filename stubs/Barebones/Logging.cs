// Stand-in for Barebones MSF's loggers and helpers: Logs (BarebonesLogger.dll, global namespace),
// Barebones.Logging.Debug and Barebones.Utils.BmHelper. The loggers write through Unity's Debug.
using UnityEngine;

public static class Logs
{
    public static void Info(object message) => Debug.Log(message);

    public static void Warn(object message) => Debug.LogWarning(message);

    public static void Error(object message) => Debug.LogError(message);
}

namespace Barebones.Logging
{
    public static class Debug
    {
        public static void Log(object message) => UnityEngine.Debug.Log(message);
    }
}

namespace Barebones.Utils
{
    public static class BmHelper
    {
        /// <summary>The colour as six hex digits, RRGGBB.</summary>
        public static string ColorToHex(Color32 color) => color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
    }
}
