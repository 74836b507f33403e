/*
 * A pooled object bound to its IPool through Init, activated with optional data, that exposes its
 * type, GameObject, Transform and owning pool.
 */
using UnityEngine;

namespace Game
{
    public interface IPoolObject
    {
        void Init(IPool pool);
        void Activate(object data = null);
        PoolObjectTypes PoolObjectType { get; }
        GameObject ObjectRef { get; }
        Transform ObjectTransform { get; }
        IPool Pool { get; }
    }
}
