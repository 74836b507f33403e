/*
 * Nineteen player action kinds, from Checkin to RateMe. Their numbers are implicit, so inserting
 * or reordering members renumbers every member after the change.
 */
namespace Game
{
    public enum PlayerActionTypes
    {
        Checkin,
        SendSmile,
        ReceiveSmile,
        SendLike,
        ReceiveLike,
        RewardVideo,
        SocialConnnect,
        ChallengeWin,
        DestroyBot,
        EnterLevel,
        QuestWin,
        BuySlot,
        BuyEmoji,
        SellEmoji,
        PutOnBodyPart,
        BuyCoins,
        ResourceChange,
        StartMission,
        RateMe
    }
}
