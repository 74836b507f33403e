/*
 * Represents equipment by type and item id; the constructor sets no count, so Count starts at 0,
 * and the hash uses only the equipment type.
 */
namespace Game
{
    public class EquipmentResource : GameResource
    {
        public readonly EquipmentTypes EquipmentType;
        public readonly int ItemId;
        private int _count;

        public EquipmentResource(EquipmentTypes equipmentType, int itemId) : base(GameResourceTypes.Equipment)
        {
            EquipmentType = equipmentType;
            ItemId = itemId;
        }

        public override int GetHash() => GetResourceHash(EquipmentType);

        public int Count
        {
            get => _count;
            set => _count = value;
        }
    }
}
