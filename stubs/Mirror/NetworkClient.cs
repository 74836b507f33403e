// Stand-in for Mirror's NetworkClient and ClientScene over a Telepathy client: one connection to the
// server, handlers by message id, and the objects the server spawns (made from the prefab registered
// under the object's asset id, with the server's netId; isLocalPlayer on the owner's client).
// Telepathy's queue is drained on the frame loop (EngineLoop.Ticked).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Mirror
{
    public class NetworkClient
    {
        private readonly Telepathy.Client _transport = new Telepathy.Client();
        private readonly Dictionary<int, NetworkMessageDelegate> _handlers = new Dictionary<int, NetworkMessageDelegate>();
        private bool _active;

        // NetworkManager's callbacks.
        internal Action<NetworkConnection> onConnect;
        internal Action<NetworkConnection> onDisconnect;

        public NetworkClient()
        {
            _handlers[NetworkConnection.SpawnId] = ClientScene.OnSpawn;
            _handlers[NetworkConnection.DestroyId] = ClientScene.OnDestroy;
        }

        public NetworkConnection connection { get; private set; }

        public bool isConnected { get; private set; }

        public void Connect(string address, int port)
        {
            connection = new NetworkConnection(0, _transport.Send, Disconnect);
            _active = true;
            EngineLoop.Ticked -= Update;
            EngineLoop.Ticked += Update;
            _transport.Connect(address, port);
        }

        public void RegisterHandler(int msgType, NetworkMessageDelegate handler) => _handlers[msgType] = handler;

        public bool Send(int msgType, MessageBase msg) => connection != null && connection.Send(msgType, msg);

        /// <summary>Closes the connection and destroys the objects the server spawned here; OnClientDisconnect is not called.</summary>
        public void Disconnect()
        {
            _active = false;
            isConnected = false;
            EngineLoop.Ticked -= Update;
            _transport.Disconnect();
            ClientScene.DestroyAll();
        }

        private void Update()
        {
            while (_active && _transport.GetNextMessage(out Telepathy.Message message))
            {
                switch (message.eventType)
                {
                    case Telepathy.EventType.Connected:
                        isConnected = true;
                        if (onConnect != null)
                            EngineLoop.Guard(() => onConnect(connection));
                        break;
                    case Telepathy.EventType.Data:
                        connection.Dispatch(_handlers, message.data);
                        break;
                    case Telepathy.EventType.Disconnected:
                        isConnected = false;
                        if (onDisconnect != null)
                            EngineLoop.Guard(() => onDisconnect(connection));
                        Disconnect();
                        break;
                }
            }
        }
    }

    public static class ClientScene
    {
        private static readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();

        /// <summary>Makes the connection ready (the server spawns its objects here) and asks the server to add a player.</summary>
        public static bool AddPlayer(NetworkConnection readyConn, MessageBase extraMessage)
        {
            byte[] extra = null;
            if (extraMessage != null)
            {
                var writer = new NetworkWriter();
                extraMessage.Serialize(writer);
                extra = writer.ToArray();
            }
            foreach (NetworkIdentity identity in Object.FindObjectsOfType<NetworkBehaviour>().Select(b => NetworkIdentity.Of(b.gameObject)).Distinct().ToList())
                if (!identity.isServer && !identity.isClient)
                    identity.StartClient();
            return readyConn.Send(NetworkConnection.AddPlayerId, new AddPlayerMessage { extra = extra });
        }

        /// <summary>
        /// Prefabs are keyed by the prefab's name, so a spawn message's asset id must equal that
        /// name. Mirror keys prefabs by the NetworkIdentity's Guid asset id.
        /// </summary>
        internal static void RegisterPrefab(GameObject prefab) => _prefabs[prefab.name] = prefab;

        internal static void OnSpawn(NetworkMessage netMsg)
        {
            var msg = netMsg.ReadMessage<SpawnMessage>();
            if (NetworkIdentity.spawned.ContainsKey(msg.netId))
                return;
            if (!_prefabs.TryGetValue(msg.assetId, out GameObject prefab))
            {
                Debug.LogError("Failed to spawn server object, assetId=" + msg.assetId + " netId=" + msg.netId + ": no such prefab in NetworkManager.spawnPrefabs");
                return;
            }
            // The object is always spawned with no rotation. Mirror applies the rotation the
            // server sends.
            GameObject obj = Object.Instantiate(prefab, msg.position, Quaternion.identity);
            NetworkIdentity identity = NetworkIdentity.Of(obj);
            identity.netId = msg.netId;
            identity.isLocalPlayer = msg.isOwner;
            obj.SetActive(true);
            identity.StartClient();
        }

        internal static void OnDestroy(NetworkMessage netMsg)
        {
            uint netId = netMsg.ReadMessage<NetIdMessage>().netId;
            if (NetworkIdentity.spawned.Remove(netId, out NetworkIdentity identity) && identity != null)
                Object.Destroy(identity.gameObject);
        }

        internal static void DestroyAll()
        {
            foreach (NetworkIdentity identity in NetworkIdentity.spawned.Values.Where(i => i.isClient && !i.isServer).ToList())
            {
                NetworkIdentity.spawned.Remove(identity.netId);
                if (identity != null)
                    Object.Destroy(identity.gameObject);
            }
        }
    }

    internal class AddPlayerMessage : MessageBase
    {
        public byte[] extra;

        public override void Serialize(NetworkWriter writer) => writer.WriteBytesAndSize(extra);

        public override void Deserialize(NetworkReader reader) => extra = reader.ReadBytesAndSize();
    }
}
