/*
 * Editor asset that describes one challenge and converts itself into runtime ChallengeData.
 * GetData first converts the reward. It then builds the data subclass that matches the challenge
 * type, filling in only the lists that type uses: checkin ids for a checkin series, parallel smile
 * and target id lists for giving smiles, and smile ids plus an effector type for reward activity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using UnityEngine;

namespace Game
{
    [CreateAssetMenu(menuName = "Assets/Create/Custom/Challenge", fileName = "ChallengeDescription_")]
    public class ChallengeDescription : ScriptableObject
    {
        [UniqueIdentifier]
        public int UniqueId;
        public LocalizedString ChallengeInfo;
        public ChallengeTypes ChallengeType;
        public float Duration;
        public int PlayersCount;
        public ResourceRewardEffectorTypes EffectorType;
        public List<EmojiItem> SmileIds;
        public List<CheckinDescription> CheckinDescriptions;
        public List<UniqueObjectContainer> TargetObjectsIds;
        [Header("Rewards")]
        public RewardData ChallengeReward;
        
        public int Id => UniqueId;
        
        public ChallengeData GetData()
        {
            Reward challengeReward = ChallengeReward.GetReward();
            switch (ChallengeType)
            {
                case ChallengeTypes.CheckinSeries:
                    return new CheckinSeriesChallengeData(Id, Duration, PlayersCount, challengeReward)
                        {CheckinIds = CheckinDescriptions.Select(x => x.Id).ToList()};
                case ChallengeTypes.GiveSmile:
                    return new GiveSmileChallengeData(Id, Duration, PlayersCount, challengeReward)
                        {SmileIds = GetSmileIds(), TargetIds = GetTargetsIds()};
                case ChallengeTypes.RewardActivity:
                    return new RewardActivityChallengeData(Id, Duration, PlayersCount, challengeReward)
                        {SmileIds = GetSmileIds(), EffectorType = EffectorType};
            }
            // Any other ChallengeTypes value has no data class here, so GetData throws instead of
            // returning null.
            throw new ArgumentOutOfRangeException();
        }

        private List<int> GetSmileIds()
        {
            return SmileIds.Select(x => x.Id).ToList();
        }
        
        private List<int> GetTargetsIds()
        {
            // Target ids keep the order of TargetObjectsIds. The give-smile analyzer pairs them
            // with SmileIds by index, so both lists must match in length and order.
            return TargetObjectsIds.Select(x => x.Result.GetUniqueId).ToList();
        }
    }
}
