// Stand-in for myTracker (Mycom.Tracker.Unity): it logs the tracker's start and the sessions' pauses and
// resumes it is told of; nothing is sent.
using UnityEngine;

namespace Mycom.Tracker.Unity
{
    public static class MyTracker
    {
        private static string _trackerId;

        public static void Create(string trackerId) => _trackerId = trackerId;

        public static void Init() => Debug.Log("MyTracker: started, tracker " + _trackerId);

        public static void OnPause(bool pause) => Debug.Log("MyTracker: session " + (pause ? "paused" : "resumed"));
    }
}
