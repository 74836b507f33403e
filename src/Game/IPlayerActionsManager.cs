/*
 * Tracks actions per player: players are added and removed, actions are recorded and announced
 * through OnAddPlayerAction, and actions are read between a start and end time as pairs of action
 * and float. Rewards are given through EnrolReward, and reward effectors are added or removed by a
 * long action hash.
 */
using System;
using System.Collections.Generic;

namespace Game
{
    public interface IPlayerActionsManager
    {
        void Init(IServices services);
        bool IsInitialized { get; }
        void AddPlayerAction(PlayerAction playerAction, IPlayer player);
        void AddPlayer(IPlayer player);
        void RemovePlayer(IPlayer player);
        List<KeyValuePair<PlayerAction, float>> GetPlayerActions(IPlayer player, float startTime, float endTime);
        /// <summary>
        /// playerAction defaults to null, so a reward can be given with no action attached.
        /// </summary>
        void EnrolReward(IPlayer player, Reward reward, PlayerAction playerAction = null);
        void AddRewardEffector(IPlayer player, long playerActionHash, ResourceRewardEffectorTypes effectorType, float endTime);
        void RemoveRewardEffector(IPlayer player, long playerActionHash);
        event Action<PlayerAction, IPlayer> OnAddPlayerAction;

    }
}
