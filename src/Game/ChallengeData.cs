/*
 * Immutable base for the per-challenge settings that ChallengeDescription.GetData builds.
 * Subclasses add the id lists for each challenge type, and analyzers read PlayersCount and
 * ChallengeReward to cap completions and pay them out.
 */
namespace Game
{
    public abstract class ChallengeData
    {
        public readonly int Id;
        public readonly ChallengeTypes ChallengeType;
        public readonly float Duration;
        public readonly int PlayersCount;
        
        public readonly Reward ChallengeReward;
        
        public ChallengeData(int id, ChallengeTypes challengeType, float duration, int playersCount, Reward challengeReward)
        {
            Id = id;
            ChallengeType = challengeType;
            Duration = duration;
            PlayersCount = playersCount;
            ChallengeReward = challengeReward;
        }
    }
}
