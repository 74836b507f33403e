// Stand-in for Barebones MSF's networking layer (Barebones.Networking): peers, messages that can be
// answered, packets, the update runner, BTimer and a client socket over Telepathy. A message on the
// wire: op code (short), request id (int, -1 when no answer is wanted), id of the request it answers
// (int, -1 when it is not an answer), status (byte), then the payload. All little-endian.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Mirror;
using UnityEngine;

namespace Barebones.Networking
{
    public enum ResponseStatus : byte
    {
        Default,
        Success,
        Timeout,
        Error,
        Unauthorized,
        Invalid,
        Failed,
        NotConnected,
        NotHandled
    }

    public enum DeliveryMethod
    {
        Reliable
    }

    public delegate void ResponseCallback(ResponseStatus status, IIncommingMessage response);

    public delegate void IncommingMessageHandler(IIncommingMessage message);

    public delegate void PeerActionHandler(IPeer peer);

    public interface IUpdatable
    {
        void Update();
    }

    public interface ISerializablePacket
    {
        byte[] ToBytes();

        void FromBytes(byte[] data);
    }

    /// <summary>A packet written and read field by field with a BinaryWriter/BinaryReader.</summary>
    public abstract class SerializablePacket : ISerializablePacket
    {
        public abstract void ToBinaryWriter(BinaryWriter writer);

        public abstract void FromBinaryReader(BinaryReader reader);

        public byte[] ToBytes()
        {
            var stream = new MemoryStream();
            using (var writer = new BinaryWriter(stream, Encoding.UTF8))
                ToBinaryWriter(writer);
            return stream.ToArray();
        }

        public void FromBytes(byte[] data)
        {
            using var reader = new BinaryReader(new MemoryStream(data ?? Array.Empty<byte>()), Encoding.UTF8);
            FromBinaryReader(reader);
        }

        protected static void WriteDictionary(BinaryWriter writer, Dictionary<string, string> dictionary)
        {
            writer.Write(dictionary?.Count ?? 0);
            if (dictionary != null)
                foreach (KeyValuePair<string, string> pair in dictionary)
                {
                    writer.Write(pair.Key);
                    writer.Write(pair.Value ?? "");
                }
        }

        protected static Dictionary<string, string> ReadDictionary(BinaryReader reader)
        {
            var dictionary = new Dictionary<string, string>();
            for (int count = reader.ReadInt32(); count > 0; count--)
                dictionary[reader.ReadString()] = reader.ReadString();
            return dictionary;
        }
    }

    public interface IMessage
    {
        short OpCode { get; }

        byte[] ToBytes();
    }

    internal class Message : IMessage
    {
        private const int HeaderSize = 11;

        internal int RequestId = -1;
        internal int ResponseId = -1;
        internal ResponseStatus Status;

        public Message(short opCode, byte[] data)
        {
            OpCode = opCode;
            Data = data ?? Array.Empty<byte>();
        }

        public short OpCode { get; }

        public byte[] Data { get; }

        public byte[] ToBytes()
        {
            var bytes = new byte[HeaderSize + Data.Length];
            BinaryPrimitives.WriteInt16LittleEndian(bytes, OpCode);
            BinaryPrimitives.WriteInt32LittleEndian(bytes.AsSpan(2), RequestId);
            BinaryPrimitives.WriteInt32LittleEndian(bytes.AsSpan(6), ResponseId);
            bytes[10] = (byte)Status;
            Data.CopyTo(bytes, HeaderSize);
            return bytes;
        }

        internal static Message Parse(byte[] buffer, int start)
        {
            ReadOnlySpan<byte> span = buffer.AsSpan(start);
            return new Message(BinaryPrimitives.ReadInt16LittleEndian(span), span.Slice(HeaderSize).ToArray())
            {
                RequestId = BinaryPrimitives.ReadInt32LittleEndian(span.Slice(2)),
                ResponseId = BinaryPrimitives.ReadInt32LittleEndian(span.Slice(6)),
                Status = (ResponseStatus)span[10]
            };
        }
    }

    public static class MessageHelper
    {
        public static IMessage Create(short opCode) => new Message(opCode, null);

        public static IMessage Create(short opCode, byte[] data) => new Message(opCode, data);

        public static IMessage Create(short opCode, string data) => new Message(opCode, Encoding.UTF8.GetBytes(data ?? ""));

        public static IMessage Create(short opCode, int data)
        {
            var bytes = new byte[4];
            BinaryPrimitives.WriteInt32LittleEndian(bytes, data);
            return new Message(opCode, bytes);
        }

        public static IMessage Create(short opCode, ISerializablePacket packet) => new Message(opCode, packet.ToBytes());

