// Stand-in for Telepathy (TCP transport): a Server and a Client over real TCP on 127.0.0.1. Each
// message is framed by a 4-byte big-endian length. Socket threads queue Connected, Data and
// Disconnected events, and the caller takes them with GetNextMessage on its own thread.
using System;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Telepathy
{
    public enum EventType
    {
        Connected,
        Data,
        Disconnected
    }

    public struct Message
    {
        public int connectionId;
        public EventType eventType;
        public byte[] data;

        public Message(int connectionId, EventType eventType, byte[] data)
        {
            this.connectionId = connectionId;
            this.eventType = eventType;
            this.data = data;
        }
    }

    public static class Logger
    {
        public static Action<string> Log = Console.WriteLine;
        public static Action<string> LogWarning = Console.WriteLine;
        public static Action<string> LogError = Console.Error.WriteLine;
    }

    public abstract class Common
    {
        /// <summary>Turns off Nagle's algorithm on the sockets opened after it is set.</summary>
        public bool NoDelay = true;

        protected readonly ConcurrentQueue<Message> messageQueue = new ConcurrentQueue<Message>();

        public bool GetNextMessage(out Message message) => messageQueue.TryDequeue(out message);

        protected static bool SendMessage(TcpClient client, byte[] data)
        {
            var header = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(header, data.Length);
            try
            {
                lock (client)
                {
                    NetworkStream stream = client.GetStream();
                    stream.Write(header, 0, 4);
                    stream.Write(data, 0, data.Length);
                }
                return true;
            }
            catch (Exception e) when (e is System.IO.IOException || e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                return false;
            }
        }

        /// <summary>Queues Connected, then every message read, then Disconnected when the socket closes.</summary>
        protected void ReceiveLoop(int connectionId, TcpClient client)
        {
            messageQueue.Enqueue(new Message(connectionId, EventType.Connected, null));
            try
            {
                NetworkStream stream = client.GetStream();
                var header = new byte[4];
                while (true)
                {
                    stream.ReadExactly(header, 0, 4);
                    // The length in the header is used as is to size the buffer; Telepathy refuses
                    // a length above its MaxMessageSize and drops the connection.
                    var data = new byte[BinaryPrimitives.ReadInt32BigEndian(header)];
                    stream.ReadExactly(data, 0, data.Length);
                    messageQueue.Enqueue(new Message(connectionId, EventType.Data, data));
                }
            }
            catch (Exception e) when (e is System.IO.IOException || e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
            {
            }
            finally
            {
                client.Close();
                messageQueue.Enqueue(new Message(connectionId, EventType.Disconnected, null));
            }
        }

        protected static void StartThread(ThreadStart work) => new Thread(work) { IsBackground = true }.Start();
    }

    public class Server : Common
    {
        private static int _lastConnectionId;
        private readonly ConcurrentDictionary<int, TcpClient> _clients = new ConcurrentDictionary<int, TcpClient>();

        public TcpListener listener;

        public bool Active => listener != null;

        public static int NextConnectionId() => Interlocked.Increment(ref _lastConnectionId);

        public bool Start(int port)
        {
            if (Active)
                return false;
            messageQueue.Clear();
            // Only the loopback address is bound, so other machines cannot connect; Telepathy's
            // server listens on every address.
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            TcpListener own = listener;
            StartThread(() => Accept(own));
            Logger.Log("Server: listening on " + listener.LocalEndpoint);
            return true;
        }

        private void Accept(TcpListener own)
        {
            try
            {
                while (true)
                {
                    TcpClient client = own.AcceptTcpClient();
                    client.NoDelay = NoDelay;
                    int connectionId = NextConnectionId();
                    _clients[connectionId] = client;
                    StartThread(() =>
                    {
                        ReceiveLoop(connectionId, client);
                        _clients.TryRemove(connectionId, out _);
                    });
                }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
            {
            }
        }

        public bool Send(int connectionId, byte[] data) => _clients.TryGetValue(connectionId, out TcpClient client) && SendMessage(client, data);

        public string GetClientAddress(int connectionId)
        {
            return _clients.TryGetValue(connectionId, out TcpClient client) ? ((IPEndPoint)client.Client.RemoteEndPoint).Address.ToString() : "";
        }

        /// <summary>Closes the connection; its Disconnected event follows through the queue.</summary>
        public bool Disconnect(int connectionId)
        {
            if (!_clients.TryGetValue(connectionId, out TcpClient client))
                return false;
            client.Close();
            return true;
        }

        public void Stop()
        {
            if (!Active)
                return;
            Logger.Log("Server: stopped");
            listener.Stop();
            listener = null;
            foreach (TcpClient client in _clients.Values)
                client.Close();
            _clients.Clear();
        }
    }

    public class Client : Common
    {
        private TcpClient _client;
        private volatile bool _connecting;
        private volatile bool _connected;

        public bool Connecting => _connecting;

        /// <summary>Connects on a background thread: Connected or, on failure, Disconnected comes through the queue.</summary>
        public void Connect(string ip, int port)
        {
            if (_connecting || _connected)
                return;
            messageQueue.Clear();
            _connecting = true;
            var client = new TcpClient();
            _client = client;
            StartThread(() =>
            {
                try
                {
                    client.Connect(ip, port);
                    client.NoDelay = NoDelay;
                    _connected = true;
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
                {
                    Logger.LogWarning("Client: could not connect to " + ip + ":" + port + ": " + e.Message);
                    messageQueue.Enqueue(new Message(0, EventType.Disconnected, null));
                    return;
                }
                finally
                {
                    _connecting = false;
                }
                ReceiveLoop(0, client);
                _connected = false;
            });
        }

        public bool Send(byte[] data) => _connected && SendMessage(_client, data);

        public void Disconnect()
        {
            _client?.Close();
            _connected = false;
        }
    }
}
