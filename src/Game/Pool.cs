/*
 * Keeps inactive instances of one prefab in a first-in, first-out queue. The constructor creates
 * prewarmCount instances up front, and none when the count is zero or negative. GetOrInstantiate
 * hands out a queued instance or creates one when the queue is empty, while GetObject only hands
 * out queued ones. ReturnToPool deactivates an instance and queues it again. Handed-out instances
 * are still inactive, so the caller has to activate them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class Pool : IPool
    {
        private readonly Queue<IPoolObject> _pooledObjects = new Queue<IPoolObject>();
        private readonly PoolObjectTypes    _poolObjectType;
        private readonly GameObject         _prefab;

        public Pool(PoolObjectTypes poolObjectType, GameObject prefab, int prewarmCount)
        {
            _poolObjectType = poolObjectType;
            _prefab         = prefab;

            for (var i = 0; i < prewarmCount; i++)
            {
                Instantiate();
            }
        }


        private void Instantiate()
        {
            var newObject = Object.Instantiate(_prefab);
            newObject.SetActive(false);
            var poolObject = newObject.GetComponent<IPoolObject>();
            _pooledObjects.Enqueue(poolObject);
            // Init receives this pool, so the object can later find the pool it returns to.
            poolObject.Init(this);
        }

        IPoolObject IPool.GetOrInstantiate()
        {
            if (_pooledObjects.Count > 0)
            {
                return _pooledObjects.Dequeue();
            }

            Instantiate();
            // The new instance was just enqueued into an empty queue, so this dequeue cannot fail.
            return _pooledObjects.Dequeue();
        }

        bool IPool.GetObject(out IPoolObject obj)
        {
            if (_pooledObjects.Count > 0)
            {
                obj = _pooledObjects.Dequeue();
                return true;
            }

            obj = null;
            return false;
        }

        void IPool.ReturnToPool(IPoolObject poolObject)
        {
            poolObject.ObjectRef.SetActive(false);
            _pooledObjects.Enqueue(poolObject);
        }
    }
}
