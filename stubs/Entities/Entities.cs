// Stand-in for the hybrid Entities package (Unity.Entities): DefaultWorldInitialization creates every
// ComponentSystem, and each system's OnUpdate runs once a frame on the engine's loop (EngineLoop.Ticked).
// A ComponentGroup is the active game objects that have all of its component types.
using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Unity.Entities
{
    public abstract class ScriptBehaviourManager
    {
        protected virtual void OnCreateManager()
        {
        }

        internal void Create()
        {
            OnCreateManager();
            EngineLoop.Ticked += Update;
        }

        internal abstract void Update();
    }

    public abstract class ComponentSystemBase : ScriptBehaviourManager
    {
        protected ComponentGroup GetComponentGroup(params Type[] componentTypes) => new ComponentGroup(componentTypes);
    }

    public abstract class ComponentSystem : ComponentSystemBase
    {
        protected abstract void OnUpdate();

        internal override void Update() => OnUpdate();
    }

    public sealed class ComponentGroup
    {
        private readonly Type[] _types;

        internal ComponentGroup(Type[] types)
        {
            _types = types;
        }

        private GameObject[] Matching() => Object.FindObjectsOfType(_types[0]).Select(o => ((Component)o).gameObject).Distinct()
            .Where(g => _types.All(t => g.GetComponent(t) != null)).ToArray();

        public int CalculateLength() => Matching().Length;

        public ComponentArray<T> GetComponentArray<T>() where T : Component => new ComponentArray<T>(Matching().Select(g => g.GetComponent<T>()).ToArray());
    }

    public struct ComponentArray<T> where T : Component
    {
        private readonly T[] _items;

        internal ComponentArray(T[] items)
        {
            _items = items;
        }

        public T this[int index] => _items[index];
    }

    public static class DefaultWorldInitialization
    {
        /// <summary>Creates every ComponentSystem of the loaded assemblies, as the engine does at start (the host calls this).</summary>
        public static void Initialize(string worldName, bool editorWorld)
        {
            foreach (Type type in AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                .Where(t => t.IsSubclassOf(typeof(ComponentSystem)) && !t.IsAbstract))
                ((ScriptBehaviourManager)Activator.CreateInstance(type, true)).Create();
        }
    }
}
