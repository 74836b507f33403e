/*
 * Challenge data listing the smile ids involved and a resource reward effector type; the
 * constructor fixes the type to RewardActivity.
 */
using System.Collections.Generic;

namespace Game
{
    public class RewardActivityChallengeData: ChallengeData
    {
        public List<int> SmileIds;
        public ResourceRewardEffectorTypes EffectorType;

        public RewardActivityChallengeData(int id, float duration, int playersCount, Reward challengeReward) : 
            base(id, ChallengeTypes.RewardActivity, duration, playersCount, challengeReward)
        {
        }
    }
}