        public static IMessage Create(short opCode, MessageBase message)
        {
            var writer = new NetworkWriter();
            message.Serialize(writer);
            return new Message(opCode, writer.ToArray());
        }
    }

    public interface IIncommingMessage
    {
        short OpCode { get; }

        IPeer Peer { get; }

        byte[] AsBytes();

        string AsString();

        string AsString(string defaultValue);

        int AsInt();

        T Deserialize<T>() where T : MessageBase, new();

        T Deserialize<T>(T packetTemplate) where T : ISerializablePacket;

        void Respond(ResponseStatus statusCode = ResponseStatus.Default);

        void Respond(byte[] data, ResponseStatus statusCode = ResponseStatus.Default);

        void Respond(ISerializablePacket packet, ResponseStatus statusCode = ResponseStatus.Default);

        void Respond(MessageBase message, ResponseStatus statusCode = ResponseStatus.Default);

        void Respond(string message, ResponseStatus statusCode = ResponseStatus.Default);

        void Respond(int response, ResponseStatus statusCode = ResponseStatus.Default);
    }

    internal class IncommingMessage : IIncommingMessage
    {
        private readonly Message _message;

        public IncommingMessage(Message message, IPeer peer)
        {
            _message = message;
            Peer = peer;
        }

        public short OpCode => _message.OpCode;

        public IPeer Peer { get; }

        public bool IsExpectingResponse => _message.RequestId >= 0;

        public byte[] AsBytes() => _message.Data;

        public string AsString() => Encoding.UTF8.GetString(_message.Data);

        public string AsString(string defaultValue) => _message.Data.Length == 0 ? defaultValue : AsString();

        public int AsInt() => BinaryPrimitives.ReadInt32LittleEndian(_message.Data);

        public T Deserialize<T>() where T : MessageBase, new()
        {
            var message = new T();
            message.Deserialize(new NetworkReader(_message.Data));
            return message;
        }

        public T Deserialize<T>(T packetTemplate) where T : ISerializablePacket
        {
            packetTemplate.FromBytes(_message.Data);
            return packetTemplate;
        }

        public void Respond(ResponseStatus statusCode = ResponseStatus.Default) => Respond(MessageHelper.Create(OpCode), statusCode);

        public void Respond(byte[] data, ResponseStatus statusCode = ResponseStatus.Default) => Respond(MessageHelper.Create(OpCode, data), statusCode);

        public void Respond(ISerializablePacket packet, ResponseStatus statusCode = ResponseStatus.Default) => Respond(MessageHelper.Create(OpCode, packet), statusCode);

        public void Respond(MessageBase message, ResponseStatus statusCode = ResponseStatus.Default) => Respond(MessageHelper.Create(OpCode, message), statusCode);

        public void Respond(string message, ResponseStatus statusCode = ResponseStatus.Default) => Respond(MessageHelper.Create(OpCode, message), statusCode);

        public void Respond(int response, ResponseStatus statusCode = ResponseStatus.Default) => Respond(MessageHelper.Create(OpCode, response), statusCode);

        /// <summary>An answer goes back only to a request that asked for one.</summary>
        private void Respond(IMessage response, ResponseStatus statusCode)
        {
            if (!IsExpectingResponse)
                return;
            var message = (Message)response;
            message.ResponseId = _message.RequestId;
            message.Status = statusCode;
            Peer.SendMessage(message, DeliveryMethod.Reliable);
        }
    }

    public interface IPacketHandler
    {
        void Handle(IIncommingMessage message);
    }

    public class PacketHandler : IPacketHandler
    {
        private readonly IncommingMessageHandler _handler;

        public PacketHandler(short opCode, IncommingMessageHandler handler)
        {
            OpCode = opCode;
            _handler = handler;
        }

        public short OpCode { get; }

        public void Handle(IIncommingMessage message) => _handler(message);

        /// <summary>Runs the handler for the message's op code; a request nobody handles, or whose handler throws, is answered with that status.</summary>
        internal static void Dispatch(Dictionary<short, IPacketHandler> handlers, IIncommingMessage message)
        {
            if (!handlers.TryGetValue(message.OpCode, out IPacketHandler handler))
            {
                Debug.LogWarning("No handler for MSF op code " + message.OpCode);
                message.Respond("No handler for op code " + message.OpCode, ResponseStatus.NotHandled);
                return;
            }
            try
            {
                handler.Handle(message);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                message.Respond("Error while handling op code " + message.OpCode, ResponseStatus.Error);
            }
        }
    }

    public interface IPeer
    {
        int Id { get; }

        bool IsConnected { get; }

