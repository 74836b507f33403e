// Stand-in for UnityEngine.Events: the UnityAction delegates and UnityEvent with its runtime listeners
// (persistent listeners set in the inspector do not exist here).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> _calls = new List<Delegate>();

        internal void Add(Delegate call) => _calls.Add(call);

        internal void Remove(Delegate call) => _calls.Remove(call);

        public void RemoveAllListeners() => _calls.Clear();

        /// <summary>Calls the listeners added so far, in the order they were added.</summary>
        internal void InvokeAll(Action<Delegate> call)
        {
            foreach (Delegate d in _calls.ToArray())
                call(d);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);

        public void Invoke() => InvokeAll(d => ((UnityAction)d)());
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);

        public void RemoveListener(UnityAction<T0> call) => Remove(call);

        public void Invoke(T0 arg0) => InvokeAll(d => ((UnityAction<T0>)d)(arg0));
    }
}
