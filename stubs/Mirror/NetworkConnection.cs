// Stand-in for Mirror's NetworkConnection: one Telepathy connection seen from the server (one per
// client) or from the client (to the server). A message travels as its packed id and then its
// Serialize output; the receiving side hands it to the handler registered for that id.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mirror
{
    public class NetworkConnection
    {
        // Ids of the stand-in's own messages, below the game's ids (500 and up).
        internal const short DestroyId = 1;
        internal const short SpawnId = 3;
        internal const short AddPlayerId = 37;

        private readonly Func<byte[], bool> _send;
        private readonly Action _disconnect;

        public int connectionId;

        internal bool isReady;

        internal NetworkConnection(int connectionId, Func<byte[], bool> send, Action disconnect)
        {
            this.connectionId = connectionId;
            _send = send;
            _disconnect = disconnect;
        }

        /// <summary>On the server, the player object added for this connection.</summary>
        public NetworkIdentity playerController { get; internal set; }

        public bool Send(int msgType, MessageBase msg) => _send(Pack(msgType, msg));

        public void Disconnect() => _disconnect();

        internal bool SendBytes(byte[] data) => _send(data);

        internal static byte[] Pack(int msgType, MessageBase msg)
        {
            var writer = new NetworkWriter();
            writer.WritePackedUInt32((uint)msgType);
            msg.Serialize(writer);
            return writer.ToArray();
        }

        internal void Dispatch(Dictionary<int, NetworkMessageDelegate> handlers, byte[] data)
        {
            var reader = new NetworkReader(data);
            var msgType = (short)reader.ReadPackedUInt32();
            if (handlers.TryGetValue(msgType, out NetworkMessageDelegate handler))
                EngineLoop.Guard(() => handler(new NetworkMessage { msgType = msgType, conn = this, reader = reader }));
            else
                Debug.LogWarning("Unknown message ID " + msgType + " connId:" + connectionId);
        }
    }
}
