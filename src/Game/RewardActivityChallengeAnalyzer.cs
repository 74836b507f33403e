/*
 * Runs a reward-activity challenge by registering reward effectors instead of tracking
 * completions. Init hashes a send-smile action for each configured smile id and adds an effector
 * of the configured type for each of the challenge manager's current players. Each effector
 * expires Duration seconds after Init. Analyze only records the time of its latest call.
 */
using UnityEngine;

namespace Game
{
    public class RewardActivityChallengeAnalyzer : ChallengeAnalyzer
    {
        private RewardActivityChallengeData _challengeData;

        
        private float _lastAnalyzeTime;
        
        public override void Init(IChallengeManager challengeManager, IPlayerActionsManager playerActionsManager, ChallengeTypes challengeType, ChallengeData data)
        {
            base.Init(challengeManager, playerActionsManager, challengeType, data);
            _challengeData = data as RewardActivityChallengeData;
            
            _lastAnalyzeTime = GetTime;
            
            for (int i = 0; i < _challengeData.SmileIds.Count; i++)
            {
                long hash = new PlayerActionSendSmile{SmileId = _challengeData.SmileIds[i]}.GetHash();

                foreach (IPlayer player in challengeManager.GetPlayers)
                {
                    playerActionsManager.AddRewardEffector(player, hash, _challengeData.EffectorType,
                        Time.time + _challengeData.Duration);
                }
            }
        }

        public override void Analyze()
        {
            _lastAnalyzeTime = Time.time;
        }
    }
}
