/*
 * A timed reward effect that takes its resource-changing delegate from
 * ResourceRewardEffectorActions when constructed, so an unsupported effector type throws there.
 * Effect applies that delegate to a given resource.
 */
using System;

namespace Game
{
    public class ResourceRewardEffector: RewardEffector
    {
        public readonly ResourceRewardEffectorTypes EffectorType;

        public readonly GameResource AffectedResourceType;
        
        private Action<GameResource> _rewardEffect;
        
        public ResourceRewardEffector(ResourceRewardEffectorTypes effectorType, float endTime): base(RewardTypes.ResourceReward, endTime)
        {
            EffectorType = effectorType;
            _rewardEffect = ResourceRewardEffectorActions.GetAction(effectorType);
        }

        public void Effect(GameResource gameResource)
        {
            _rewardEffect.Invoke(gameResource);
        }
    }
}
