/*
 * Defines two movement messages: one with a single Vector2, and one with an array of net ids and
 * an array of positions for many objects at once.
 */
using Mirror;
using UnityEngine;

public class MoveSingleMessage : MessageBase
{
    public Vector2 position;
    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(position);
    }

    public override void Deserialize(NetworkReader reader)
    {
        position = reader.ReadVector2();
    }
}
public class MoveMultipleMessage : MessageBase
{
    public uint[] netIds;
    public Vector2[] positions;
    public override void Serialize(NetworkWriter writer)
    {
        // Ids are written before positions, and Deserialize must read them back in that same order
        // or the two arrays swap meaning.
        GeneratedNetworkCode._WriteArrayUInt32_None(writer, netIds);
        GeneratedNetworkCode._WriteArrayVector2_None(writer, positions);
    }

    public override void Deserialize(NetworkReader reader)
    {
        netIds = GeneratedNetworkCode._ReadArrayUInt32_None(reader);
        positions = GeneratedNetworkCode._ReadArrayVector2_None(reader);
    }
}
