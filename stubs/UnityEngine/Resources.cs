// Stand-in for UnityEngine.Resources and TextAsset. Resources.Load finds first what the host registered
// (Resources.Register, the stand-in's own API: prefabs and assets the host builds), then files under
// <Application.dataPath>/Resources/: <path>.json for a ScriptableObject (of the class its "m_Script" names,
// else the type asked for; fields read with JsonUtility before Awake and OnEnable), <path>.txt/.json/.bytes/.csv/.xml for a TextAsset. There is no art:
// a Sprite, Texture, AudioClip, AnimationClip, Material and the like always loads as a blank object
// named after the path. Anything else not found (a prefab the host did not register) is null, as in Unity.
// What was loaded is kept, so loading a path again gives the same object.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> _registered = new Dictionary<string, Object>();
        private static readonly Dictionary<(string, Type), Object> _loaded = new Dictionary<(string, Type), Object>();
        private static readonly string[] _textExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml" };

        /// <summary>
        /// Stand-in API: makes an asset loadable at a Resources path. A GameObject becomes a prefab: it leaves
        /// the scene (no longer found, ticked or unloaded) and counts as active for its clones; build it
        /// inactive so its scripts do not wake.
        /// </summary>
        public static void Register(string path, Object asset)
        {
            if (asset is GameObject prefab)
            {
                World.Unregister(prefab);
                prefab._activeSelf = true;
            }
            _registered[path] = asset;
        }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null)
                return null;
            if (_registered.TryGetValue(path, out Object asset))
            {
                if (systemTypeInstance.IsInstanceOfType(asset))
                    return asset;
                return asset is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance) ? go.GetComponent(systemTypeInstance) : null;
            }
            if (_loaded.TryGetValue((path, systemTypeInstance), out asset))
                return asset;
            string file = Path.Combine(Application.dataPath, "Resources", path);
            string name = Path.GetFileName(path);
            if (systemTypeInstance.IsAssignableFrom(typeof(ScriptableObject)) && File.Exists(file + ".json") || typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance))
            {
                if (!File.Exists(file + ".json"))
                    return null;
                // One asset per path, whatever type it is asked for as (an asset field may be of a base type or Object).
                if (!_loaded.TryGetValue((path, typeof(ScriptableObject)), out asset))
                    asset = ScriptableObject.FromAsset(systemTypeInstance, name, File.ReadAllText(file + ".json"), so => _loaded[(path, typeof(ScriptableObject))] = so);
                return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
            }
            if (systemTypeInstance == typeof(TextAsset))
            {
                string found = _textExtensions.Select(e => file + e).FirstOrDefault(File.Exists);
                asset = found == null ? null : new TextAsset(File.ReadAllBytes(found)) { name = name };
            }
            else
                asset = Blank(systemTypeInstance, name);
            if (asset != null)
                _loaded[(path, systemTypeInstance)] = asset;
            return asset;
        }

        /// <summary>A blank stand-in for an art asset (there is none here); null for objects that carry data or live in scenes.</summary>
        internal static Object Blank(Type type, string name)
        {
            if (type.IsAbstract || typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type)
                || typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(TextAsset) || type == typeof(AssetBundle) || type == typeof(Object))
                return null;
            var blank = (Object)Activator.CreateInstance(type, true);
            blank.name = name;
            return blank;
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object => FindAll(typeof(T)).Cast<T>().ToArray();

        private static IEnumerable<Object> FindAll(Type type)
        {
            IEnumerable<Object> prefabParts = _registered.Values.OfType<GameObject>()
                .SelectMany(p => p.GetComponentsInChildren<Transform>(true))
                .SelectMany(t => new Object[] { t.gameObject }.Concat(t.gameObject._components));
            return World.FindAll(type, true).Concat(prefabParts).Concat(_registered.Values).Concat(_loaded.Values)
                .Where(o => !Object.IsNull(o) && type.IsInstanceOfType(o)).Distinct();
        }

        internal static Object FindByInstanceId(int instanceId, Type type) => FindAll(type).FirstOrDefault(o => o.GetInstanceID() == instanceId);

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }

        /// <summary>Forgets what was registered and loaded (EngineLoop.Reset).</summary>
        internal static void Clear()
        {
            _registered.Clear();
            _loaded.Clear();
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        public TextAsset(string text)
        {
            _bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
        }

        internal TextAsset(byte[] bytes)
        {
            _bytes = bytes;
        }

        public string text => Encoding.UTF8.GetString(_bytes).TrimStart('\uFEFF');
    }
}
