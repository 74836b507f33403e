/*
 * Serialisers for the world list and the shares catalogue. Each world entry goes as id, count and
 * max. The catalogue goes as one string, so a change to its classes changes only the JSON text and
 * not these methods.
 */
using UnityEngine;

namespace Mirror
{
    public static partial class GeneratedNetworkCode
    {
        public static void _WriteArrayWorldData_None(NetworkWriter writer, WorldDataMessage.WorldData[] value)
        {
            WriteArray(writer, value, world =>
            {
                writer.Write(world.id);
                writer.Write(world.count);
                writer.Write(world.max);
            });
        }

        public static WorldDataMessage.WorldData[] _ReadArrayWorldData_None(NetworkReader reader)
        {
            // Arguments evaluate left to right, matching the write order id, count, max.
            return ReadArray(reader, () => new WorldDataMessage.WorldData(reader.ReadString(), reader.ReadInt32(), reader.ReadInt32()));
        }

        /// <summary>
        /// The catalogue goes as its JSON text, the form it is kept in; null goes as an empty text.
        /// </summary>
        public static void _WriteSharesDatabaseData_None(NetworkWriter writer, SharesDatabaseData value)
        {
            writer.Write(value == null ? "" : JsonUtility.ToJson(value));
        }

        public static SharesDatabaseData _ReadSharesDatabaseData_None(NetworkReader reader)
        {
            string json = reader.ReadString();
            // ToJson of an object always gives at least "{}", so only a null catalogue is written
            // as empty text, and it reads back as null.
            return json == "" ? null : JsonUtility.FromJson<SharesDatabaseData>(json);
        }
    }
}
