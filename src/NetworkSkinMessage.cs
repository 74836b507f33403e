/*
 * Defines skin messages: a batch of per-player skin records, a request to change one avatar, and
 * the result notice of that change. SkinData's constructor needs only the net id; the part ids
 * default to zero. The request and the notice share the four part ids but differ around them: the
 * request adds a store id at the end, while the notice adds a success flag followed by sender and
 * receiver ids.
 */
using Mirror;

public class OtherPlayerSkinsMessage : MessageBase
{
    public struct SkinData
    {
        public uint netIds;
        public int headId;
        public int bodyId;
        public int legsId;

        public int vehicleId;
        /// <summary>
        /// new SkinData(7) gives net id 7 with head, body, legs and vehicle all 0.
        /// </summary>
        public SkinData(uint netIds, int headId = 0, int bodyId = 0, int legsId = 0, int vehicleId = 0)
        {
            this.netIds = netIds;
            this.headId = headId;
            this.bodyId = bodyId;
            this.legsId = legsId;
            this.vehicleId = vehicleId;
        }
    }
    public SkinData[] Skins;

    public override void Serialize(NetworkWriter writer)
    {
        // The skin array is written and read by generated helpers, each record holding one net id
        // and four part ids.
        GeneratedNetworkCode._WriteArraySkinData_None(writer, Skins);
    }

    public override void Deserialize(NetworkReader reader)
    {
        Skins = GeneratedNetworkCode._ReadArraySkinData_None(reader);
    }
}
public class ChangeAvatarMessage : MessageBase
{
    public uint NetId;
    public int HeadId;
    public int BodyId;
    public int LegsId;

    public int VehicleId;

    public int StoreId;

    public override void Serialize(NetworkWriter writer)
    {
        // The net id leads, then the four part ids, then StoreId, each packed; negative ids
        // survive through the uint cast.
        writer.WritePackedUInt32(NetId);
        writer.WritePackedUInt32((uint)HeadId);
        writer.WritePackedUInt32((uint)BodyId);
        writer.WritePackedUInt32((uint)LegsId);
        writer.WritePackedUInt32((uint)VehicleId);
        writer.WritePackedUInt32((uint)StoreId);
    }

    public override void Deserialize(NetworkReader reader)
    {
        NetId = reader.ReadPackedUInt32();
        HeadId = (int)reader.ReadPackedUInt32();
        BodyId = (int)reader.ReadPackedUInt32();
        LegsId = (int)reader.ReadPackedUInt32();
        VehicleId = (int)reader.ReadPackedUInt32();
        StoreId = (int)reader.ReadPackedUInt32();
    }
}
public class ChangeAvatarMessageNotification : MessageBase
{
    public int HeadId;
    public int BodyId;
    public int LegsId;

    public int VehicleId;

    public bool Success;
    public uint SenderNetId;
    public uint ReceiverNetId;

    public override void Serialize(NetworkWriter writer)
    {
        // The part ids come first here and the ids come last, so this layout does not match
        // ChangeAvatarMessage even where the field names agree.
        writer.WritePackedUInt32((uint)HeadId);
        writer.WritePackedUInt32((uint)BodyId);
        writer.WritePackedUInt32((uint)LegsId);
        writer.WritePackedUInt32((uint)VehicleId);
        writer.Write(Success);
        writer.WritePackedUInt32(SenderNetId);
        writer.WritePackedUInt32(ReceiverNetId);
    }

    public override void Deserialize(NetworkReader reader)
    {
        HeadId = (int)reader.ReadPackedUInt32();
        BodyId = (int)reader.ReadPackedUInt32();
        LegsId = (int)reader.ReadPackedUInt32();
        VehicleId = (int)reader.ReadPackedUInt32();
        Success = reader.ReadBoolean();
        SenderNetId = reader.ReadPackedUInt32();
        ReceiverNetId = reader.ReadPackedUInt32();
    }
}
