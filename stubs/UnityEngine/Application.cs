// Stand-in for UnityEngine.Application: real folders for the data paths (set by the host with
// Configure), Quit ending the frame loop, and the player settings the scripts read or set.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public static class Application
    {
        private static string _dataPath = Path.Combine(AppContext.BaseDirectory, "Data");
        private static string _persistentDataPath = Path.Combine(AppContext.BaseDirectory, "Persistent");

        /// <summary>Stand-in API: where the program's data (and its StreamingAssets) and its persistent files live.</summary>
        public static void Configure(string dataPath, string persistentDataPath)
        {
            _dataPath = Path.GetFullPath(dataPath);
            _persistentDataPath = Path.GetFullPath(persistentDataPath);
            Directory.CreateDirectory(_persistentDataPath);
            PlayerPrefs.Unload();
        }

        public static string dataPath => _dataPath;

        public static string streamingAssetsPath => Path.Combine(_dataPath, "StreamingAssets");

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(_persistentDataPath);
                return _persistentDataPath;
            }
        }

        public static string temporaryCachePath => Path.Combine(persistentDataPath, "Cache");

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        public static int targetFrameRate { get; set; } = -1;

        public static string version { get; set; } = "1.0";

        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            EngineLoop.RequestQuit();
        }

        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
    }

    public enum SystemLanguage
    {
        English = 10
    }
}
