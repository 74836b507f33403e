using Game;

/// <summary>
/// Bonus-event ids of the data messages, the same numbers as DataMessageTypes.
/// </summary>
public static class MessageOpcodes
{
    public const int NeedServerTimeConfirm = (int)DataMessageTypes.ServerTime;
    public const int BonusEventsTakeBonus = (int)DataMessageTypes.TakeBonus;
    public const int BonusEventsChangeReward = (int)DataMessageTypes.ChangeBonusReward;
    public const int BonusEventsRndBonusRequest = (int)DataMessageTypes.RndBonusRequest;
    public const int BonusEventsManagerProfile = (int)DataMessageTypes.BonusEventsData;
    public const int TestServerTimeAmountAdd = (int)DataMessageTypes.DevAddServerTime;
}
