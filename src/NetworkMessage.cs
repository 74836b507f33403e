/*
 * Defines Mirror messages for teleports, opaque action and event payloads, rewarded video and
 * social callbacks, ratings, user initialisation, world occupancy and shares data. Each
 * Deserialize reads in the same order as its Serialize, mixing packed uints, bools, strings,
 * Vector2s and length-prefixed byte arrays. Signed ints are cast to uint to pack and cast back on
 * read, so negative values still come back unchanged.
 */
using Mirror;
using UnityEngine;
using Game;

/// <summary>
/// Moves a character, player or bot, to a position with a teleport id; the bot flag is written
/// right after the net id.
/// </summary>
public class CharacterTeleportMessage : MessageBase
{
    public uint NetId;
    public bool IsBot;
    public Vector2 Postion;
    public int IdTeleport;

    public override void Serialize(NetworkWriter writer)
    {
        writer.WritePackedUInt32(NetId);
        writer.Write(IsBot);
        writer.Write(Postion);
        writer.WritePackedUInt32((uint)IdTeleport);
    }

    public override void Deserialize(NetworkReader reader)
    {
        NetId = reader.ReadPackedUInt32();
        IsBot = reader.ReadBoolean();
        Postion = reader.ReadVector2();
        IdTeleport = (int)reader.ReadPackedUInt32();
    }
}
/// <summary>
/// Data is not parsed here: WriteBytesAndSize puts its length before the bytes so ReadBytesAndSize
/// knows how many to take.
/// </summary>
public class ActionObjectMessage : MessageBase
{
    public int Id;
    public byte[] Data;

    public override void Serialize(NetworkWriter writer)
    {
        writer.WritePackedUInt32((uint)Id);
        writer.WriteBytesAndSize(Data);
    }

    public override void Deserialize(NetworkReader reader)
    {
        Id = (int)reader.ReadPackedUInt32();
        Data = reader.ReadBytesAndSize();
    }
}
public class OnRewardedVideoFinished : MessageBase
{
    public uint NetId;
    public int PlacementId;
    public override void Serialize(NetworkWriter writer)
    {
        writer.WritePackedUInt32(NetId);
        writer.WritePackedUInt32((uint)PlacementId);
    }

    public override void Deserialize(NetworkReader reader)
    {
        NetId = reader.ReadPackedUInt32();
        PlacementId = (int)reader.ReadPackedUInt32();
    }
}
public class OnSocialConnectMessage : MessageBase
{
    public uint NetId;
    public SocialNames SocialName;
    public override void Serialize(NetworkWriter writer)
    {
        writer.WritePackedUInt32(NetId);
        // The enum goes out as a fixed four-byte int, not packed, and is read back with ReadInt32
        // and cast.
        writer.Write((int)SocialName);
    }

    public override void Deserialize(NetworkReader reader)
    {
        NetId = reader.ReadPackedUInt32();
        SocialName = (SocialNames)reader.ReadInt32();
    }
}
public class OnRateMeMessage : MessageBase
{
    public uint NetId;
    public int Rating;

    public override void Serialize(NetworkWriter writer)
    {
        writer.WritePackedUInt32(NetId);
        writer.WritePackedUInt32((uint)Rating);
    }

    public override void Deserialize(NetworkReader reader)
    {
        NetId = reader.ReadPackedUInt32();
        Rating = (int)reader.ReadPackedUInt32();
    }
}
public class TeleportPositionMessage : MessageBase
{
    public uint PlayerNetId;
    public Vector2 Postion;

    public override void Serialize(NetworkWriter writer)
    {
        writer.WritePackedUInt32(PlayerNetId);
        writer.Write(Postion);
    }

    public override void Deserialize(NetworkReader reader)
    {
        PlayerNetId = reader.ReadPackedUInt32();
        Postion = reader.ReadVector2();
    }
}
/// <summary>
/// Two strings sit on either side of the Vector2, so the reader must take string, vector and then
/// string in that order.
/// </summary>
public class TeleportToAnotherZoneMessage : MessageBase
{
    public uint PlayerNetId;
    public string ZoneName;
    public Vector2 Postion;
    public string WorldId;

    public override void Serialize(NetworkWriter writer)
    {
        writer.WritePackedUInt32(PlayerNetId);
        writer.Write(ZoneName);
        writer.Write(Postion);
        writer.Write(WorldId);
    }

    public override void Deserialize(NetworkReader reader)
    {
        PlayerNetId = reader.ReadPackedUInt32();
        ZoneName = reader.ReadString();
        Postion = reader.ReadVector2();
        WorldId = reader.ReadString();
    }
}
/// <summary>
/// Like ActionObjectMessage, but the leading value is an unsigned net id and the payload is read
/// back as raw bytes.
/// </summary>
public class NetObjectEventMessage : MessageBase
{
    public uint NetId;
    public byte[] EventData;

    public override void Serialize(NetworkWriter writer)
    {
        writer.WritePackedUInt32(NetId);
        writer.WriteBytesAndSize(EventData);
    }

    public override void Deserialize(NetworkReader reader)
    {
        NetId = reader.ReadPackedUInt32();
        EventData = reader.ReadBytesAndSize();
    }
}

/// <summary>
/// Same wire layout as ActionObjectMessage: a packed id followed by a length-prefixed byte array.
/// </summary>
public class DataMessage : MessageBase
{
    public int Id;
    public byte[] Data;

    public override void Serialize(NetworkWriter writer)
    {
        writer.WritePackedUInt32((uint)Id);
        writer.WriteBytesAndSize(Data);
    }

    public override void Deserialize(NetworkReader reader)
    {
        Id = (int)reader.ReadPackedUInt32();
        Data = reader.ReadBytesAndSize();
    }
}

/// <summary>
/// Both strings and then the tutorial flag are written without packing, in declaration order.
/// </summary>
public class InitDataUser : MessageBase
{
    // Msf Id
    public string IdMsfUser;
    public string NameUser;
    public bool EndTutorial;

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(IdMsfUser);
        writer.Write(NameUser);
        writer.Write(EndTutorial);
    }

    public override void Deserialize(NetworkReader reader)
    {
        IdMsfUser = reader.ReadString();
        NameUser = reader.ReadString();
        EndTutorial = reader.ReadBoolean();
    }
}
public class WorldDataMessage : MessageBase
{
    /// <summary>
    /// The constructor sets all three values; nothing here checks that count stays within max.
    /// </summary>
    public struct WorldData
    {
        public string id;
        public int count;
        public int max;

        public WorldData(string id, int count, int max)
        {
            this.id = id;
            this.count = count;
            this.max = max;
        }
    }
    public WorldData[] WorldDatas;
    public override void Serialize(NetworkWriter writer)
    {
        // The array goes through a generated helper, which writes each id, count and max.
        GeneratedNetworkCode._WriteArrayWorldData_None(writer, WorldDatas);
    }

    public override void Deserialize(NetworkReader reader)
    {
        WorldDatas = GeneratedNetworkCode._ReadArrayWorldData_None(reader);
    }
}
public class SharesDataMessage : MessageBase
{
    public SharesDatabaseData data;
    public override void Serialize(NetworkWriter writer)
    {
        // SharesDatabaseData is serialized whole by a generated helper rather than field by field.
        GeneratedNetworkCode._WriteSharesDatabaseData_None(writer, data);
    }

    public override void Deserialize(NetworkReader reader)
    {
        data = GeneratedNetworkCode._ReadSharesDatabaseData_None(reader);
    }
}
