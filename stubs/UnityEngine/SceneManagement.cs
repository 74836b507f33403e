// Stand-in for UnityEngine.SceneManagement: scenes are built by the builders the host registers for
// their names; loading one replaces the objects of the loaded scenes (Single) or adds to them (Additive).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    /// <summary>
    /// Carries only a name, unlike Unity's Scene, which also has handle, path, buildIndex, isLoaded
    /// and rootCount; since equality here compares the struct's fields, two scenes of one name
    /// compare equal.
    /// </summary>
    public struct Scene
    {
        internal string _name;

        public string name => _name;

        public override string ToString() => _name;
    }

    public static class SceneManager
    {
        internal const int DontDestroyOnLoadHandle = -1;
        private static readonly Dictionary<string, Action> _builders = new Dictionary<string, Action>();
        private static readonly Dictionary<int, string> _loaded = new Dictionary<int, string>();
        private static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> _pending = new List<(string, LoadSceneMode, AsyncOperation)>();
        private static int _nextHandle = 1;
        private static int _activeHandle;
        private static int? _loadingHandle;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static event UnityAction<Scene> sceneUnloaded;

        /// <summary>Stand-in API: registers what builds a scene's objects when the scene of that name loads (the host's scene builders).</summary>
        public static void RegisterScene(string sceneName, Action builder) => _builders[sceneName] = builder;

        internal static int CreationSceneHandle
        {
            get
            {
                if (_loadingHandle.HasValue)
                    return _loadingHandle.Value;
                if (_activeHandle == 0)
                {
                    _activeHandle = _nextHandle++;
                    _loaded[_activeHandle] = "Untitled";
                }
                return _activeHandle;
            }
        }

        internal static Scene GetSceneByHandle(int handle)
        {
            if (handle == DontDestroyOnLoadHandle)
                return new Scene { _name = "DontDestroyOnLoad" };
            return new Scene { _name = _loaded.TryGetValue(handle, out string n) ? n : null };
        }

        public static Scene GetActiveScene()
        {
            int handle = CreationSceneHandle;
            return GetSceneByHandle(_loadingHandle.HasValue ? _activeHandle : handle);
        }

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            CheckKnown(sceneName);
            _pending.Add((sceneName, mode, null));
        }

        /// <summary>
        /// For a name with no registered builder this still returns an operation, which completes
        /// at the next ProcessPendingLoads without loading anything, whereas Unity logs the error
        /// and returns null.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            CheckKnown(sceneName);
            var op = new AsyncOperation();
            _pending.Add((sceneName, mode, op));
            return op;
        }

        private static void CheckKnown(string sceneName)
        {
            if (!_builders.ContainsKey(sceneName))
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
        }

        /// <summary>Loads the scenes asked for since the last frame (Unity loads them at the start of the next frame).</summary>
        internal static void ProcessPendingLoads()
        {
            if (_pending.Count == 0)
                return;
            var pending = _pending.ToList();
            _pending.Clear();
            foreach ((string name, LoadSceneMode mode, AsyncOperation op) in pending)
            {
                if (op != null && !op.allowSceneActivation)
                {
                    // Unity holds a load at 90% until the script lets the scene activate.
                    op.Progress = 0.9f;
                    _pending.Add((name, mode, op));
                    continue;
                }
                if (!_builders.TryGetValue(name, out Action builder))
                {
                    op?.Complete();
                    continue;
                }
                if (mode == LoadSceneMode.Single)
                {
                    foreach (int handle in _loaded.Keys.ToList())
                        Unload(handle);
                }
                int newHandle = _nextHandle++;
                _loaded[newHandle] = name;
                if (mode == LoadSceneMode.Single || _activeHandle == 0)
                    _activeHandle = newHandle;
                _loadingHandle = newHandle;
                try
                {
                    EngineLoop.Guard(builder);
                }
                finally
                {
                    _loadingHandle = null;
                }
                op?.Complete();
                sceneLoaded?.Invoke(GetSceneByHandle(newHandle), mode);
            }
        }

        private static void Unload(int handle)
        {
            foreach (GameObject go in World.Roots().Where(g => g._sceneHandle == handle).ToList())
                World.DestroyNow(go);
            Scene scene = GetSceneByHandle(handle);
            _loaded.Remove(handle);
            if (_activeHandle == handle)
                _activeHandle = 0;
            sceneUnloaded?.Invoke(scene);
        }

        /// <summary>Stand-in API: loads a scene now, outside the frame loop (the program's first scene).</summary>
        public static void LoadFirstScene(string sceneName)
        {
            LoadScene(sceneName);
            ProcessPendingLoads();
        }

        internal static void Reset()
        {
            _loaded.Clear();
            _pending.Clear();
            _activeHandle = 0;
            _loadingHandle = null;
            sceneLoaded = null;
            sceneUnloaded = null;
        }
    }
}
