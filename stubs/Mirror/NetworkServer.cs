// Stand-in for Mirror's NetworkServer over a Telepathy server on 127.0.0.1: connections, handlers by
// message id, sending, and spawning objects to the clients that are ready (a client becomes ready
// with ClientScene.AddPlayer and then gets every object spawned so far). Telepathy's queue is
// drained on the frame loop (EngineLoop.Ticked), so handlers run on the loop's thread.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Mirror
{
    public static class NetworkServer
    {
        private static readonly Dictionary<int, NetworkMessageDelegate> _handlers = new Dictionary<int, NetworkMessageDelegate>();
        private static Telepathy.Server _transport;
        private static int _maxConnections;
        private static uint _lastNetId;

        // NetworkManager's callbacks, set while it runs the server.
        internal static Action<NetworkConnection> onConnect;
        internal static Action<NetworkConnection> onDisconnect;
        internal static Action<NetworkConnection, NetworkMessage> onAddPlayer;

        public static readonly Dictionary<int, NetworkConnection> connections = new Dictionary<int, NetworkConnection>();

        public static bool active => _transport != null;

        public static bool Listen(int port, int maxConnections)
        {
            _transport?.Stop();
            connections.Clear();
            var transport = new Telepathy.Server();
            if (!transport.Start(port))
                return false;
            _transport = transport;
            _maxConnections = maxConnections;
            _handlers[NetworkConnection.AddPlayerId] = OnAddPlayer;
            EngineLoop.Ticked -= Update;
            EngineLoop.Ticked += Update;
            return true;
        }

        public static void Shutdown()
        {
            if (_transport == null)
                return;
            EngineLoop.Ticked -= Update;
            _transport.Stop();
            _transport = null;
            connections.Clear();
            _handlers.Clear();
            onConnect = onDisconnect = null;
            onAddPlayer = null;
        }

        public static void RegisterHandler(int msgType, NetworkMessageDelegate handler) => _handlers[msgType] = handler;

        public static void SendToClient(int connectionId, int msgType, MessageBase msg)
        {
            if (connections.TryGetValue(connectionId, out NetworkConnection conn))
                conn.Send(msgType, msg);
            else
                Debug.LogError("Failed to send message to connection ID '" + connectionId + "', not found in connection list");
        }

        /// <summary>
        /// channelId is ignored and the bytes go out the same way for any channel; Mirror hands the
        /// channel on to the transport.
        /// </summary>
        public static bool SendToAll(int msgType, MessageBase msg, int channelId = 0) => SendBytes(connections.Values, NetworkConnection.Pack(msgType, msg));

        internal static void SendToReady(int msgType, MessageBase msg)
        {
            if (active)
                SendBytes(connections.Values.Where(c => c.isReady), NetworkConnection.Pack(msgType, msg));
        }

        private static bool SendBytes(IEnumerable<NetworkConnection> targets, byte[] data)
        {
            bool result = true;
            foreach (NetworkConnection conn in targets.ToList())
                result &= conn.SendBytes(data);
            return result;
        }

        /// <summary>Gives the object a network id, starts it on the server and spawns it on the ready clients.</summary>
        public static void Spawn(GameObject obj)
        {
            // An object without a NetworkIdentity gets one here, and the server is not checked to
            // be active; in either case Mirror logs an error and spawns nothing.
            NetworkIdentity identity = NetworkIdentity.Of(obj);
            identity.netId = ++_lastNetId;
            identity.StartServer();
            foreach (NetworkConnection conn in connections.Values.Where(c => c.isReady).ToList())
                SendSpawn(conn, identity);
        }

        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player)
        {
            if (conn.playerController != null)
                return false;
            NetworkIdentity identity = NetworkIdentity.Of(player);
            identity.connectionToClient = conn;
            conn.playerController = identity;
            Spawn(player);
            return true;
        }

        internal static void DestroyPlayerForConnection(NetworkConnection conn)
        {
            if (conn.playerController != null)
                Object.Destroy(conn.playerController.gameObject);
            conn.playerController = null;
        }

        /// <summary>The scene's own networked objects start on the server; clients start their copies themselves.</summary>
        internal static void SpawnSceneObjects()
        {
            foreach (NetworkIdentity identity in Object.FindObjectsOfType<NetworkBehaviour>().Select(b => NetworkIdentity.Of(b.gameObject)).Distinct().ToList())
            {
                if (identity.isServer || identity.isClient)
                    continue;
                identity.sceneObject = true;
                Spawn(identity.gameObject);
            }
        }

        private static void SendSpawn(NetworkConnection conn, NetworkIdentity identity)
        {
            // Scene objects get no spawn message here, while Mirror sends clients one for each
            // scene object, matched to their own copy by scene id.
            if (identity.sceneObject)
                return;
            conn.Send(NetworkConnection.SpawnId, new SpawnMessage
            {
                netId = identity.netId,
                assetId = identity.assetId,
                isOwner = identity.connectionToClient == conn,
                position = identity.transform.position
            });
        }

        private static void OnAddPlayer(NetworkMessage netMsg)
        {
            NetworkConnection conn = netMsg.conn;
            byte[] extra = netMsg.ReadMessage<AddPlayerMessage>().extra;
            if (!conn.isReady)
            {
                conn.isReady = true;
                foreach (NetworkIdentity identity in NetworkIdentity.spawned.Values.Where(i => i.isServer).ToList())
                    SendSpawn(conn, identity);
            }
            onAddPlayer?.Invoke(conn, extra == null ? null : new NetworkMessage { msgType = netMsg.msgType, conn = conn, reader = new NetworkReader(extra) });
        }

        private static void Update()
        {
            while (_transport != null && _transport.GetNextMessage(out Telepathy.Message message))
            {
                switch (message.eventType)
                {
                    case Telepathy.EventType.Connected:
                        int id = message.connectionId;
                        if (connections.Count >= _maxConnections)
                        {
                            _transport.Disconnect(id);
                            break;
                        }
                        Telepathy.Server transport = _transport;
                        var conn = new NetworkConnection(id, data => transport.Send(id, data), () => transport.Disconnect(id));
                        connections[id] = conn;
                        if (onConnect != null)
                            EngineLoop.Guard(() => onConnect(conn));
                        break;
                    case Telepathy.EventType.Data:
                        if (connections.TryGetValue(message.connectionId, out NetworkConnection from))
                            from.Dispatch(_handlers, message.data);
                        break;
                    case Telepathy.EventType.Disconnected:
                        if (connections.Remove(message.connectionId, out NetworkConnection gone) && onDisconnect != null)
                            EngineLoop.Guard(() => onDisconnect(gone));
                        break;
                }
            }
        }
    }

    internal class SpawnMessage : MessageBase
    {
        public uint netId;
        public string assetId;
        public bool isOwner;
        public Vector3 position;

        public override void Serialize(NetworkWriter writer)
        {
            writer.WritePackedUInt32(netId);
            writer.Write(assetId);
            writer.Write(isOwner);
            writer.Write(position.x);
            writer.Write(position.y);
            writer.Write(position.z);
        }

        public override void Deserialize(NetworkReader reader)
        {
            netId = reader.ReadPackedUInt32();
            assetId = reader.ReadString();
            isOwner = reader.ReadBoolean();
            position = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
        }
    }
}
