/*
 * Tracks players in a check-in series challenge. Init records the required check-in ids and the
 * start time. Each Analyze call moves every enrolled player whose check-ins since that start cover
 * all required ids into the completed list, granting the reward if one is set. Players join
 * through AddPlayer or AddPlayers and leave through RemovePlayer.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Testing
{
    public class TestChallengeAnalyzer : IChallengeAnalyzer
    {
        private List<IPlayer> _challengePlayers = new List<IPlayer>();
        private List<IPlayer> _completePlayers = new List<IPlayer>();

        private CheckinSeriesChallengeData _challengeData;

        private IChallengeManager _challengeManager;
        private IPlayerActionsManager _playerActionsManager;

        private float _time;

        private bool _isFull;

        private HashSet<int> _challengeCheckins;

        void IChallengeAnalyzer.Init(IChallengeManager challengeManager, IPlayerActionsManager playerActionsManager,
            ChallengeTypes challengeType, ChallengeData data)
        {
            Debug.Log("Init analyzer::" + data.ChallengeType);
            _challengeManager = challengeManager;
            _playerActionsManager = playerActionsManager;
            _challengeData = data as CheckinSeriesChallengeData;
            // The required set is copied before CheckinIds is replaced, so the data object ends up
            // holding 0, 1 and 2 while completion is still judged against the original ids.
            _challengeCheckins = new HashSet<int>(_challengeData.CheckinIds);
            _challengeData.CheckinIds =
                new List<int>();
            _challengeData.CheckinIds.Add(0);
            _challengeData.CheckinIds.Add(1);
            _challengeData.CheckinIds.Add(2);

            // The start time never moves, so every Analyze scans all actions since Init, including
            // ones made before a player was added.
            _time = Time.time;
        }

        void IChallengeAnalyzer.Analyze()
        {
            Debug.Log("Update analyzer::" + _challengeData.ChallengeType);
            List<IPlayer> removePlayers = new List<IPlayer>();
            foreach (IPlayer player in _challengePlayers)
            {
                var actions = _playerActionsManager.GetPlayerActions(player, _time, Time.time);
                List<int> checkin = new List<int>();
                foreach (KeyValuePair<PlayerAction, float> pair in actions)
                {
                    if (pair.Key.PlayerActionType == PlayerActionTypes.Checkin)
                    {
                        PlayerActionCheckin checkinPlayer = pair.Key as PlayerActionCheckin;
                        if (!checkin.Contains(checkinPlayer.CheckinType))
                        {
                            checkin.Add(checkinPlayer.CheckinType);
                        }
                    }
                }

                // Duplicates are dropped above, and the test passes when every required id
                // appears. Example: required {1,3} and check-ins 3,1,1 give [3,1], which passes;
                // an empty required set passes for every player.
                if (_challengeCheckins.IsSubsetOf(checkin))
                {
                    Debug.Log("Player::" + player.Name + "  complete the challenge");
                    removePlayers.Add(player);
                }
            }

            // Players are moved here instead of inside the foreach, because changing
            // _challengePlayers while enumerating it throws InvalidOperationException.
            for (int i = 0; i < removePlayers.Count; i++)
            {
                _challengePlayers.Remove(removePlayers[i]);
                _completePlayers.Add(removePlayers[i]);
            }

            if (_challengeData.ChallengeReward != null)
            {
                for (int i = 0; i < removePlayers.Count; i++)
                {
                    // Completed players are no longer enrolled, so later Analyze calls do not
                    // reward them again.
                    _playerActionsManager.EnrolReward(removePlayers[i], _challengeData.ChallengeReward, null);
                }
            }
        }

        void IChallengeAnalyzer.AddPlayer(IPlayer player)
        {
            _challengePlayers.Add(player);
        }

        void IChallengeAnalyzer.AddPlayers(IPlayer[] players)
        {
            _challengePlayers.AddRange(players);
        }

        void IChallengeAnalyzer.RemovePlayer(IPlayer player)
        {
            _challengePlayers.Remove(player);
        }

        List<IPlayer> IChallengeAnalyzer.CompletePlayers => _completePlayers;

        /// <summary>
        /// _isFull is never assigned, so this is always false.
        /// </summary>
        bool IChallengeAnalyzer.IsFull => _isFull;
    }
}
