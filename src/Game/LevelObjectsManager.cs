/*
 * Initialises the level objects assigned in the inspector, indexes them by unique id and drives
 * the per-frame updates of those that report IsUpdatable. Update is disabled from Awake until Init
 * finishes, so updatable objects never tick before they are initialised. Smile events are relayed
 * to OnReceiveSmile subscribers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class LevelObjectsManager : MonoBehaviour, ILevelObjectsManager
    {
        [SerializeField]
        private GameObject[] _levelObjects;

        private IUpdatable[] _updatableObjects;

        private int _updatableCount;

        private Dictionary<int, ILevelObject> _levelObjectsDict;

        public event Action<int, int> OnReceiveSmile;

        void Awake()
        {
            enabled = false;
        }

        void ILevelObjectsManager.Init(IServices services)
        {
            _levelObjectsDict = new Dictionary<int, ILevelObject>();
            var updatableObjects = new List<IUpdatable>();

            for (var i = 0; i < _levelObjects.Length; i++)
            {
                var levelObject = _levelObjects[i].GetComponent<ILevelObject>();
                Debug.Assert(levelObject != null);

                levelObject.Init(services);
                // Dictionary.Add throws on a repeated unique id, which stops Init before the
                // component is enabled.
                _levelObjectsDict.Add(levelObject.GetUniqueId, levelObject);

                if (levelObject.IsUpdatable)
                {
                    // An object that reports IsUpdatable must also implement IUpdatable, or this
                    // cast throws.
                    updatableObjects.Add((IUpdatable)levelObject);
                }
            }

            _updatableObjects = updatableObjects.ToArray();
            // The count is cached with the array, so Update loops without rebuilding anything each
            // frame.
            _updatableCount = _updatableObjects.Length;
            enabled = true;
        }

        ILevelObject ILevelObjectsManager.GetLevelObject(int objectId)
        {
            ILevelObject levelObject = null;
            // An unknown id leaves the result null; the assert only reports it where Unity
            // assertions are enabled.
            _levelObjectsDict.TryGetValue(objectId, out levelObject);
            Debug.Assert(levelObject != null);
            return levelObject;
        }

        void ILevelObjectsManager.ReceiveSmile(int smileId, int objectId)
        {
            OnReceiveSmile?.Invoke(smileId, objectId);
        }

        private void Update()
        {
            for (var i = 0; i < _updatableCount; i++)
            {
                _updatableObjects[i].Update();
            }
        }
    }
}
