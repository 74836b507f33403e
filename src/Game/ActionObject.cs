/*
 * A scene object that takes its Id from a serialized asset, keeps the services passed to Init for
 * subclasses, and re-raises each smile received through IActionObject as OnSmile.
 */
using System;
using UnityEngine;

namespace Game
{
    public class ActionObject : MonoBehaviour, IActionObject, IInitalizable
    {
        [SerializeField] private ScriptableObject _uniqueObject;
        
        protected IServices Services;

        /// <summary>
        /// Throws InvalidCastException if the assigned asset does not implement IUnique.
        /// </summary>
        public int Id => ((IUnique) _uniqueObject).GetUniqueId;

        public event Action<int, INetworkObject> OnSmile;

        public virtual void Init(IServices services)
        {
            Services = services;
        }

        void IActionObject.ReceiveSmile(int smileId, INetworkObject sender)
        {
            OnSmile?.Invoke(smileId, sender);
        }

        public virtual void RequestData()
        {
        }
    }
}
