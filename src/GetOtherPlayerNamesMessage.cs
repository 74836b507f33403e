/*
 * Sends an array of net ids and then an array of names through generated array helpers; nothing
 * here checks that the two lengths match.
 */
using Mirror;

public class GetOtherPlayerNamesMessage : MessageBase
{
    public uint[] NetIds;
    public string[] Names;

    public override void Serialize(NetworkWriter writer)
    {
        GeneratedNetworkCode._WriteArrayUInt32_None(writer, NetIds);
        GeneratedNetworkCode._WriteArrayString_None(writer, Names);
    }

    public override void Deserialize(NetworkReader reader)
    {
        NetIds = GeneratedNetworkCode._ReadArrayUInt32_None(reader);
        Names = GeneratedNetworkCode._ReadArrayString_None(reader);
    }
}
