/*
 * log4net appender that renders each event through its layout and sends it to the Unity console at
 * a matching severity.
 */
using log4net.Appender;
using log4net.Core;
using UnityEngine;

internal class UnityAppender : AppenderSkeleton
{
    protected override void Append(LoggingEvent loggingEvent)
    {
        string message = RenderLoggingEvent(loggingEvent);

        // The levels are checked from most to least severe, so each event reaches exactly one
        // call. Error and above, Fatal included, use LogError; Warn uses LogWarning; lower levels
        // use Log.
        if (Level.Compare(loggingEvent.Level, Level.Error) >= 0)
        {
            Debug.LogError(message);
            return;
        }

        if (Level.Compare(loggingEvent.Level, Level.Warn) >= 0)
        {
            Debug.LogWarning(message);
            return;
        }

        Debug.Log(message);
    }
}
