namespace Game
{
    /// <summary>
    /// Server chat: passes each message on to its receiver or to everyone.
    /// </summary>
    public interface IChatManager : IInitalizable
    {
        void ApplyData(IPlayer sender, byte[] data);
        void ClearChat();
    }
}
