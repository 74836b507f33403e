namespace Game
{
    /// <summary>
    /// Client side of a quest object; takes the data its server side sends.
    /// </summary>
    public interface IClientActionObject
    {
        void ApplyData(byte[] data);
    }
}