        event PeerActionHandler Disconnected;

        event Action<IIncommingMessage> MessageReceived;

        void SendMessage(IMessage message, DeliveryMethod deliveryMethod);

        void SendMessage(IMessage message, ResponseCallback responseCallback);

        object GetProperty(int id);

        void SetProperty(int id, object data);

        T AddExtension<T>(T extension);

        T GetExtension<T>();
    }

    /// <summary>A connection seen as MSF sees it: properties by id, extensions by type, and requests waiting for their answers.</summary>
    public abstract class BasePeer : IPeer, IDisposable
    {
        private static int _lastId;

        private readonly Dictionary<int, object> _properties = new Dictionary<int, object>();
        private readonly Dictionary<Type, object> _extensions = new Dictionary<Type, object>();
        private readonly Dictionary<int, ResponseCallback> _waiting = new Dictionary<int, ResponseCallback>();
        private int _lastRequestId;

        protected BasePeer() => Id = Interlocked.Increment(ref _lastId);

        public int Id { get; }

        public abstract bool IsConnected { get; }

        public event PeerActionHandler Disconnected;

        public event Action<IIncommingMessage> MessageReceived;

        public abstract void SendMessage(IMessage message, DeliveryMethod deliveryMethod);

        public void SendMessage(IMessage message, ResponseCallback responseCallback)
        {
            var request = (Message)message;
            if (!IsConnected)
            {
                responseCallback(ResponseStatus.NotConnected, new IncommingMessage(new Message(request.OpCode, null) { Status = ResponseStatus.NotConnected }, this));
                return;
            }
            request.RequestId = ++_lastRequestId;
            // A request's callback stays here until its answer arrives or Dispose runs, so in this
            // stub a request never times out; MSF's BasePeer answers a request left unanswered too
            // long with ResponseStatus.Timeout.
            _waiting[request.RequestId] = responseCallback;
            SendMessage(request, DeliveryMethod.Reliable);
        }

        public abstract void Disconnect(string reason);

        public object GetProperty(int id) => _properties.TryGetValue(id, out object value) ? value : null;

        public void SetProperty(int id, object data) => _properties[id] = data;

        public T AddExtension<T>(T extension)
        {
            _extensions[typeof(T)] = extension;
            return extension;
        }

        public T GetExtension<T>() => _extensions.TryGetValue(typeof(T), out object extension) ? (T)extension : default;

        /// <summary>An answer goes to the callback of its request; anything else is raised as MessageReceived.</summary>
        public void HandleDataReceived(byte[] buffer, int start)
        {
            Message message = Message.Parse(buffer, start);
            var incomming = new IncommingMessage(message, this);
            if (message.ResponseId < 0)
                MessageReceived?.Invoke(incomming);
            else if (_waiting.Remove(message.ResponseId, out ResponseCallback callback))
                callback(message.Status, incomming);
        }

        public void NotifyDisconnectEvent() => Disconnected?.Invoke(this);

        /// <summary>Requests still waiting for an answer get NotConnected.</summary>
        public void Dispose()
        {
            List<KeyValuePair<int, ResponseCallback>> waiting = _waiting.ToList();
            _waiting.Clear();
            foreach (KeyValuePair<int, ResponseCallback> pair in waiting)
                pair.Value(ResponseStatus.NotConnected, new IncommingMessage(new Message(0, null) { Status = ResponseStatus.NotConnected }, this));
        }
    }

    public interface IServerSocket
    {
        event PeerActionHandler Connected;

        void Listen(int port);

        void Stop();
    }

    public interface IClientSocket
    {
        bool IsConnected { get; }

        event Action Disconnected;

        IClientSocket Connect(string ip, int port);

        void Disconnect();

        IPacketHandler SetHandler(short opCode, IncommingMessageHandler handlerMethod);

        void SendMessage(IMessage message);

        void SendMessage(IMessage message, ResponseCallback responseCallback);

        void SendMessage(short opCode, ISerializablePacket packet, ResponseCallback responseCallback);

        void SendMessage(short opCode, string data, ResponseCallback responseCallback);

        void SendMessage(short opCode, int data, ResponseCallback responseCallback);
    }

    /// <summary>MSF's client socket over a Telepathy client. Its events are taken on the frame loop (BmUpdateRunner).</summary>
    public class ClientSocketTelepathy : IClientSocket, IUpdatable
    {
        private readonly Dictionary<short, IPacketHandler> _handlers = new Dictionary<short, IPacketHandler>();
        private Telepathy.Client _client;
        private ServerPeer _peer;

        public bool IsConnected { get; private set; }

        public event Action Connected;

        public event Action Disconnected;

