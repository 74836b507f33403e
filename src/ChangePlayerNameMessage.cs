/*
 * Carries a player's net id and a new name; Deserialize reads the packed id and then the string,
 * the same order Serialize writes them.
 */
using Mirror;

public class ChangePlayerNameMessage : MessageBase
{
    public uint NetId;
    public string PlayerName;

    public override void Serialize(NetworkWriter writer)
    {
        writer.WritePackedUInt32(NetId);
        writer.Write(PlayerName);
    }

    public override void Deserialize(NetworkReader reader)
    {
        NetId = reader.ReadPackedUInt32();
        PlayerName = reader.ReadString();
    }
}
