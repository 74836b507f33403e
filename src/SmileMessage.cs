/*
 * Carries a smile with its id, sender, receiver, an object id and a non-player flag; the four
 * numbers are packed uints, the flag is a bool read last.
 */
using Mirror;
using UnityEngine;
using Game;

public class SmileMessage : MessageBase
{
    public int Id;
    public uint SenderNetId;
    public uint ReceiverNetId;
    public int ObjectId;
    public bool NonPlayer;

    public override void Serialize(NetworkWriter writer)
    {
        // Id and ObjectId are ints cast to uint for packing and back on read, so -1 round-trips as
        // -1.
        writer.WritePackedUInt32((uint)Id);
        writer.WritePackedUInt32(SenderNetId);
        writer.WritePackedUInt32(ReceiverNetId);
        writer.WritePackedUInt32((uint)ObjectId);
        writer.Write(NonPlayer);
    }

    public override void Deserialize(NetworkReader reader)
    {
        Id = (int)reader.ReadPackedUInt32();
        SenderNetId = reader.ReadPackedUInt32();
        ReceiverNetId = reader.ReadPackedUInt32();
        ObjectId = (int)reader.ReadPackedUInt32();
        NonPlayer = reader.ReadBoolean();
    }
}
