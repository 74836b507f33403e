namespace Game
{
    /// <summary>
    /// Sent as a byte; ChatManager sends Private to the receiver only and any other channel to
    /// everyone, so 0 is left for the common chat.
    /// </summary>
    public enum ChatChannels
    {
        Private = 1
    }
}
