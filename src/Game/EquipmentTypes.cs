namespace Game
{
    /// <summary>
    /// Values run 0 to 3 with no gaps; Character fills its speed table by index.
    /// </summary>
    public enum EquipmentTypes
    {
        Head,
        Body,
        Legs,
        Hover
    }
}
