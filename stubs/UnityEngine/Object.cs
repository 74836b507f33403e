// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform, ScriptableObject): Unity's lifecycle and lifetime rules, run by EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Models Unity's object world in memory: objects count as null once flagged destroyed, game
    /// objects hold component lists and a parent–child transform tree, and World keeps the
    /// registries that the find and destroy calls work from. Lifecycle looks up message methods by
    /// reflection and caches them per type and name, calling Awake, OnEnable, OnDisable and
    /// OnDestroy as activation, enabling and destruction change. AttachRaw puts the owner in a
    /// thread-static slot while a component is constructed, so the component's constructor can read
    /// its game object. Cloner builds the copied hierarchy first and then copies serialized fields,
    /// using a map that points references inside the original at their counterparts in the copy.
    /// </summary>
    public class Object
    {
        private static int _nextInstanceId;
        private readonly int _instanceId = ++_nextInstanceId;
        private string _name;
        internal bool _destroyed;
        internal bool _destroyPending;

        public virtual string name
        {
            get => _name ?? string.Empty;
            set => _name = value;
        }

        public int GetInstanceID() => _instanceId;

        public override int GetHashCode() => _instanceId;

        public override bool Equals(object other)
        {
            if (other is Object o)
                return this == o;
            return other == null && _destroyed;
        }

        public override string ToString() => name + " (" + GetType().FullName + ")";

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o._destroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull || yNull)
                return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object exists) => !IsNull(exists);

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj) || obj._destroyPending)
                return;
            EngineLoop.ScheduleDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // For an object that has a parent, this stub marks that object's whole root hierarchy
            // as kept across loads, unlike Unity, which logs a warning that DontDestroyOnLoad
            // works only for root game objects and keeps nothing.
            if (go != null)
                go.transform.root.gameObject.SetSceneRecursive(SceneManager.DontDestroyOnLoadHandle);
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => Instantiate(original, position, rotation, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            T clone = (T)Cloner.Clone(original, parent, false, true, position, rotation);
            return clone;
        }

        public static T FindObjectOfType<T>() where T : Object => World.FindAll(typeof(T), false).OfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => World.FindAll(typeof(T), false).OfType<T>().ToArray();

        public static Object[] FindObjectsOfType(Type type) => World.FindAll(type, false).ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal int _sceneHandle;
        private Transform _transform;

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool register)
        {
            this.name = name;
            _sceneHandle = SceneManager.CreationSceneHandle;
            _transform = (Transform)AttachRaw(typeof(RectTransform));
            World.Register(this);
        }

        public Transform transform => _transform;

        /// <summary>
        /// Any string is stored and compared in this stub, unlike Unity, which raises an error when
        /// a tag that is not defined in the project is assigned.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// Any integer is accepted in this stub, unlike Unity, which logs an error and refuses a
        /// layer outside the range 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy => !_destroyed && _activeSelf && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy);

        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (_activeSelf == value || _destroyed)
                return;
            bool wasActive = activeInHierarchy;
            _activeSelf = value;
            bool isActive = activeInHierarchy;
            if (!wasActive && isActive)
                Lifecycle.Activate(this);
            else if (wasActive && !isActive)
                Lifecycle.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform) || componentType == typeof(Transform))
                return _transform;
            Component c = AttachRaw(componentType);
            if (activeInHierarchy)
                Lifecycle.Awaken(c);
            return c;
        }

        internal Component AttachRaw(Type componentType)
        {
            Component.Constructing = this;
            try
            {
                Component c = (Component)Activator.CreateInstance(componentType, true);
                c._gameObject = this;
                _components.Add(c);
                return c;
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
            finally
            {
                Component.Constructing = null;
            }
        }

        internal void SetSceneRecursive(int handle)
        {
            _sceneHandle = handle;
            foreach (Transform child in _transform)
                child.gameObject.SetSceneRecursive(handle);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
                if (!c._destroyed && type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public T[] GetComponents<T>() => _components.Where(c => !c._destroyed).OfType<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            CollectInChildren(result, includeInactive);
            return result.ToArray();
        }

        private void CollectInChildren<T>(List<T> result, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                return;
            result.AddRange(GetComponents<T>());
            foreach (Transform child in _transform)
                child.gameObject.CollectInChildren(result, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = _transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null)
                    return c;
            }
            return default;
        }
    }

    public class Component : Object
    {
        [ThreadStatic] internal static GameObject Constructing;
        internal GameObject _gameObject;
        internal bool _awoken;
        internal bool _started;
        internal bool _enableCalled;

        public Component()
        {
            _gameObject = Constructing;
        }

        public GameObject gameObject => _gameObject;

        public Transform transform => _gameObject?.transform;

        public override string name
        {
            get => _gameObject != null ? _gameObject.name : base.name;
            set
            {
                if (_gameObject != null)
                    _gameObject.name = value;
                else
                    base.name = value;
            }
        }

        public bool CompareTag(string tag) => _gameObject.CompareTag(tag);

        public T GetComponent<T>() => _gameObject.GetComponent<T>();

        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();

        public T GetComponentInChildren<T>() => _gameObject.GetComponentInChildren<T>();

        public T[] GetComponentsInChildren<T>() => _gameObject.GetComponentsInChildren<T>();

        public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                    return;
                _enabled = value;
                if (_destroyed || _gameObject == null || !_gameObject.activeInHierarchy || !_awoken)
                    return;
                if (value)
                    Lifecycle.Enable(this);
                else
                    Lifecycle.Disable(this);
            }
        }

        public bool isActiveAndEnabled => _enabled && _gameObject != null && _gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(routine);

        public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(this, routine);

        public void StopAllCoroutines() => Coroutines.StopAll(this);

        public static void print(object message) => Debug.Log(message);
    }

    public class Transform : Component, IEnumerable
    {
        private Transform _parent;
        private readonly List<Transform> _children = new List<Transform>();
        private Vector3 _localPosition;
        private Vector3 _localScale = Vector3.one;
        private Quaternion _localRotation = Quaternion.identity;

        public Transform parent
        {
            get => _parent;
            set => SetParent(value, true);
        }

        public Transform root => _parent == null ? this : _parent.root;

        public Transform GetChild(int index) => _children[index];

        public IEnumerator GetEnumerator() => _children.ToList().GetEnumerator();

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (ReferenceEquals(newParent, _parent))
                return;
            Vector3 world = position;
            bool wasActive = gameObject.activeInHierarchy;
            _parent?._children.Remove(this);
            _parent = newParent;
            if (newParent != null)
            {
                newParent._children.Add(this);
                gameObject.SetSceneRecursive(newParent.gameObject._sceneHandle);
            }
            if (worldPositionStays)
                position = world;
            bool isActive = gameObject.activeInHierarchy;
            if (!wasActive && isActive)
                Lifecycle.Activate(gameObject);
            else if (wasActive && !isActive)
                Lifecycle.Deactivate(gameObject);
        }

        internal void DetachFromParent()
        {
            _parent?._children.Remove(this);
            _parent = null;
        }

        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                current = current._children.FirstOrDefault(c => c.name == part);
                if (current == null)
                    return null;
            }
            return current;
        }

        public Vector3 localPosition
        {
            get => _localPosition;
            set => _localPosition = value;
        }

        public Vector3 localScale
        {
            get => _localScale;
            set => _localScale = value;
        }

        public Quaternion localRotation
        {
            get => _localRotation;
            set => _localRotation = value;
        }

        public Vector3 localEulerAngles
        {
            get => _localRotation.eulerAngles;
            set => _localRotation = Quaternion.Euler(value);
        }

        public Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);

        public Quaternion rotation
        {
            get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
            set => _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 position
        {
            get => _parent == null ? _localPosition : _parent.TransformPoint(_localPosition);
            set => _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x == 0 ? 0 : local.x / s.x, s.y == 0 ? 0 : local.y / s.y, s.z == 0 ? 0 : local.z / s.z);
        }

        /// <summary>
        /// This stub adds the translation in world space, unlike Unity, where this overload and the
        /// one taking three floats move along the object's own axes (Space.Self). With a rotation
        /// of 90 degrees about y, Unity moves (1, 0, 0) to (0, 0, -1) in world terms, while this
        /// stub moves (1, 0, 0).
        /// </summary>
        public void Translate(Vector3 translation) => position += translation;

        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));

        public void Translate(Vector3 translation, Space relativeTo) => Translate(translation);
    }

    /// <summary>Every object's transform is a RectTransform here, so UI code that asks for one finds it.</summary>
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
    }

    /// <summary>
    /// Only World is declared in this stub, unlike Unity, which also has Self. Because of this, the
    /// Translate overload that takes a Space always moves in world space.
    /// </summary>
    public enum Space
    {
        World
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(string className)
        {
            Type type = FindScript(className);
            if (type == null)
            {
                Debug.LogError("Instance of " + className + " couldn't be created because there is no script with that name.");
                return null;
            }
            return CreateInstance(type);
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            World.RegisterAsset(so);
            Lifecycle.Call(so, "Awake");
            Lifecycle.Call(so, "OnEnable");
            return so;
        }

        /// <summary>
        /// A data asset as the engine loads it: of the class its JSON names in "m_Script" (as a Unity asset file
        /// names its script), else of the type asked for; its fields are read before Awake and OnEnable run.
        /// <paramref name="loading"/> sees the asset before its fields are read (to cache it).
        /// </summary>
        internal static ScriptableObject FromAsset(Type type, string name, string json, Action<ScriptableObject> loading)
        {
            using (var doc = System.Text.Json.JsonDocument.Parse(json, new System.Text.Json.JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = System.Text.Json.JsonCommentHandling.Skip }))
            {
                if (doc.RootElement.ValueKind == System.Text.Json.JsonValueKind.Object && doc.RootElement.TryGetProperty("m_Script", out var script))
                    type = FindScript(script.GetString());
            }
            if (type == null || type.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(type))
                return null;
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = name;
            World.RegisterAsset(so);
            loading(so);
            JsonUtility.FromJsonOverwrite(json, so);
            Lifecycle.Call(so, "Awake");
            Lifecycle.Call(so, "OnEnable");
            return so;
        }

        private static Type FindScript(string className) =>
            AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(className, false))
                .FirstOrDefault(t => t != null)
            ?? AppDomain.CurrentDomain.GetAssemblies().SelectMany(SafeTypes).FirstOrDefault(t => t.Name == className && typeof(ScriptableObject).IsAssignableFrom(t));

        private static IEnumerable<Type> SafeTypes(Assembly a)
        {
            try
            {
                return a.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }

    /// <summary>The live objects of the running program, in creation order.</summary>
    internal static class World
    {
        private static readonly List<GameObject> _gameObjects = new List<GameObject>();
        private static readonly List<ScriptableObject> _assets = new List<ScriptableObject>();

        internal static void Register(GameObject go) => _gameObjects.Add(go);

        internal static void RegisterAsset(ScriptableObject so) => _assets.Add(so);

        /// <summary>Takes a hierarchy out of the running scenes (a registered prefab).</summary>
        internal static void Unregister(GameObject go)
        {
            _gameObjects.Remove(go);
            foreach (Transform child in go.transform)
                Unregister(child.gameObject);
        }

        internal static IEnumerable<GameObject> GameObjects() => _gameObjects.Where(g => !g._destroyed).ToList();

        internal static IEnumerable<GameObject> Roots() => GameObjects().Where(g => g.transform.parent == null);

        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            var result = new List<Object>();
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                result.AddRange(_assets.Where(a => !a._destroyed && type.IsInstanceOfType(a)));
                return result;
            }
            foreach (GameObject go in GameObjects())
            {
                if (!includeInactive && !go.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(go))
                    result.Add(go);
                foreach (Component c in go._components.ToList())
                    if (!c._destroyed && type.IsInstanceOfType(c) && (includeInactive || !(c is Behaviour b) || b.enabled))
                        result.Add(c);
            }
            if (includeInactive)
                result.AddRange(_assets.Where(a => !a._destroyed && type.IsInstanceOfType(a)));
            return result;
        }

        internal static List<Component> AllComponents()
        {
            var list = new List<Component>();
            foreach (GameObject go in _gameObjects)
                if (!go._destroyed)
                    list.AddRange(go._components);
            return list;
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj._destroyed)
                return;
            switch (obj)
            {
                case GameObject go:
                    foreach (Transform child in go.transform)
                        DestroyNow(child.gameObject);
                    if (go.activeInHierarchy)
                        foreach (Component c in go._components.ToList())
                            if (c is Behaviour b && b._enableCalled)
                                Lifecycle.Disable(b);
                    foreach (Component c in go._components.ToList())
                        DestroyComponent(c, false);
                    go.transform.DetachFromParent();
                    go._destroyed = true;
                    _gameObjects.Remove(go);
                    break;
                case Transform t:
                    Debug.LogError("Destroying the transform component is not permitted.");
                    break;
                case Component c:
                    DestroyComponent(c, true);
                    c.gameObject._components.Remove(c);
                    break;
                case ScriptableObject so:
                    Lifecycle.Call(so, "OnDisable");
                    Lifecycle.Call(so, "OnDestroy");
                    so._destroyed = true;
                    _assets.Remove(so);
                    break;
                default:
                    obj._destroyed = true;
                    break;
            }
        }

        private static void DestroyComponent(Component c, bool disable)
        {
            if (c._destroyed)
                return;
            if (disable && c is Behaviour b && b._enableCalled)
                Lifecycle.Disable(b);
            if (c is MonoBehaviour mb)
                Coroutines.StopAll(mb);
            if (c._awoken)
                Lifecycle.Call(c, "OnDestroy");
            c._destroyed = true;
        }

        /// <summary>Destroys every object and forgets every asset: a fresh start for the next program run in this process.</summary>
        internal static void Clear()
        {
            foreach (GameObject go in Roots().ToList())
                DestroyNow(go);
            _gameObjects.Clear();
            _assets.Clear();
        }
    }

    /// <summary>Calls the Unity messages (Awake, OnEnable, Start, Update, ...) that scripts declare.</summary>
    internal static class Lifecycle
    {
        private static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            lock (_methods)
            {
                if (_methods.TryGetValue((type, name), out MethodInfo m))
                    return m;
                for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 0 && !x.IsAbstract);
                    if (m != null)
                        break;
                }
                _methods[(type, name)] = m;
                return m;
            }
        }

        internal static object Call(Object target, string message)
        {
            MethodInfo m = Find(target.GetType(), message);
            if (m == null)
                return null;
            try
            {
                return m.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        internal static void CallWithArg(Object target, string message, object arg)
        {
            for (Type t = target.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == message && x.GetParameters().Length == 1);
                if (m == null)
                    continue;
                try
                {
                    m.Invoke(target, new[] { arg });
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
                return;
            }
        }

        internal static void Awaken(Component c)
        {
            if (c._awoken || c._destroyed)
                return;
            c._awoken = true;
            Call(c, "Awake");
            if (c is Behaviour b && b.enabled && !c._destroyed && c.gameObject.activeInHierarchy)
                Enable(b);
        }

        internal static void Enable(Behaviour b)
        {
            if (b._enableCalled)
                return;
            b._enableCalled = true;
            Call(b, "OnEnable");
        }

        internal static void Disable(Behaviour b)
        {
            if (!b._enableCalled)
                return;
            b._enableCalled = false;
            Call(b, "OnDisable");
            if (b is MonoBehaviour mb && !b.gameObject.activeInHierarchy)
                Coroutines.StopAll(mb);
        }

        internal static void Activate(GameObject go)
        {
            foreach (Component c in go._components.ToList())
            {
                if (!go.activeInHierarchy)
                    return;
                if (!c._awoken)
                    Awaken(c);
                else if (c is Behaviour b && b.enabled)
                    Enable(b);
            }
            foreach (Transform child in go.transform)
                if (child.gameObject.activeInHierarchy)
                    Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go._components.ToList())
            {
                if (c is Behaviour b && b._enableCalled)
                    Disable(b);
                if (c is MonoBehaviour mb)
                    Coroutines.StopAll(mb);
            }
            foreach (Transform child in go.transform)
                if (child.gameObject.activeSelf)
                    Deactivate(child.gameObject);
        }

        internal static void SendToAll(string message, object arg)
        {
            foreach (Component c in World.AllComponents())
                if (c is MonoBehaviour mb && !mb._destroyed && mb.isActiveAndEnabled)
                {
                    if (arg == null)
                        Call(mb, message);
                    else
                        CallWithArg(mb, message, arg);
                }
        }
    }

    /// <summary>Instantiate: copies an object the way Unity does, through its serialized fields, remapping references inside the copy.</summary>
    internal static class Cloner
    {
        internal static readonly Assembly StubAssembly = typeof(Object).Assembly;

        internal static Object Clone(Object original, Transform parent, bool worldSpace, bool setPose = false, Vector3 pos = default, Quaternion rot = default)
        {
            if (Object.IsNull(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            switch (original)
            {
                case GameObject go:
                    return CloneGameObject(go, parent, worldSpace, setPose, pos, rot);
                case Component c:
                    GameObject copy = CloneGameObject(c.gameObject, parent, worldSpace, setPose, pos, rot);
                    int index = c.gameObject._components.IndexOf(c);
                    return copy._components[index];
                case ScriptableObject so:
                    var map = new Dictionary<object, object>();
                    var clone = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                    CopyFields(so, clone, map, false);
                    clone.name = so.name + "(Clone)";
                    World.RegisterAsset(clone);
                    Lifecycle.Call(clone, "Awake");
                    Lifecycle.Call(clone, "OnEnable");
                    return clone;
                default:
                    var other = (Object)Activator.CreateInstance(original.GetType(), true);
                    CopyFields(original, other, new Dictionary<object, object>(), true);
                    other.name = original.name + "(Clone)";
                    return other;
            }
        }

        private static GameObject CloneGameObject(GameObject source, Transform parent, bool worldSpace, bool setPose, Vector3 pos, Quaternion rot)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CreateShell(source, map);
            root.name = source.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in map.ToList())
                if (pair.Key is Component from)
                    CopyFields(from, (Component)pair.Value, map, false);
            bool wantActive = root._activeSelf;
            root._activeSelf = false;
            if (parent != null)
                root.transform.SetParent(parent, worldSpace);
            if (setPose)
            {
                root.transform.position = pos;
                root.transform.rotation = rot;
            }
            root.SetSceneRecursive(parent != null ? parent.gameObject._sceneHandle : SceneManager.CreationSceneHandle);
            root.SetActive(wantActive);
            return root;
        }

        private static GameObject CreateShell(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, true) { tag = source.tag, layer = source.layer };
            go._activeSelf = source._activeSelf;
            map[source] = go;
            foreach (Component c in source._components)
            {
                if (c._destroyed)
                    continue;
                Component copy = c is Transform ? go.transform : go.AttachRaw(c.GetType());
                map[c] = copy;
            }
            Transform t = go.transform;
            t.localPosition = source.transform.localPosition;
            t.localRotation = source.transform.localRotation;
            t.localScale = source.transform.localScale;
            foreach (Transform child in source.transform)
            {
                GameObject childCopy = CreateShell(child.gameObject, map);
                childCopy._activeSelf = child.gameObject._activeSelf;
                bool keep = childCopy._activeSelf;
                childCopy.transform.SetParent(t, false);
                childCopy._activeSelf = keep;
            }
            return go;
        }

        private static readonly HashSet<string> _engineFields = new HashSet<string> { "_instanceId", "_name", "_destroyed", "_destroyPending", "_gameObject", "_awoken", "_started", "_enableCalled", "_parent", "_children", "_localPosition", "_localScale", "_localRotation" };

        internal static void CopyFields(object from, object to, IDictionary<object, object> map, bool allFields)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (t.Assembly == StubAssembly && (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(Transform) || _engineFields.Contains(f.Name)))
                        continue;
                    bool serialized = f.IsPublic ? !f.IsNotSerialized && !f.IsInitOnly : f.IsDefined(typeof(SerializeField), true);
                    bool engineState = allFields || t.Assembly == StubAssembly && typeof(Component).IsAssignableFrom(t);
                    if (f.IsLiteral || !serialized && !engineState)
                        continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map, true));
                }
            }
            if (from is Behaviour bf && to is Behaviour bt)
                SetEnabledRaw(bt, bf.enabled);
        }

        private static void SetEnabledRaw(Behaviour b, bool value)
        {
            FieldInfo f = typeof(Behaviour).GetField("_enabled", BindingFlags.Instance | BindingFlags.NonPublic);
            f.SetValue(b, value);
        }

        private static object CopyValue(object value, IDictionary<object, object> map, bool deep)
        {
            if (value == null)
                return null;
            if (value is Object uo)
                return map.TryGetValue(uo, out object mapped) ? mapped : uo;
            if (!deep)
                return value;
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType)
                return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CopyValue(array.GetValue(i), map, true), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                    list.Add(CopyValue(item, map, true));
                return list;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type))
            {
                object copy = Activator.CreateInstance(type, true);
                CopyFields(value, copy, map, false);
                return copy;
            }
            return value;
        }
    }
}
