// Stand-in for the MRGS SDK: it logs its start and the sessions' starts and stops; there is no MRGS
// server, so no server data reaches the delegate.
using UnityEngine;

namespace MRGS
{
    public interface IMRGSServerDataDelegate
    {
        void loadServerDataDidFinished(string jsonString);
    }

    public class MRGService
    {
        private static MRGService _instance;
        private IMRGSServerDataDelegate _serverDataDelegate;

        public static MRGService getInstance() => _instance ?? (_instance = new MRGService());

        public void init(IMRGSServerDataDelegate serverDataDelegate, string appId, string secret)
        {
            _serverDataDelegate = serverDataDelegate;
            Debug.Log("MRGS: started, app " + appId);
        }

        public void onStart() => Debug.Log("MRGS: session started");

        public void onStop() => Debug.Log("MRGS: session stopped");
    }
}
