// Stand-in for Barebones MSF's observable profiles: properties by short key (int, string and
// dictionaries of int/string), each written to bytes; a profile sends its changed properties as an
// update (zone server to master) and takes values from bytes without counting them as changes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Barebones.Networking;

namespace Barebones.MasterServer
{
    public interface IObservableProperty
    {
        short Key { get; }

        event Action<IObservableProperty> OnDirty;

        byte[] ToBytes();

        void FromBytes(byte[] data);
    }

    public abstract class ObservableBase : IObservableProperty
    {
        protected ObservableBase(short key) => Key = key;

        public short Key { get; }

        public event Action<IObservableProperty> OnDirty;

        protected void MarkDirty() => OnDirty?.Invoke(this);

        public byte[] ToBytes()
        {
            var stream = new MemoryStream();
            using (var writer = new BinaryWriter(stream, Encoding.UTF8))
                Write(writer);
            return stream.ToArray();
        }

        public void FromBytes(byte[] data)
        {
            using var reader = new BinaryReader(new MemoryStream(data), Encoding.UTF8);
            Read(reader);
        }

        protected abstract void Write(BinaryWriter writer);

        protected abstract void Read(BinaryReader reader);
    }

    public class ObservableInt : ObservableBase
    {
        private int _value;

        public ObservableInt(short key, int defaultVal = 0) : base(key) => _value = defaultVal;

        public int Value
        {
            get => _value;
            set
            {
                _value = value;
                MarkDirty();
            }
        }

        public void Set(int value) => Value = value;

        protected override void Write(BinaryWriter writer) => writer.Write(_value);

        protected override void Read(BinaryReader reader) => _value = reader.ReadInt32();
    }

    public class ObservableString : ObservableBase
    {
        private string _value;

        public ObservableString(short key, string defaultVal = "") : base(key) => _value = defaultVal ?? "";

        public string Value
        {
            get => _value;
            set
            {
                _value = value ?? "";
                MarkDirty();
            }
        }

        public void Set(string value) => Value = value;

        protected override void Write(BinaryWriter writer) => writer.Write(_value);

        protected override void Read(BinaryReader reader) => _value = reader.ReadString();
    }

    /// <summary>A dictionary property of int or string keys and values; it keeps its own copy of the defaults.</summary>
    public abstract class ObservableBaseDictionary<TKey, TValue> : ObservableBase
    {
        private readonly Dictionary<TKey, TValue> _values;

        protected ObservableBaseDictionary(short key, Dictionary<TKey, TValue> defaultValues) : base(key)
        {
            _values = defaultValues == null ? new Dictionary<TKey, TValue>() : new Dictionary<TKey, TValue>(defaultValues);
        }

        public IEnumerable<KeyValuePair<TKey, TValue>> Pairs => _values;

        /// <summary>The value under the key, or the type's default when there is none.</summary>
        public TValue GetValue(TKey key) => _values.TryGetValue(key, out TValue value) ? value : default;

        public void SetValue(TKey key, TValue value)
        {
            _values[key] = value;
            MarkDirty();
        }

        public void Remove(TKey key)
        {
            if (_values.Remove(key))
                MarkDirty();
        }

        protected override void Write(BinaryWriter writer)
        {
            writer.Write(_values.Count);
            foreach (KeyValuePair<TKey, TValue> pair in _values)
            {
                WriteItem(writer, pair.Key);
                WriteItem(writer, pair.Value);
            }
        }

        protected override void Read(BinaryReader reader)
        {
            _values.Clear();
            for (int count = reader.ReadInt32(); count > 0; count--)
                _values[ReadItem<TKey>(reader)] = ReadItem<TValue>(reader);
        }

        private static void WriteItem<T>(BinaryWriter writer, T item)
        {
            if (item is int number)
                writer.Write(number);
            else
                writer.Write(item as string ?? "");
        }

        private static T ReadItem<T>(BinaryReader reader) => typeof(T) == typeof(int) ? (T)(object)reader.ReadInt32() : (T)(object)reader.ReadString();
    }

    public class ObservableDictionaryInt : ObservableBaseDictionary<int, int>
    {
        public ObservableDictionaryInt(short key, Dictionary<int, int> defaultValues = null) : base(key, defaultValues)
        {
        }
    }

    public class ObservableDictStringInt : ObservableBaseDictionary<string, int>
    {
        public ObservableDictStringInt(short key, Dictionary<string, int> defaultValues = null) : base(key, defaultValues)
        {
        }
    }

    public class ObservableDictIntString : ObservableBaseDictionary<int, string>
    {
        public ObservableDictIntString(short key, Dictionary<int, string> defaultValues = null) : base(key, defaultValues)
        {
        }
    }

    /// <summary>Properties by key, filled with a collection initializer.</summary>
    public class ObservableProfile : IEnumerable<IObservableProperty>
    {
        private readonly Dictionary<short, IObservableProperty> _properties = new Dictionary<short, IObservableProperty>();
        private readonly HashSet<IObservableProperty> _changed = new HashSet<IObservableProperty>();

        public void Add(IObservableProperty property)
        {
            _properties[property.Key] = property;
            property.OnDirty += OnDirty;
        }

        public T GetProperty<T>(short key) where T : class, IObservableProperty => _properties.TryGetValue(key, out IObservableProperty property) ? property as T : null;

        public IEnumerator<IObservableProperty> GetEnumerator() => _properties.Values.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>Every property: count, then key, length and bytes of each.</summary>
        public byte[] ToBytes() => Write(_properties.Values);

        /// <summary>The properties changed since the last call, written as ToBytes writes them.</summary>
        public byte[] GetUpdates()
        {
            byte[] updates = Write(_changed);
            _changed.Clear();
            return updates;
        }

        public void ClearUpdates() => _changed.Clear();

        /// <summary>Takes the values of the properties found in the bytes; keys this profile lacks are skipped.</summary>
        public void FromBytes(byte[] data)
        {
            using var reader = new BinaryReader(new MemoryStream(data));
            for (int count = reader.ReadInt32(); count > 0; count--)
            {
                short key = reader.ReadInt16();
                byte[] value = reader.ReadBytes(reader.ReadInt32());
                if (_properties.TryGetValue(key, out IObservableProperty property))
                    property.FromBytes(value);
            }
        }

        protected virtual void OnDirty(IObservableProperty property) => _changed.Add(property);

        private static byte[] Write(ICollection<IObservableProperty> properties)
        {
            var stream = new MemoryStream();
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(properties.Count);
                foreach (IObservableProperty property in properties)
                {
                    byte[] value = property.ToBytes();
                    writer.Write(property.Key);
                    writer.Write(value.Length);
                    writer.Write(value);
                }
            }
            return stream.ToArray();
        }
    }

    /// <summary>A player's profile on a server; ModifiedInServer fires on every change.</summary>
    public class ObservableServerProfile : ObservableProfile
    {
        public ObservableServerProfile(string username) : this(username, null)
        {
        }

        public ObservableServerProfile(string username, IPeer peer)
        {
            Username = username;
            ClientPeer = peer;
        }

        public string Username { get; }

        public IPeer ClientPeer { get; }

        public event Action<ObservableServerProfile> ModifiedInServer;

        protected override void OnDirty(IObservableProperty property)
        {
            base.OnDirty(property);
            ModifiedInServer?.Invoke(this);
        }
    }
}
