/*
 * Declares the server's bonus service: settings, per-player profiles sent to clients, taking
 * bonuses and changing their rewards, and building random bonuses from pattern descriptions.
 */
using System.Collections.Generic;

namespace Game
{
    /// <summary>
    /// Server side of the hourly, daily and random bonuses; ticked by ServerManager.
    /// </summary>
    public interface IBonusEventsManager : IPlayersHandler, IUpdatable
    {
        float UpdateDelay { get; }
        int StartTimeFromMidnight { get; }
        BonusEventsSettings BonusEventsSettings { get; }
        RandomBonusPatternDescription GetRandomBonusPatternDescription(int id);
        PlayerBonusEventsProfile GetPlayerBonusEventsProfile(IPlayer player);
        /// <summary>
        /// This is a property, not a method, despite its Get prefix; it gives the profile used as
        /// the default.
        /// </summary>
        PlayerBonusEventsProfile GetDefaultPlayerBonusEventsProfile { get; }
        void SendProfileToClient(IPlayer player, PlayerBonusEventsProfile playerBonusEventsProfile);
        void TryTakeBonus(IPlayer player, TimeBonusTypes bonusEventType);
        void ChangeBonusReward(IPlayer player, TimeBonusTypes bonusEventType);
        /// <summary>
        /// Builds a list of random bonuses from the links of a time bonus description.
        /// </summary>
        List<RandomBonus> GenerateBonuses(TimeBonusDescription.TimeBonusLink[] links);
        RandomBonus GenerateRandomBonus(RandomBonusPatternDescription bonusDescription);
        void AddRandomBonusSpins(IPlayer player, TimeBonusTypes timeBonusType, int count);
        void RndBonusRequest(IPlayer player);
        void DevAddTime(int amount);
    }
}
