/*
 * Maps each PoolObjectTypes value to one GameObject configured in the inspector. Init builds the
 * lookup and throws on a repeated type. GetObject returns the same stored reference every time,
 * not a new instance, and throws for a type that was never configured.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class ObjectsPool : MonoBehaviour, IObjectsPool
    {
        [Serializable]
        private class PoolObject
        {
            public PoolObjectTypes PoolObjectType;
            public GameObject ObjectRef;
        }

        [SerializeField]
        private List<PoolObject> _poolObjects;

        private Dictionary<PoolObjectTypes, GameObject> _lookUpDict;

        void IObjectsPool.Init()
        {
            _lookUpDict = new Dictionary<PoolObjectTypes, GameObject>();

            foreach (var poolObject in _poolObjects)
            {
                _lookUpDict.Add(poolObject.PoolObjectType, poolObject.ObjectRef);
            }
        }

        GameObject IObjectsPool.GetObject(PoolObjectTypes poolObjectType)
        {
            return _lookUpDict[poolObjectType];
        }
    }
}
