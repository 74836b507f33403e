namespace Game
{
    /// <summary>
    /// Ids of the data messages (message 1030) in both directions, grouped by tens: missions from
    /// 10 (MissionsManager sends mission data as 10), bonus events from 20, chat from 70
    /// (ClientChatManager sends chat as 70).
    /// </summary>
    public enum DataMessageTypes
    {
        MissionsData = 10,
        MissionReward = 11,
        AddToMission = 12,
        BonusEventsData = 20,
        TakeBonus = 21,
        ChangeBonusReward = 22,
        RndBonusRequest = 23,
        ServerTime = 24,
        DevAddServerTime = 25,
        ChatMessage = 70,
        ClearChat = 71
    }
}
