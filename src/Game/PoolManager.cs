/*
 * Builds one Pool per entry of the configured PoolObjectsData and routes requests by
 * PoolObjectTypes. Init must run before the getters. A type listed twice makes Init throw, and
 * requesting a type that has no pool throws KeyNotFoundException.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{

    public class PoolManager : MonoBehaviour, IPoolManager
    {
        [SerializeField]
        private PoolObjectsData _poolObjectsData;

        private Dictionary<PoolObjectTypes, IPool> _pools = new Dictionary<PoolObjectTypes, IPool>();

        void IPoolManager.Init(IServices services)
        {
            for (var i = 0; i < _poolObjectsData.PoolObjects.Length; i++)
            {
                var poolObject = _poolObjectsData.PoolObjects[i];
                // Prewarming happens in this constructor, so every configured instance is created
                // during Init.
                var pool = new Pool(poolObject.PoolObjectType, poolObject.Prefab, poolObject.PrewarmedCount);
                _pools.Add(poolObject.PoolObjectType, pool);
            }
        }

        IPoolObject IPoolManager.GetOrInstantiate(PoolObjectTypes poolObjectType)
        {
            return _pools[poolObjectType].GetOrInstantiate();
        }

        bool IPoolManager.GetObject(PoolObjectTypes poolObjectType, out IPoolObject poolObject)
        {
            return _pools[poolObjectType].GetObject(out poolObject);
        }
    }
}
