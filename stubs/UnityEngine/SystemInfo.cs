// Stand-in for UnityEngine.SystemInfo: the device's id is a GUID, set per program with
// SetDeviceUniqueIdentifier (stand-in API), else made once and kept in a file under persistentDataPath.
using System;
using System.IO;

namespace UnityEngine
{
    public static class SystemInfo
    {
        private static string _deviceId;

        /// <summary>Stand-in API: the id this program reports (two clients with two ids are two players).</summary>
        public static void SetDeviceUniqueIdentifier(string id) => _deviceId = id;

        public static string deviceUniqueIdentifier
        {
            get
            {
                if (_deviceId != null)
                    return _deviceId;
                string path = Path.Combine(Application.persistentDataPath, "device-id.txt");
                if (!File.Exists(path))
                    File.WriteAllText(path, Guid.NewGuid().ToString());
                return File.ReadAllText(path).Trim();
            }
        }
    }
}
