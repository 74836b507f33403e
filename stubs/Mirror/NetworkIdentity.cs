// Stand-in for Mirror's NetworkIdentity and NetworkBehaviour: the network id, the side flags and the
// owner's connection of a spawned object, and the table of spawned objects by id. A prefab's asset
// id is its name: a clone takes it from "Name(Clone)" when it wakes or is spawned, and clients find the prefab to
// spawn by that name among NetworkManager.spawnPrefabs.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Mirror
{
    public class NetworkIdentity : MonoBehaviour
    {
        public static Dictionary<uint, NetworkIdentity> spawned = new Dictionary<uint, NetworkIdentity>();

        // The runtime state is kept beside the component, not in its fields, so Instantiate (which
        // copies a component's fields) gives a clone a fresh identity, as in Unity.
        private static readonly ConditionalWeakTable<NetworkIdentity, State> _states = new ConditionalWeakTable<NetworkIdentity, State>();

        internal string assetId;

        private State Runtime => _states.GetValue(this, _ => new State());

        public uint netId { get => Runtime.netId; internal set => Runtime.netId = value; }

        public bool isServer { get => Runtime.isServer; internal set => Runtime.isServer = value; }

        public bool isClient { get => Runtime.isClient; internal set => Runtime.isClient = value; }

        public bool isLocalPlayer { get => Runtime.isLocalPlayer; internal set => Runtime.isLocalPlayer = value; }

        /// <summary>On the server, the connection of the client that owns this object.</summary>
        public NetworkConnection connectionToClient { get => Runtime.connectionToClient; internal set => Runtime.connectionToClient = value; }

        internal bool sceneObject { get => Runtime.sceneObject; set => Runtime.sceneObject = value; }

        private void Awake() => TakeAssetId();

        private void TakeAssetId()
        {
            if (string.IsNullOrEmpty(assetId))
                assetId = name.Replace("(Clone)", "");
        }

        /// <summary>A spawned object that is destroyed leaves the table; the server tells the clients to destroy it too.</summary>
        private void OnDestroy()
        {
            if (netId == 0 || !spawned.TryGetValue(netId, out NetworkIdentity entry) || !ReferenceEquals(entry, this))
                return;
            spawned.Remove(netId);
            if (isServer && !sceneObject)
                NetworkServer.SendToReady(NetworkConnection.DestroyId, new NetIdMessage { netId = netId });
        }

        /// <summary>The object's identity, added when the object has none (Unity adds it with the first NetworkBehaviour).</summary>
        internal static NetworkIdentity Of(GameObject obj)
        {
            NetworkIdentity identity = obj.GetComponent<NetworkIdentity>() ?? obj.AddComponent<NetworkIdentity>();
            identity.TakeAssetId();
            foreach (NetworkBehaviour behaviour in obj.GetComponents<NetworkBehaviour>())
                behaviour._identity = identity;
            return identity;
        }

        internal void StartServer()
        {
            isServer = true;
            spawned[netId] = this;
            foreach (NetworkBehaviour behaviour in GetComponents<NetworkBehaviour>())
                EngineLoop.Guard(behaviour.OnStartServer);
        }

        internal void StartClient()
        {
            isClient = true;
            if (netId != 0)
                spawned[netId] = this;
            foreach (NetworkBehaviour behaviour in GetComponents<NetworkBehaviour>())
                EngineLoop.Guard(behaviour.OnStartClient);
        }

        private class State
        {
            public uint netId;
            public bool isServer;
            public bool isClient;
            public bool isLocalPlayer;
            public NetworkConnection connectionToClient;
            public bool sceneObject;
        }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        internal NetworkIdentity _identity;

        // Kept after the identity is destroyed, so OnDestroy still sees the object's flags and id.
        private NetworkIdentity Identity => _identity ??= GetComponent<NetworkIdentity>();

        public bool isServer => Identity is { } identity && identity.isServer;

        public bool isClient => Identity is { } identity && identity.isClient;

        public bool isLocalPlayer => Identity is { } identity && identity.isLocalPlayer;

        public uint netId => Identity is { } identity ? identity.netId : 0;

        public NetworkConnection connectionToClient => Identity?.connectionToClient;

        public virtual void OnStartServer()
        {
        }

        public virtual void OnStartClient()
        {
        }
    }

    internal class NetIdMessage : MessageBase
    {
        public uint netId;

        public override void Serialize(NetworkWriter writer) => writer.WritePackedUInt32(netId);

        public override void Deserialize(NetworkReader reader) => netId = reader.ReadPackedUInt32();
    }
}
