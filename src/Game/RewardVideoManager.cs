/*
 * Looks up configured rewards for reward-video entries by their video id and asks the UI
 * controller to show the matching reward box. Init must run first, because it caches the
 * action-to-reward table and the services that ShowVideo uses.
 */
using UnityEngine;
using System.Collections.Generic;
using Mirror;

namespace Game
{
    public class RewardVideoManager : MonoBehaviour, IRewardVideoManager
    {
        [SerializeField]
        private RewardActionSettings _rewardActionSettings;

        private Dictionary<long, Reward> _actionsRewards;
        private IServices _services;

        void IRewardVideoManager.Init(IServices services)
        {
            _services = services;
            _actionsRewards = _rewardActionSettings.GetActionsRewards();
        }

        private Reward GetActionReward(PlayerAction action)
        {
            Reward reward = null;
            // Rewards are keyed by the action's long hash; an action with no entry gives null.
            _actionsRewards.TryGetValue(action.GetHash(), out reward);
            return reward;
        }

        RewardData IRewardVideoManager.GetRewadVideo(int id)
        {
            // Linear scan in which the first RewardVideo entry with this id wins; null means no
            // entry matched.
            foreach (var rewardSettings in _rewardActionSettings.ActionRewardDatas)
            {
                if (rewardSettings.PlayerActionType == PlayerActionTypes.RewardVideo && rewardSettings.RewardVideoDescription.Id == id)
                {
                    return rewardSettings.Reward;
                }
            }

            return null;
        }

        public void ShowVideo(RewardVideoDescription data)
        {
            foreach (var rewardSettings in _rewardActionSettings.ActionRewardDatas)
            {
                if (rewardSettings.PlayerActionType == PlayerActionTypes.RewardVideo
                    && rewardSettings.RewardVideoDescription.Id == data.Id)
                {
                    // The UI gets the configured reward together with the caller's description;
                    // when no entry matches, nothing is shown.
                    _services.GetService<IUIGameplayController>().ShowRewardVideoBox(rewardSettings.Reward, data);
                    return;
                }
            }
        }
    }
}
