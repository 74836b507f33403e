using System.IO;
using Barebones.Networking;

/// <summary>
/// A zone server asks the master (op 100, GameModule.HandleTeleportRequest) for the player's access
/// to a zone of a world; Position is given on to that zone's room.
/// </summary>
public class TeleportRequestPacket : SerializablePacket
{
    public string Username;
    public string WorldId;
    public string ZoneName;
    public string Position;

    public override void ToBinaryWriter(BinaryWriter writer)
    {
        writer.Write(Username);
        writer.Write(WorldId);
        writer.Write(ZoneName);
        writer.Write(Position);
    }

    public override void FromBinaryReader(BinaryReader reader)
    {
        Username = reader.ReadString();
        WorldId = reader.ReadString();
        ZoneName = reader.ReadString();
        Position = reader.ReadString();
    }
}
