// Stand-in for Mirror's old message API: MessageBase with virtual Serialize/Deserialize,
// NetworkWriter/NetworkReader (binary, little-endian, packed uints as 7-bit groups), NetworkMessage
// handed to the handlers registered by message id, and the stock StringMessage and EmptyMessage.
using System.IO;
using System.Text;
using UnityEngine;

namespace Mirror
{
    public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

    public abstract class MessageBase
    {
        public virtual void Serialize(NetworkWriter writer)
        {
        }

        public virtual void Deserialize(NetworkReader reader)
        {
        }
    }

    public class StringMessage : MessageBase
    {
        public string value;

        public StringMessage()
        {
        }

        public StringMessage(string v) => value = v;

        public override void Serialize(NetworkWriter writer) => writer.Write(value);

        public override void Deserialize(NetworkReader reader) => value = reader.ReadString();
    }

    public class EmptyMessage : MessageBase
    {
    }

    public class NetworkMessage
    {
        public short msgType;
        public NetworkConnection conn;
        public NetworkReader reader;

        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
        {
            var msg = new TMsg();
            msg.Deserialize(reader);
            return msg;
        }
    }

    public class NetworkWriter
    {
        private readonly MemoryStream _stream = new MemoryStream();
        private readonly BinaryWriter _writer;

        public NetworkWriter() => _writer = new BinaryWriter(_stream, Encoding.UTF8);

        public byte[] ToArray()
        {
            _writer.Flush();
            return _stream.ToArray();
        }

        public void Write(bool value) => _writer.Write(value);

        public void Write(int value) => _writer.Write(value);

        public void Write(float value) => _writer.Write(value);

        /// <summary>A null string is written as an empty one.</summary>
        public void Write(string value) => _writer.Write(value ?? "");

        public void Write(Vector2 value)
        {
            _writer.Write(value.x);
            _writer.Write(value.y);
        }

        /// <summary>Count + 1 first, 0 for null, so ReadInt32ArrayNullable gives back null.</summary>
        public void Write(int[] value)
        {
            WritePackedUInt32(value == null ? 0u : (uint)value.Length + 1);
            if (value != null)
                foreach (int item in value)
                    _writer.Write(item);
        }

        /// <summary>
        /// The value is written as 7-bit groups, low group first. Mirror's packing writes values up
        /// to 240 in one byte, so from 128 upward these bytes differ from Mirror's wire format.
        /// </summary>
        public void WritePackedUInt32(uint value) => _writer.Write7BitEncodedInt((int)value);

        /// <summary>Count + 1 first, 0 for null, so ReadBytesAndSize gives back null.</summary>
        public void WriteBytesAndSize(byte[] buffer)
        {
            WritePackedUInt32(buffer == null ? 0u : (uint)buffer.Length + 1);
            if (buffer != null)
                _writer.Write(buffer);
        }
    }

    public class NetworkReader
    {
        private readonly BinaryReader _reader;

        public NetworkReader(byte[] buffer) => _reader = new BinaryReader(new MemoryStream(buffer), Encoding.UTF8);

        public bool ReadBoolean() => _reader.ReadBoolean();

        public int ReadInt32() => _reader.ReadInt32();

        public float ReadSingle() => _reader.ReadSingle();

        public string ReadString() => _reader.ReadString();

        public Vector2 ReadVector2() => new Vector2(_reader.ReadSingle(), _reader.ReadSingle());

        public int[] ReadInt32ArrayNullable()
        {
            uint count = ReadPackedUInt32();
            if (count == 0)
                return null;
            var result = new int[count - 1];
            for (int i = 0; i < result.Length; i++)
                result[i] = _reader.ReadInt32();
            return result;
        }

        public uint ReadPackedUInt32() => (uint)_reader.Read7BitEncodedInt();

        public byte[] ReadBytesAndSize()
        {
            uint count = ReadPackedUInt32();
            return count == 0 ? null : _reader.ReadBytes((int)count - 1);
        }
    }
}
