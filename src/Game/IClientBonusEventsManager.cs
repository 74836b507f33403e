/*
 * Time bonus state reaches the client as raw bytes through ApplyData and is read back through the
 * profile getter and several timing queries taking a TimeBonusTypes. Six events report changes,
 * taken bonuses, random bonuses and failed chains. Because the interface extends IInitalizable,
 * every implementation also exposes Init(IServices).
 */
using System;

namespace Game
{
    public interface IClientBonusEventsManager : IInitalizable
    {
        event Action OnProfileReceived;
        event Action<TimeBonusTypes> OnBonusChanged;
        event Action<TimeBonusTypes, int, int> OnBonusRewardChanged;
        event Action<TimeBonusTypes, int, int> OnBonusTaken;
        event Action<int, int, int> OnRandomBonusReceived;
        event Action<TimeBonusTypes> OnChainFailed;
        void ApplyData(byte[] data);
        void TakeBonus(TimeBonusTypes timeBonusType);
        void RandomBonusRequest();
        PlayerBonusEventsProfile GetPlayerBonusEventsProfile { get; }
        void ChangeTimeBonusReward(TimeBonusTypes timeBonusType);
        int TimeToNextLink(TimeBonusTypes timeBonusType);
        int TimeToTakeBonus(TimeBonusTypes timeBonusType);
        /// <summary>
        /// Callers that omit step get 1; C# copies optional defaults into the calling code at
        /// compile time, so changing the value here affects only callers compiled again.
        /// </summary>
        int GetNextBonusSlotMachineId(TimeBonusTypes timeBonusType, int step = 1);
        int GetTimeToNextChain(TimeBonusTypes timeBonusType);
        int PositionByCollectedBonuses(TimeBonusTypes timeBonusTypes);
        void ChangeTimeBonusRewardBuy(TimeBonusTypes timeBonusType);
    }
}