        /// <summary>Starts connecting unless already connected or connecting; Connected follows on a later frame.</summary>
        public IClientSocket Connect(string ip, int port)
        {
            if (IsConnected || _client != null && _client.Connecting)
                return this;
            _client = new Telepathy.Client();
            _peer = new ServerPeer(this, _client);
            _peer.MessageReceived += message => PacketHandler.Dispatch(_handlers, message);
            _client.Connect(ip, port);
            BmUpdateRunner.Instance.Add(this);
            return this;
        }

        public void Disconnect()
        {
            if (_client == null)
                return;
            _client.Disconnect();
            _client = null;
            OnDisconnected();
        }

        public IPacketHandler SetHandler(short opCode, IncommingMessageHandler handlerMethod)
        {
            var handler = new PacketHandler(opCode, handlerMethod);
            _handlers[opCode] = handler;
            return handler;
        }

        public void SendMessage(IMessage message)
        {
            if (IsConnected)
                _peer.SendMessage(message, DeliveryMethod.Reliable);
        }

        public void SendMessage(IMessage message, ResponseCallback responseCallback)
        {
            if (_peer == null)
                responseCallback(ResponseStatus.NotConnected, new IncommingMessage(new Message(message.OpCode, null) { Status = ResponseStatus.NotConnected }, null));
            else
                _peer.SendMessage(message, responseCallback);
        }

        public void SendMessage(short opCode, ISerializablePacket packet, ResponseCallback responseCallback) => SendMessage(MessageHelper.Create(opCode, packet), responseCallback);

        public void SendMessage(short opCode, string data, ResponseCallback responseCallback) => SendMessage(MessageHelper.Create(opCode, data), responseCallback);

        public void SendMessage(short opCode, int data, ResponseCallback responseCallback) => SendMessage(MessageHelper.Create(opCode, data), responseCallback);

        public void Update()
        {
            while (_client != null && _client.GetNextMessage(out Telepathy.Message message))
            {
                switch (message.eventType)
                {
                    case Telepathy.EventType.Connected:
                        IsConnected = true;
                        Connected?.Invoke();
                        break;
                    case Telepathy.EventType.Data:
                        _peer.HandleDataReceived(message.data, 0);
                        break;
                    case Telepathy.EventType.Disconnected:
                        _client = null;
                        OnDisconnected();
                        break;
                }
            }
        }

        private void OnDisconnected()
        {
            IsConnected = false;
            _peer.Dispose();
            _peer.NotifyDisconnectEvent();
            Disconnected?.Invoke();
        }

        /// <summary>The server as the client's peer.</summary>
        private class ServerPeer : BasePeer
        {
            private readonly ClientSocketTelepathy _socket;
            private readonly Telepathy.Client _client;

            public ServerPeer(ClientSocketTelepathy socket, Telepathy.Client client)
            {
                _socket = socket;
                _client = client;
            }

            public override bool IsConnected => _socket.IsConnected && _socket._client == _client;

            public override void SendMessage(IMessage message, DeliveryMethod deliveryMethod) => _client.Send(message.ToBytes());

            public override void Disconnect(string reason) => _socket.Disconnect();
        }
    }

    /// <summary>Calls Update on the registered objects every frame, after the scripts' Update (EngineLoop.Ticked).</summary>
    public class BmUpdateRunner : MonoBehaviour
    {
        private static BmUpdateRunner _instance;
        private readonly List<IUpdatable> _runnables = new List<IUpdatable>();

        public static BmUpdateRunner Instance
        {
            get
            {
                if (_instance == null)
                {
                    var go = new GameObject("BmUpdateRunner");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<BmUpdateRunner>();
                }
                return _instance;
            }
        }

        public void Add(IUpdatable updatable)
        {
            if (!_runnables.Contains(updatable))
                _runnables.Add(updatable);
            EngineLoop.Ticked -= Run;
            EngineLoop.Ticked += Run;
        }

        public void Remove(IUpdatable updatable) => _runnables.Remove(updatable);

        private void Run()
        {
            foreach (IUpdatable updatable in _runnables.ToArray())
            {
                try
                {
                    updatable.Update();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    /// <summary>
    /// Only the application-quit event exists in this stub; MSF's BTimer also runs actions after a
    /// delay.
    /// </summary>
    public class BTimer : MonoBehaviour
    {
        private static BTimer _instance;

        public static BTimer Instance
        {
            get
            {
                if (_instance == null)
                {
                    var go = new GameObject("BTimer");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<BTimer>();
                }
                return _instance;
            }
        }

        public event Action ApplicationQuit;

        private void OnApplicationQuit() => ApplicationQuit?.Invoke();
    }
}
