/*
 * Runs a TCP server socket on top of Telepathy and turns its queued connection, data and
 * disconnection messages into per-connection PeerTelepathy objects. Listen configures logging and
 * NoDelay, starts the server, and registers the object with BmUpdateRunner so that Update is
 * called repeatedly. Each Update drains the message queue through ProcessServerMessage, which
 * sends each message to HandleConnect, HandleData or HandleDisconnect. Those handlers share the
 * _connectedPeers map, keyed by connection id, and raise the Connected and Disconnected events.
 * Stop reverses Listen by unregistering from updates, disconnecting every peer and stopping the
 * server.
 */
using System;
using System.Collections.Generic;
using Mirror;
using UnityEngine;

namespace Barebones.Networking
{
    public class ServerSocketTelepathy : IServerSocket, IUpdatable
    {
        [Tooltip("Nagle Algorithm can be disabled by enabling NoDelay")]
        public bool NoDelay = true;

        public event PeerActionHandler Connected;
        public event PeerActionHandler Disconnected;
        /// <summary>
        /// Holds one live peer per Telepathy connection id; a peer is added on connect and removed
        /// on disconnect.
        /// </summary>
        private readonly Dictionary<int, PeerTelepathy> _connectedPeers;
        protected Telepathy.Server server = new Telepathy.Server();
        private ushort port = 7777;
        /// <summary>
        /// Forwards to Connected, so subscribing through either name fills the same handler list.
        /// </summary>
        public event PeerActionHandler OnConnected
        {
            add { Connected += value; }
            remove { Connected -= value; }
        }

        public event PeerActionHandler OnDisconnected
        {
            add { Disconnected += value; }
            remove { Disconnected -= value; }
        }

        public ServerSocketTelepathy()
        {
            _connectedPeers = new Dictionary<int, PeerTelepathy>();
        }

        public bool ServerActive()
        {
            return server.Active;
        }

        public void ServerStart()
        {
            server.Start(port);
        }

        /// <summary>
        /// channelId is not used; data goes to the connection as given.
        /// </summary>
        public bool ServerSend(int connectionId, int channelId, byte[] data)
        {
            return server.Send(connectionId, data);
        }

        public bool ProcessServerMessage()
        {
            if (server.GetNextMessage(out Telepathy.Message message))
            {
                switch (message.eventType)
                {
                    case Telepathy.EventType.Connected:
                        HandleConnect(message.connectionId);
                        break;
                    case Telepathy.EventType.Data:
                        HandleData(message.connectionId, message.data);
                        break;
                    case Telepathy.EventType.Disconnected:
                        HandleDisconnect(message.connectionId);
                        break;
                    // Any other event type is treated like a disconnection.
                    default:
                        HandleDisconnect(message.connectionId);
                        break;
                }

                return true;
            }

            return false;
        }

        public bool ServerDisconnect(int connectionId)
        {
            return server.Disconnect(connectionId);
        }

        public string ServerGetClientAddress(int connectionId)
        {
            return server.GetClientAddress(connectionId);
        }

        public void ServerStop()
        {
            server.Stop();
        }


        public void Shutdown()
        {
            Debug.Log("Msf TelepathyTransport Shutdown()");
            server.Stop();
        }

        /// <summary>
        /// Reports no size limit for any channel.
        /// </summary>
        public int GetMaxPacketSize(int channelId)
        {
            return Int32.MaxValue;
        }

        public override string ToString()
        {
            if (server.Active && server.listener != null)
            {
                return "Telepathy Server port: " + server.listener.LocalEndpoint;
            }

            return "Msf Telepathy (inactive/disconnected)";
        }

        /// <summary>
        /// Keeps taking messages until the queue is empty or the server stops, so one call handles
        /// everything queued since the last call.
        /// </summary>
        public void Update()
        {
            while (server.Active)
            {
                if (!ProcessServerMessage())
                    break;
            }
        }

        public void Listen(int port)
        {
            // The cast keeps only 16 bits, so 7777 stays 7777 but 70000 becomes 4464.
            this.port = (ushort) port;
            // The loggers and NoDelay are set before ServerStart so that startup messages and the
            // socket option take effect from the start.
            Telepathy.Logger.Log = Debug.Log;
            Telepathy.Logger.LogWarning = Debug.LogWarning;
            Telepathy.Logger.LogError = Debug.LogError;
            server.NoDelay = NoDelay;

            Telepathy.Server.NextConnectionId();
            ServerStart();
            // Update is only driven once the object is registered here, and Stop is hooked to
            // application quit.
            BmUpdateRunner.Instance.Add(this);
            BTimer.Instance.ApplicationQuit += Stop;
        }


        private void HandleDisconnect(int connectionId)
        {
            // Unknown ids are ignored, so a repeated disconnect for the same connection does
            // nothing.
            if (!_connectedPeers.TryGetValue(connectionId, out var connectedPeer))
            {
                return;
            }

            // The peer is removed from the map and marked disconnected, and its own listeners are
            // notified before the socket-level Disconnected event fires.
            connectedPeer.Dispose();
            _connectedPeers.Remove(connectionId);
            connectedPeer.SetIsConnected(false);
            connectedPeer.NotifyDisconnectEvent();
            Debug.Log("HandleDisconnect");
            if (Disconnected != null)
                Disconnected(connectedPeer);
        }

        private void HandleData(int connectionId, byte[] msgBuffer)
        {
            // Data for a connection with no peer is dropped, and the buffer is passed starting at
            // offset 0.
            _connectedPeers.TryGetValue(connectionId, out var connectedPeer);
            if (connectedPeer != null)
            {
                connectedPeer.HandleDataReceived(msgBuffer, 0);
            }
        }

        private void HandleConnect(int connectionId)
        {
            var newPeer = new PeerTelepathy(connectionId, server);
            newPeer.SetIsConnected(true);

            // Dictionary.Add throws if the id is already present.
            _connectedPeers.Add(connectionId, newPeer);

            if (Connected != null)
                Connected(newPeer);
        }

        public void Stop()
        {
            // Unregistering first stops Update from handling more messages during shutdown.
            BmUpdateRunner.Instance.Remove(this);
            Debug.Log("Stop ALL");
            foreach (var connectedPeer in _connectedPeers.Values)
            {
                connectedPeer.Disconnect(string.Empty);
            }

            ServerStop();
        }
        
    }
}
