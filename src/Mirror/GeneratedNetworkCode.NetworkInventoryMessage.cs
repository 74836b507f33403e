/*
 * Mirror read and write pairs for inventory slots and bot data. Each writer emits its fields in a
 * fixed order, and its reader must consume them in that same order and with the same types,
 * because nothing in the stream marks where a field begins.
 */
namespace Mirror
{
    public static partial class GeneratedNetworkCode
    {
        public static void _WriteArraySlotData_None(NetworkWriter writer, SyncInventoryPlayeMessage.SlotData[] value)
        {
            // Each slot goes as three Int32 values: order, emoji id, emoji count.
            WriteArray(writer, value, slot =>
            {
                writer.Write(slot.order);
                writer.Write(slot.emojiId);
                writer.Write(slot.emojiCount);
            });
        }

        public static SyncInventoryPlayeMessage.SlotData[] _ReadArraySlotData_None(NetworkReader reader)
        {
            // C# evaluates arguments left to right, so the constructor receives order, emoji id
            // and count in the order they were written.
            return ReadArray(reader, () => new SyncInventoryPlayeMessage.SlotData(reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32()));
        }

        public static void _WriteBotData_BotDataMessage(NetworkWriter writer, BotDataMessage.BotData value)
        {
            writer.Write(value.Name);
            writer.Write(value.LikesCount);
            writer.Write(value.HeadId);
            writer.Write(value.BodyId);
            writer.Write(value.LegsId);
            writer.Write(value.VehicleId);
            writer.Write(value.IsBoss);
            writer.Write(value.TopInfoShift);
            writer.Write(value.SettingsId);
            writer.Write(value.Health);
            writer.Write(value.Position);
            writer.Write(value.Speed);
        }

        public static BotDataMessage.BotData _ReadBotData_BotDataMessage(NetworkReader reader)
        {
            // Initializer members are assigned in the order written, so the reads follow the
            // writer: the name, five Int32 values, a bool, a float, two more Int32 values, a
            // Vector2 and a float.
            return new BotDataMessage.BotData
            {
                Name = reader.ReadString(),
                LikesCount = reader.ReadInt32(),
                HeadId = reader.ReadInt32(),
                BodyId = reader.ReadInt32(),
                LegsId = reader.ReadInt32(),
                VehicleId = reader.ReadInt32(),
                IsBoss = reader.ReadBoolean(),
                TopInfoShift = reader.ReadSingle(),
                SettingsId = reader.ReadInt32(),
                Health = reader.ReadInt32(),
                Position = reader.ReadVector2(),
                Speed = reader.ReadSingle()
            };
        }
    }
}
