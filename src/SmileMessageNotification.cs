/*
 * Same five fields in the same wire order as SmileMessage, so the two produce identical bytes;
 * only the message class tells them apart.
 */
using Mirror;
using UnityEngine;
using Game;

public class SmileMessageNotification : MessageBase
{
    public int Id;
    public uint SenderNetId;
    public uint ReceiverNetId;
    public int ObjectId;
    public bool NonPlayer;

    public override void Serialize(NetworkWriter writer)
    {
        // Signed ids are cast to uint for packing; the reader casts them back, so a negative id
        // returns unchanged.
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
