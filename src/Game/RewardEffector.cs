/*
 * Base reward effect that holds its reward type and end time, both fixed at construction.
 */
namespace Game
{
    public abstract class RewardEffector
    {
        public readonly RewardTypes RewardType;
        public readonly float EndTime;

        protected RewardEffector(RewardTypes rewardType, float endTime)
        {
            RewardType = rewardType;
            EndTime = endTime;
        }
    }
}
