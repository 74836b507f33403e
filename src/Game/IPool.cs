/*
 * A pool with get-or-create, a Try-style get through an out parameter, and return of objects to
 * the pool.
 */
using UnityEngine;

namespace Game
{
    public interface IPool
    {
        IPoolObject GetOrInstantiate();
        bool GetObject(out IPoolObject obj);
        void ReturnToPool(IPoolObject poolObject);
    }
}
