/*
 * Base for Mirror network behaviours with a network object type fixed by the subclass constructor,
 * exposed with the behaviour and the client connection id through INetworkObject. Init stores the
 * services for subclasses, so overrides call base.
 */
using Mirror;
using UnityEngine;

namespace Game
{
    public abstract class NetworkObject : NetworkBehaviour, INetworkObject
    {
        private readonly NetworkObjectTypes _networkObjectType;

        protected IServices Services;

        protected NetworkObject(NetworkObjectTypes networkObjectType) => _networkObjectType = networkObjectType;

        NetworkObjectTypes INetworkObject.GetNetworkObjectType => _networkObjectType;

        public virtual void Init(IServices services) => Services = services;

        NetworkBehaviour INetworkObject.GetNetworkBehaviour => this;

        int INetworkObject.ConnectionToClientId => connectionToClient.connectionId;

        private void MirrorProcessed()
        {
        }
    }
}
