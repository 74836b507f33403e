/*
 * Challenge data listing smile ids and target ids, a NonSpecific flag and extra rewards; the
 * constructor fixes the type to GiveSmile.
 */
using System.Collections.Generic;

namespace Game
{
    public class GiveSmileChallengeData : ChallengeData
    {
        public List<int> SmileIds;
        public List<int> TargetIds;
        public bool NonSpecific;
        public Reward[] ChallengeRewards;
        public GiveSmileChallengeData(int id, float duration, int playersCount, Reward challengeReward) 
            : base(id, ChallengeTypes.GiveSmile, duration, playersCount, challengeReward)
        {
        }
    }
}
