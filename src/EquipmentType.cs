/// <summary>
/// Keys of the worn-equipment profile property, in the order of Game.EquipmentTypes.
/// </summary>
public enum EquipmentType
{
    Head,
    Body,
    Leg,
    Vehicle
}
