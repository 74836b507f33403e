// Stand-in for myTracker (Mycom.Tracker.Unity): it writes the tracker's start and the sessions' pauses and
// resumes it is told of to the device log; nothing is sent.

namespace Mycom.Tracker.Unity
{
    public static class MyTracker
    {
        private static string _trackerId;

        public static void Create(string trackerId) => _trackerId = trackerId;

        public static void Init() => DeviceLog.Write("MyTracker", "started, tracker " + _trackerId);

        public static void OnPause(bool pause) => DeviceLog.Write("MyTracker", "session " + (pause ? "paused" : "resumed"));
    }
}
