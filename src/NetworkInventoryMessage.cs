/*
 * Defines Mirror messages for currency, inventory, check-ins, challenges, buying, selling,
 * effects, bots and per-player data requests. Every Deserialize reads fields in exactly the order
 * its Serialize writes them, because the reader has no field names to go by; moving or adding a
 * field on one side alone shifts every later value. Most ints travel as packed uints and are cast
 * back on read, two enums travel as fixed four-byte ints, and arrays and nested structs are handed
 * to generated helpers.
 */
using Game;
using Mirror;
using UnityEngine;

/// <summary>
/// Currency names and amounts travel as two separate arrays, names first; nothing ties their
/// lengths together, so a sender has to keep them aligned by index.
/// </summary>
public class SendCurrencyPlayeMessage : MessageBase
{
    public string[] CurrecyName;
    public int[] CurrecyAmount;

    public override void Serialize(NetworkWriter writer)
    {
        GeneratedNetworkCode._WriteArrayString_None(writer, CurrecyName);
        GeneratedNetworkCode._WriteArrayInt32_None(writer, CurrecyAmount);
    }

    public override void Deserialize(NetworkReader reader)
    {
        CurrecyName = GeneratedNetworkCode._ReadArrayString_None(reader);
        CurrecyAmount = GeneratedNetworkCode._ReadArrayInt32_None(reader);
    }
}
public class SyncInventoryPlayeMessage : MessageBase
{
    /// <summary>
    /// Only order is required: new SlotData(3) gives order 3 with emojiId 0 and emojiCount 0.
    /// </summary>
    public struct SlotData
    {
        public int order;
        public int emojiId;
        public int emojiCount;
        public SlotData(int order, int emojiId = 0, int emojiCount = 0)
        {
            this.order = order;
            this.emojiId = emojiId;
            this.emojiCount = emojiCount;
        }
    }
    public SlotData[] Slots;
    public int[] CurrecyId;
    public int[] CurrecyAmount;
    public int[] EquipmentId;
    public int[] EquipmentType;
    public uint PlayerNetId;

    public override void Serialize(NetworkWriter writer)
    {
        // Five arrays are written before the packed player id; Deserialize reads the same five in
        // the same order and takes the id last.
        GeneratedNetworkCode._WriteArraySlotData_None(writer, Slots);
        GeneratedNetworkCode._WriteArrayInt32_None(writer, CurrecyId);
        GeneratedNetworkCode._WriteArrayInt32_None(writer, CurrecyAmount);
        GeneratedNetworkCode._WriteArrayInt32_None(writer, EquipmentId);
        GeneratedNetworkCode._WriteArrayInt32_None(writer, EquipmentType);
        writer.WritePackedUInt32(PlayerNetId);
    }

    public override void Deserialize(NetworkReader reader)
    {
        Slots = GeneratedNetworkCode._ReadArraySlotData_None(reader);
        CurrecyId = GeneratedNetworkCode._ReadArrayInt32_None(reader);
        CurrecyAmount = GeneratedNetworkCode._ReadArrayInt32_None(reader);
        EquipmentId = GeneratedNetworkCode._ReadArrayInt32_None(reader);
        EquipmentType = GeneratedNetworkCode._ReadArrayInt32_None(reader);
        PlayerNetId = reader.ReadPackedUInt32();
    }
}
public class CheckinMessage : MessageBase
{
    public uint SenderNetId;
    public int CheckinType;

    public override void Serialize(NetworkWriter writer)
    {
        writer.WritePackedUInt32(SenderNetId);
        // The int is cast to uint for packing and cast back on read, so -1 goes out as 4294967295
        // and returns as -1, though it costs more bytes than a small positive value.
        writer.WritePackedUInt32((uint)CheckinType);
    }

