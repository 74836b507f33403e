// Stand-in for the MRGS SDK: it writes its start and the sessions' starts and stops to the device log; there
// is no MRGS server, so no server data reaches the delegate.

namespace MRGS
{
    public interface IMRGSServerDataDelegate
    {
    }

    public class MRGService
    {
        private static MRGService _instance;

        public static MRGService getInstance() => _instance ?? (_instance = new MRGService());

        public void init(IMRGSServerDataDelegate serverDataDelegate, string appId, string secret)
            => DeviceLog.Write("MRGS", "started, app " + appId);

        public void onStart() => DeviceLog.Write("MRGS", "session started");

        public void onStop() => DeviceLog.Write("MRGS", "session stopped");
    }
}
