/// <summary>
/// Master-to-zone admin message ids, the numbers ServerNetworkManager's handlers are set for.
/// </summary>
public static class MsfMessages
{
    public const short AddCoins = 2048;
    public const short AddEmoji = 2049;
    public const short RoomInfo = 2050;
    public const short GCClear = 2051;
    public const short TakeSnapShot = 2052;
}
