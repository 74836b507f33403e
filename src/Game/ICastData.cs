namespace Game
{
    /// <summary>
    /// What the input drops, drags or taps on a cast receiver.
    /// </summary>
    public interface ICastData
    {
        CastDataTypes CastDataType { get; }
    }
}
