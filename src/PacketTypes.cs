using Game;

/// <summary>
/// Chat ids of the data messages, the same numbers as DataMessageTypes.
/// </summary>
public static class PacketTypes
{
    public const int Chat = (int)DataMessageTypes.ChatMessage;
    public const int ChatClear = (int)DataMessageTypes.ClearChat;
}