    public override void Deserialize(NetworkReader reader)
    {
        SenderNetId = reader.ReadPackedUInt32();
        CheckinType = (int)reader.ReadPackedUInt32();
    }
}
public class ChallengeMessage : MessageBase
{
    /// <summary>
    /// ChallengeState is stored as a plain int, not as this enum; cast from it, Start, Finish and
    /// Completed are 0, 1 and 2 on the wire.
    /// </summary>
    public enum ChallengeStates
    {
        Start,
        Finish,
        Completed
    }
    public int ChallengeId;
    public int ChallengeState;
    /// <summary>
    /// Sent as a packed uint like the other ids; nothing here ties it to the challenge state.
    /// </summary>
    public uint CompletedPlayer;

    public override void Serialize(NetworkWriter writer)
    {
        writer.WritePackedUInt32((uint)ChallengeId);
        writer.WritePackedUInt32((uint)ChallengeState);
        writer.WritePackedUInt32(CompletedPlayer);
    }

    public override void Deserialize(NetworkReader reader)
    {
        ChallengeId = (int)reader.ReadPackedUInt32();
        ChallengeState = (int)reader.ReadPackedUInt32();
        CompletedPlayer = reader.ReadPackedUInt32();
    }
}
public class BuyItemMessage : MessageBase
{
    public uint PlayerNetId;
    public int StoreId;
    public int IdItem;
    public Game.GameResourceTypes Type;
    public Game.StoreItemTypes StoreType;
    public int IndexInStore;
    public int IndexInShares;
    public string InAppId;
    public bool IsPack;
    public int[] AllIdItemEquipments;
    public int MissionId;

    public override void Serialize(NetworkWriter writer)
    {
        writer.WritePackedUInt32(PlayerNetId);
        writer.WritePackedUInt32((uint)StoreId);
        writer.WritePackedUInt32((uint)IdItem);
        // These two enums use fixed four-byte ints while the fields around them are packed; the
        // reader calls ReadInt32 for exactly these two, so changing the encoding on one side alone
        // misreads every later field.
        writer.Write((int)Type);
        writer.Write((int)StoreType);
        writer.WritePackedUInt32((uint)IndexInStore);
        writer.WritePackedUInt32((uint)IndexInShares);
        writer.Write(InAppId);
        writer.Write(IsPack);
        // The equipment id array is written through a generated helper after the bool, just before
        // the last packed field, the mission id.
        GeneratedNetworkCode._WriteArrayInt32_None(writer, AllIdItemEquipments);
        writer.WritePackedUInt32((uint)MissionId);
    }

    public override void Deserialize(NetworkReader reader)
    {
        PlayerNetId = reader.ReadPackedUInt32();
        StoreId = (int)reader.ReadPackedUInt32();
        IdItem = (int)reader.ReadPackedUInt32();
        Type = (Game.GameResourceTypes)reader.ReadInt32();
        StoreType = (Game.StoreItemTypes)reader.ReadInt32();
        IndexInStore = (int)reader.ReadPackedUInt32();
        IndexInShares = (int)reader.ReadPackedUInt32();
        InAppId = reader.ReadString();
        IsPack = reader.ReadBoolean();
        AllIdItemEquipments = GeneratedNetworkCode._ReadArrayInt32_None(reader);
        MissionId = (int)reader.ReadPackedUInt32();
    }
}
/// <summary>
/// Carries the player, the item id and a pack flag, using packed ints and a bool in that order.
/// </summary>
public class SellItemMessage : MessageBase
{
    public uint PlayerNetId;
    public int IdItem;
    public bool IsPack;

    public override void Serialize(NetworkWriter writer)
    {
        writer.WritePackedUInt32(PlayerNetId);
        writer.WritePackedUInt32((uint)IdItem);
        writer.Write(IsPack);
    }

