/*
 * Manages the single pending random bonus in a player's bonus-events profile. TryGiveBonus spends
 * one spin to roll a bonus index from the profile's pattern, but only when no bonus is pending.
 * TryTakeBonus pays the reward at the pending index and resets the index to -1. Both push the
 * changed profile to the client, so a give has to come before a take pays anything.
 */
using UnityEngine;

namespace Game
{
    public interface IRandomBonusMod
    {
        void TryTakeBonus(IPlayer player);
        void TryGiveBonus(IPlayer player);
    }
    
    public class RandomBonusMod: IRandomBonusMod
    {
        private readonly IBonusEventsManager _bonusEventsManager;
        private readonly IPlayerActionsManager _playerActionsManager;
        
        public RandomBonusMod(IServices services, IBonusEventsManager bonusEventsManager)
        {
            _bonusEventsManager = bonusEventsManager;
            _playerActionsManager = services.GetService<IPlayerActionsManager>();
        }
        
        void IRandomBonusMod.TryTakeBonus(IPlayer player)
        {
            PlayerBonusEventsProfile profile = _bonusEventsManager.GetPlayerBonusEventsProfile(player);
            if (profile.RndBonuse.BonusIndex >= 0)
            {
                var fRndBonus = profile.RndBonuse;
                // The index selects an entry in the pattern's RewardResourceWeights, so an index
                // of 2 pays the reward of the third entry.
                Reward reward = _bonusEventsManager
                    .GetRandomBonusPatternDescription(fRndBonus.BonusPatternId)
                    .RewardResourceWeights[fRndBonus.BonusIndex].Reward.GetReward();

                _playerActionsManager.EnrolReward(player, reward, null);
                
                profile.RndBonuse.BonusIndex = -1;
                
                _bonusEventsManager.SendProfileToClient(player, profile);
            }
            else
            {
                Debug.Log("Random bonus failed");
            }
        }

        void IRandomBonusMod.TryGiveBonus(IPlayer player)
        {
            PlayerBonusEventsProfile profile = _bonusEventsManager.GetPlayerBonusEventsProfile(player);
            if (profile.RndSpins > 0 && profile.RndBonuse.BonusIndex < 0)
            {
                var fRndBonus = profile.RndBonuse;
                profile.RndSpins--;
                RandomBonusPatternDescription rndPattern = _bonusEventsManager
                    .GetRandomBonusPatternDescription(fRndBonus.BonusPatternId);
                
                RandomBonus rndBonus = _bonusEventsManager.GenerateRandomBonus(rndPattern);
                
                // Only the index is copied from the generated bonus; the pattern id stored in the
                // profile stays as it was.
                profile.RndBonuse.BonusIndex = rndBonus.BonusIndex;

                _bonusEventsManager.SendProfileToClient(player, profile);
            }
            else
            {
                Debug.Log("Random bonus failed, no tries");
            }
        }
    }
}
