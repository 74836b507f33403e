using System;
using UnityEngine;

namespace Mirror
{
    /// <summary>
    /// What Mirror's weaver generates for the arrays and structs the message classes send, written by
    /// hand. An array goes as its length and then its items; a null array goes as an empty one, so it
    /// is read back empty. Struct fields go in the order they are declared. The readers and writers
    /// for the types of NetworkMessage.cs and NetworkInventoryMessage.cs are in the files named after
    /// them, so each part builds with the file whose types it names.
    /// </summary>
    public static partial class GeneratedNetworkCode
    {
        public static void _WriteArrayInt32_None(NetworkWriter writer, int[] value) => WriteArray(writer, value, writer.Write);

        public static int[] _ReadArrayInt32_None(NetworkReader reader) => ReadArray(reader, reader.ReadInt32);

        public static void _WriteArrayUInt32_None(NetworkWriter writer, uint[] value) => WriteArray(writer, value, writer.WritePackedUInt32);

        public static uint[] _ReadArrayUInt32_None(NetworkReader reader) => ReadArray(reader, reader.ReadPackedUInt32);

        public static void _WriteArrayString_None(NetworkWriter writer, string[] value) => WriteArray(writer, value, writer.Write);

        public static string[] _ReadArrayString_None(NetworkReader reader) => ReadArray(reader, reader.ReadString);

        public static void _WriteArrayVector2_None(NetworkWriter writer, Vector2[] value) => WriteArray(writer, value, writer.Write);

        public static Vector2[] _ReadArrayVector2_None(NetworkReader reader) => ReadArray(reader, reader.ReadVector2);

        public static void _WriteArraySkinData_None(NetworkWriter writer, OtherPlayerSkinsMessage.SkinData[] value)
        {
            WriteArray(writer, value, skin =>
            {
                writer.WritePackedUInt32(skin.netIds);
                writer.Write(skin.headId);
                writer.Write(skin.bodyId);
                writer.Write(skin.legsId);
                writer.Write(skin.vehicleId);
            });
        }

        public static OtherPlayerSkinsMessage.SkinData[] _ReadArraySkinData_None(NetworkReader reader)
        {
            return ReadArray(reader, () => new OtherPlayerSkinsMessage.SkinData(reader.ReadPackedUInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32()));
        }

        private static void WriteArray<T>(NetworkWriter writer, T[] value, Action<T> write)
        {
            writer.WritePackedUInt32(value == null ? 0u : (uint)value.Length);
            if (value != null)
                foreach (T item in value)
                    write(item);
        }

        private static T[] ReadArray<T>(NetworkReader reader, Func<T> read)
        {
            var result = new T[reader.ReadPackedUInt32()];
            for (int i = 0; i < result.Length; i++)
                result[i] = read();
            return result;
        }
    }
}