    public override void Deserialize(NetworkReader reader)
    {
        PlayerNetId = reader.ReadPackedUInt32();
        IdItem = (int)reader.ReadPackedUInt32();
        IsPack = reader.ReadBoolean();
    }
}
public class EffectMessage : MessageBase
{
    public uint TargetNetId;
    public uint SenderNetId;
    public int EffectId;
    public int EffectState;
    public override void Serialize(NetworkWriter writer)
    {
        // Target precedes sender on the wire, and the reader keeps that order; both effect ints
        // are packed after the two ids.
        writer.WritePackedUInt32(TargetNetId);
        writer.WritePackedUInt32(SenderNetId);
        writer.WritePackedUInt32((uint)EffectId);
        writer.WritePackedUInt32((uint)EffectState);
    }

    public override void Deserialize(NetworkReader reader)
    {
        TargetNetId = reader.ReadPackedUInt32();
        SenderNetId = reader.ReadPackedUInt32();
        EffectId = (int)reader.ReadPackedUInt32();
        EffectState = (int)reader.ReadPackedUInt32();
    }
}
public class BotDataMessage : MessageBase
{
    /// <summary>
    /// The whole struct is passed to one generated writer and reader rather than field by field
    /// here.
    /// </summary>
    public struct BotData
    {
        public string Name;
        public int LikesCount;
        public int HeadId;
        public int BodyId;
        public int LegsId;
        public int VehicleId;
        public bool IsBoss;
        public float TopInfoShift;
        public int SettingsId;
        public int Health;
        public Vector2 Position;
        public float Speed;
    }
    public uint PlayerNetId;
    public uint BotNetId;
    public BotData Data;

    public override void Serialize(NetworkWriter writer)
    {
        // The two ids go first, each packed, and the bot data block follows them.
        writer.WritePackedUInt32(PlayerNetId);
        writer.WritePackedUInt32(BotNetId);
        GeneratedNetworkCode._WriteBotData_BotDataMessage(writer, Data);
    }

    public override void Deserialize(NetworkReader reader)
    {
        PlayerNetId = reader.ReadPackedUInt32();
        BotNetId = reader.ReadPackedUInt32();
        Data = GeneratedNetworkCode._ReadBotData_BotDataMessage(reader);
    }
}
public class AddCurrencyMessage : MessageBase
{
    public uint NetId;
    public int CurrencyType;
    public int count;

    public override void Serialize(NetworkWriter writer)
    {
        writer.WritePackedUInt32(NetId);
        writer.WritePackedUInt32((uint)CurrencyType);
        // count passes through uint like the other ints, so a count of -5 arrives as -5 after the
        // cast back.
        writer.WritePackedUInt32((uint)count);
    }

    public override void Deserialize(NetworkReader reader)
    {
        NetId = reader.ReadPackedUInt32();
        CurrencyType = (int)reader.ReadPackedUInt32();
        count = (int)reader.ReadPackedUInt32();
    }
}
/// <summary>
/// This and the two request messages after it each carry only a packed player id; their bytes are
/// identical, so only the message class tells them apart.
/// </summary>
public class GetInventoryPlayerMessage : MessageBase
{
    public uint PlayerNetId;

    public override void Serialize(NetworkWriter writer)
    {
        writer.WritePackedUInt32(PlayerNetId);
    }

    public override void Deserialize(NetworkReader reader)
    {
        PlayerNetId = reader.ReadPackedUInt32();
    }
}
public class GetSkinPlayerMessage : MessageBase
{
    public uint PlayerNetId;

    public override void Serialize(NetworkWriter writer)
    {
        writer.WritePackedUInt32(PlayerNetId);
    }

    public override void Deserialize(NetworkReader reader)
    {
        PlayerNetId = reader.ReadPackedUInt32();
    }
}
public class GetDataInitPlayerMessage : MessageBase
{
    public uint PlayerNetId;

    public override void Serialize(NetworkWriter writer)
    {
        writer.WritePackedUInt32(PlayerNetId);
    }

    public override void Deserialize(NetworkReader reader)
    {
        PlayerNetId = reader.ReadPackedUInt32();
    }
}
