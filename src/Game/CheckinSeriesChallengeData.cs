/*
 * Challenge data listing checkin ids to visit and whether their order counts; the constructor
 * fixes the type to CheckinSeries.
 */
using System.Collections.Generic;

namespace Game
{
    public class CheckinSeriesChallengeData: ChallengeData
    {
        public List<int> CheckinIds;
        public bool OrderImportant;

        public CheckinSeriesChallengeData(int id, float duration, int playersCount, Reward challengeReward) : 
            base(id, ChallengeTypes.CheckinSeries, duration, playersCount, challengeReward)
        {
        }
    }
}
