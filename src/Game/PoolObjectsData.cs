/*
 * Asset, creatable from the editor menu, that lists for each pool type the prefab and how many
 * instances PoolManager creates up front.
 */
using System;
using UnityEngine;

namespace Game
{
    [CreateAssetMenu(fileName = "PoolObjectsData", menuName = "Custom/PoolObjectsData_", order = 1)]
    public class PoolObjectsData : UniqueObject
    {
        [Serializable]
        public struct PoolObject
        {
            public PoolObjectTypes PoolObjectType;
            public GameObject      Prefab;
            public int             PrewarmedCount;
        }

        [SerializeField]
        private PoolObject[] _poolObjects;

        /// <summary>
        /// Returns the serialized array itself, not a copy.
        /// </summary>
        public PoolObject[] PoolObjects => _poolObjects;
    }
}
