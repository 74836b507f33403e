/// <summary>
/// Client-to-server message ids, the numbers ServerReceiver registers (see MsgTypes). EnterWorld
/// goes to the master instead, where GameModule handles 101.
/// </summary>
public enum CustomMsgType
{
    MoveSingle = 500,
    Smile = 1001,
    CheckIn = 1003,
    ChangeAvatar = 1005,
    ChangePlayerName = 1006,
    Store_BuyItem = 1010,
    Store_SellItem = 1011,
    BotDataRequest = 1014,
    GetOtherPlayerSkins = 1017,
    GetInventoryPlayer = 1018,
    ActionObject = 1019,
    OnRewardedVideoFinished = 1020,
    TeleportPlayerToAnotherZone = 1022,
    GetPlayerSkin = 1023,
    OnSocialConnect = 1024,
    TeleportPlayer = 1025,
    GetInitPlayefData = 1029,
    DataMessage = 1030,
    OnRateMe = 1031,
    EnterWorld = 101
}
