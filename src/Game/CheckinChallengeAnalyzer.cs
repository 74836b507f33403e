/*
 * Completes a checkin-series challenge for players who have checked in at every required checkin
 * type since the challenge started. Each Analyze call reads each player's actions from Init time
 * to now and merges their checkin types into a per-player list that persists between calls. A
 * player is complete once the required ids form a subset of that list. Completed players move to
 * CompletePlayers until PlayersCount is reached; if a reward is set, each one is paid, given a
 * challenge-win action and reported to the challenge manager.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class CheckinChallengeAnalyzer : ChallengeAnalyzer
    {
        private CheckinSeriesChallengeData _challengeData;
        
        private Dictionary<IPlayer, List<int>> _playersCheckins;
        private HashSet<int> _challengeCheckins;

        public override void Init(IChallengeManager challengeManager, IPlayerActionsManager playerActionsManager, ChallengeTypes challengeType, ChallengeData data)
        {
            base.Init(challengeManager, playerActionsManager, challengeType, data);
            _challengeData = data as CheckinSeriesChallengeData;
            _playersCheckins = new Dictionary<IPlayer, List<int>>();
            _challengeCheckins = new HashSet<int>(_challengeData.CheckinIds);
        }

        public override void Analyze()
        {
            List<IPlayer> completeList = new List<IPlayer>();
            
            foreach (IPlayer player in GetChallengePlayers)
            {
                // The whole window is re-read on every call, so the Contains check below is what
                // stops repeated checkins from being stored twice.
                foreach (var playerAction in GetPlayerActionsManager.GetPlayerActions(player, GetTime, Time.time))
                {
                    if (playerAction.Key.PlayerActionType == PlayerActionTypes.Checkin)
                    {
                        var checkin = playerAction.Key as PlayerActionCheckin;
                        if (_playersCheckins.ContainsKey(player))
                        {
                            List<int> playerCheckins = _playersCheckins[player];
                            if (!playerCheckins.Contains(checkin.CheckinType))
                            {
                                playerCheckins.Add(checkin.CheckinType);
                            }
                        }
                        else
                        {
                            _playersCheckins.Add(player, new List<int>(){checkin.CheckinType});
                        }
                    }
                }

                // Required ids {1,2} against recorded ids {2,1,5} pass the subset test, because
                // extra checkins do not matter.
                if (_playersCheckins.ContainsKey(player) && _challengeCheckins.IsSubsetOf(_playersCheckins[player]))
                {
                    Debug.Log("Player::" + player.Name + "  complete the challenge");
                    completeList.Add(player);
                }
            }

            for (int i = 0; i < completeList.Count; i++)
            {
                // Players are removed only after the foreach over this same list has finished, so
                // the list is never changed while it is being enumerated.
                GetChallengePlayers.Remove(completeList[i]);
                CompletePlayers.Add(completeList[i]);
                if (_challengeData.PlayersCount > 0 && CompletePlayers.Count >= _challengeData.PlayersCount)
                {
                    // Once the cap is reached, the remaining players are dropped from
                    // completeList, so they stay in the challenge unpaid. For example, with
                    // PlayersCount 2, one earlier completion and three new ones, only the first
                    // new player is kept.
                    completeList.RemoveRange(i + 1, completeList.Count - i - 1);
                    break;
                }
            }
            
            if (_challengeData.ChallengeReward != null)
            {
                for (int i = 0; i < completeList.Count; i++)
                {
                    GetPlayerActionsManager.EnrolReward(completeList[i], _challengeData.ChallengeReward, null);
                    PlayerActionChallengeWin action = new PlayerActionChallengeWin{ChallengeId = _challengeData.Id};
                    GetPlayerActionsManager.AddPlayerAction(action, completeList[i]);
                    GetChallengeManager.OnPlayerCompleted(completeList[i], _challengeData.Id);
                }
            }
        }
    }
}
