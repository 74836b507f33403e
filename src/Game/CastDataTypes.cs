namespace Game
{
    public enum CastDataTypes
    {
        Smile
    }
}
