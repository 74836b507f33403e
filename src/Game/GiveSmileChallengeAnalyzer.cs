/*
 * Completes a give-smile challenge for players who, since the challenge started, have sent every
 * required smile to its paired target. Init builds the required set of (smile id, target id)
 * pairs. Each Analyze call rebuilds each player's sent pairs from their actions and marks the
 * player complete once the required set is a subset of them. Completed players leave the challenge
 * list and join CompletePlayers; if a reward is set, they are paid, given a challenge-win action
 * and reported.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class GiveSmileChallengeAnalyzer : ChallengeAnalyzer
    {
        private GiveSmileChallengeData _challengeData;
        
        private HashSet<Vector2Int> _completeParts;

        public override void Init(IChallengeManager challengeManager, IPlayerActionsManager playerActionsManager, ChallengeTypes challengeType, ChallengeData data)
        {
            base.Init(challengeManager, playerActionsManager, challengeType, data);
            _challengeData = data as GiveSmileChallengeData;
            
            // The two lists are paired by index, so SmileIds [5,7] with TargetIds [10,11] require
            // the pairs (5,10) and (7,11).
            Debug.Assert(_challengeData.SmileIds.Count == _challengeData.TargetIds.Count);
            
            _completeParts = new HashSet<Vector2Int>();
            
            for (int i = 0; i < _challengeData.SmileIds.Count; i++)
            {
                _completeParts.Add(new Vector2Int(_challengeData.SmileIds[i], _challengeData.TargetIds[i]));
            }
        }

        public override void Analyze()
        {
            List<IPlayer> completeList = new List<IPlayer>();
            
            foreach (IPlayer player in GetChallengePlayers)
            {
                var actions = GetPlayerActionsManager.GetPlayerActions(player, GetTime, Time.time);

                HashSet<Vector2Int> playerParts = new HashSet<Vector2Int>();
                
                foreach (var playerAction in actions)
                {
                    if (playerAction.Key.PlayerActionType == PlayerActionTypes.SendSmile)
                    {
                        var sendSmile = playerAction.Key as PlayerActionSendSmile;
                        
                        // Only the exact smile-and-target combination counts; in that example,
                        // smile 5 sent to target 11 matches no required pair.
                        playerParts.Add(new Vector2Int(sendSmile.SmileId, sendSmile.ObjectId));
                    }
                }

                if (_completeParts.IsSubsetOf(playerParts))
                {
                    completeList.Add(player);
                }
            }
            
            // Every player found in this call is completed, working from the last one found back
            // to the first; removals wait until the foreach above has finished.
            for (int i = completeList.Count - 1; i > -1; i--)
            {
                GetChallengePlayers.Remove(completeList[i]);
                CompletePlayers.Add(completeList[i]);
                
                if (_challengeData.ChallengeReward != null)
                {
                    GetPlayerActionsManager.EnrolReward(completeList[i], _challengeData.ChallengeReward, null);
                    var action = new PlayerActionChallengeWin{ChallengeId = _challengeData.Id};
                    GetPlayerActionsManager.AddPlayerAction(action, completeList[i]);
                    GetChallengeManager.OnPlayerCompleted(completeList[i], _challengeData.Id);
                }
            }
        }
    }
}
