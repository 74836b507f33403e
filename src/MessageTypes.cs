/// <summary>
/// Server-to-client message ids, the numbers ServerTransmitter sends (see MsgTypes).
/// </summary>
public enum MessageTypes
{
    /// <summary>
    /// The values themselves are the ids on the wire, so each must stay distinct and match on both
    /// sides.
    /// </summary>
    MoveCharacters = 501,
    ChallengeMessage = 1004,
    ChangePlayerName = 1006,
    GetOtherPlayerNames = 1007,
    SendSmile = 1008,
    ChangePlayerAvatar = 1009,
    SyncInventoryPlayer = 1012,
    Effect = 1013,
    BotData = 1014,
    OtherPlayerSkin = 1015,
    AddCurrency = 1016,
    ActionObject = 1019,
    TeleportPosition = 1021,
    /// <summary>
    /// The values are not consecutive, and no member here uses the numbers in the gaps.
    /// </summary>
    NetObjectEvent = 1026,
    SharesData = 1027,
    UpdateNetWorkData = 1028,
    InitDataPlayer = 1029,
    DataMessage = 1030
}
