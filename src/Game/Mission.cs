/*
 * Tracks one mission's progress separately for each player who joins it, and reports when a player
 * finishes. Mission builds a filter of the action hashes its description asks for, so
 * TryAddPlayerAction drops unrelated actions before it looks up the player's PlayerMission. Each
 * PlayerMission counts matching actions against saved MissionProgress entries and watches the
 * player's inventory for target resources. When both parts are met, it sets the state to
 * WaitReward and raises OnCompleted, which Mission forwards once through OnComplete. A player must
 * be added with AddPlayer before actions, state queries or RemovePlayer do anything for them.
 */
using System;
using System.Collections.Generic;
using MessagePack.Resolvers;
using UnityEngine;

namespace Game {
    public class Mission : IMission {
        /// <summary>
        /// Hashes of every action listed in the description, used as a quick reject before any
        /// per-player lookup.
        /// </summary>
        private readonly HashSet<long> _filter;
        private readonly Dictionary<IPlayer, PlayerMission> _players;
        private readonly MissionDescription _missionDescription;
        private readonly int _id;
        private readonly Reward _missionReward;
        private readonly float _startTime;
        private readonly bool _isUnlimited;
        private readonly MissionTypes _missionType;

        /// <summary>
        /// Counts successful AddPlayer calls.
        /// </summary>
        private int _playersCount;

        public Mission(MissionDescription missionDescription, float startTime, MissionTypes missionType) {
            _filter = new HashSet<long>();
            _players = new Dictionary<IPlayer, PlayerMission>();
            _missionDescription = missionDescription;
            for (var i = 0; i < _missionDescription.MissionPlayerActions.Count; i++) {
                var playerAction = _missionDescription.MissionPlayerActions[i];
                _filter.Add(playerAction.PlayerActionHash);
            }

            _id = missionDescription.uniqueId;
            _missionReward = _missionDescription.CompleteReward.GetReward();
            _startTime = startTime;
            // A zero or negative duration marks the mission as having no time limit.
            _isUnlimited = _missionDescription.Duration <= 0;
            _missionType = missionType;
        }

        int IMission.Id => _id;

        MissionTypes IMission.MissionType => _missionType;

        int IMission.PlayersCount => _playersCount;

        Reward IMission.MissionReward => _missionReward;

        bool IMission.IsExpired(float time) {
            // Does not consult IsUnlimited. Example: start 10, Duration 30, time 41 gives 31 > 30,
            // so expired; at time 40 the difference of 30 is not greater, so it is still running.
            return (time - _startTime) > _missionDescription.Duration;
        }

        bool IMission.IsUnlimited => _isUnlimited;

        bool IMission.HasPlayer(IPlayer player) {
            return _players.ContainsKey(player);
        }

        bool IMission.TryAddPlayerAction(PlayerAction playerAction, IPlayer player) {
            var actionHash = playerAction.GetHash();
            if (!_filter.Contains(actionHash))
                return false;
            // An action count of zero or less still counts as one; a count of 5 adds 5.
            var count = Mathf.Max(1, playerAction.Count);
            // A player who was never added gets false, and so does a matching hash that credits no
            // progress entry.
            return _players.TryGetValue(player, out var playerMission) &&
                   playerMission.AddAction(playerAction, actionHash, count);
        }

        void IMission.AddPlayer(IPlayer player, IPlayerProfile playerProfile, List<MissionProgress> progress) {
            if (_players.ContainsKey(player)) {
                Debug.Log("ERROR:: player mission already exist::" + player);
                return;
            }

            var playerMission = new PlayerMission(_missionDescription, playerProfile, player, progress, _missionType);
            // Subscribed before the initial check below, so a player who already qualifies is
            // reported right away.
            playerMission.OnCompleted += PlayerMissionOnCompleted;
            
            _players.Add(player, playerMission);
            _playersCount++;
            // When the saved progress is null or empty, the events part counts as done, so a
            // player who already holds the target resources (or needs none) completes inside this
            // call.
            playerMission.OnInventoryChange();
        }

        private void PlayerMissionOnCompleted(PlayerMission playerMission, IPlayer player) {
            // Unsubscribing makes each player's completion reach OnComplete only once, even if the
            // inventory changes again later.
            playerMission.OnCompleted -= PlayerMissionOnCompleted;
            OnComplete?.Invoke(this, player);
        }

        void IMission.RemovePlayer(IPlayer player) {
            if (!_players.TryGetValue(player, out var playerMission)) {
                Debug.Log("ERROR:: player mission not exist::" + player);
                return;
            }
            // Release drops the inventory subscription, so the removed player's inventory no
            // longer drives this mission.
            _players[player].Release();
            _players.Remove(player);
        }

        MissionState IMission.MissionState(IPlayer player) {
            if (!_players.TryGetValue(player, out var playerMission)) {
                Debug.Log("ERROR:: player mission not exist::" + player);
                // Returns null for a player who was never added or who has been removed.
                return null;
            }
            return playerMission.MissionState;
        }

        public event Action<IMission, IPlayer> OnComplete;

        /// <summary>
        /// Per-player tracker in which events are the counted actions and resources are the
        /// inventory targets; both flags must be true to complete.
        /// </summary>
        private class PlayerMission {
            private readonly MissionState _missionState;
            private int _id;
            private int _totalCount;
            private bool _resourcesCompleted;
            private bool _eventsCompleted;
            private readonly int _totalDesiredCount;
            private readonly IPlayerProfile _playerProfile;
            private readonly IPlayer _player;
            private readonly MissionDescription _missionDescription;
            /// <summary>
            /// One entry per description action, in the same order, with null where an action has
            /// no imprint parameters; the list itself stays null when no saved progress was given.
            /// </summary>
            private readonly List<Vector2Int[]> _imprint;

            public event Action<PlayerMission, IPlayer> OnCompleted;

            public MissionState MissionState => _missionState;

            public PlayerMission(MissionDescription missionDescription, IPlayerProfile playerProfile, IPlayer player,
                List<MissionProgress> progress, MissionTypes missionType) {
                _id = missionDescription.uniqueId;
                _missionState = new MissionState {
                    State = MissionStates.InProgress,
                    Id = _id,
                    MissionType = missionType
                };
                _missionDescription = missionDescription;
                _playerProfile = playerProfile;
                _player = player;
                // Totals are summed from the saved progress: entries (current 1, desired 3) and
                // (current 2, desired 2) give _totalCount 3 and _totalDesiredCount 5.
                if (progress != null && progress.Count > 0) {
                    _missionState.Progress = progress;
                    for (var i = 0; i < progress.Count; i++) {
                        _totalDesiredCount += progress[i].DesiredCount;
                        _totalCount += progress[i].CurrentCount;
                    }

                    _imprint = missionDescription.GetImprint();
                }
                else {
                    // Without saved progress there are no actions to count, so the events part is
                    // treated as already met.
                    _eventsCompleted = true;
                }

                // Only missions with target resources listen to inventory changes; Release checks
                // the same condition before unsubscribing.
                if (missionDescription.MissionTargetResources.Count > 0) {
                    playerProfile.Inventory.OnChange += OnInventoryChange;
                    _resourcesCompleted = false;
                }
                else {
                    _resourcesCompleted = true;
                }
            }

            /// <summary>
            /// Recomputes the resource flag on every inventory change, so it can turn false again
            /// if resources drop before the events finish.
            /// </summary>
            public void OnInventoryChange() {
                _resourcesCompleted = HasResources();
                if (_resourcesCompleted && _eventsCompleted) {
                    _missionState.State = MissionStates.WaitReward;
                    OnCompleted?.Invoke(this, _player);
                }
            }

            private bool HasResources() {
                for (int i = 0; i < _missionDescription.MissionTargetResources.Count; i++) {
                    Vector2Int resource = _missionDescription.MissionTargetResources[i];
                    // Each target is x, the resource id passed to GetResourceCount, and y, the
                    // minimum amount; (7, 20) fails while the count is 19. An empty target list
                    // returns true.
                    if (_playerProfile.Inventory.GetResourceCount(resource.x) < resource.y) {
                        return false;
                    }
                }

                return true;
            }

            public void Release() {
                if (_missionDescription.MissionTargetResources.Count > 0) _playerProfile.Inventory.OnChange -= OnInventoryChange;
            }

            public bool AddAction(PlayerAction playerAction, long hash, int count) {
                var completed = false;
                // Every progress entry with this hash is checked, so two entries for the same
                // action can both be credited by one call.
                for (int i = 0; i < _missionState.Progress.Count; i++) {
                    MissionProgress missionProgress = _missionState.Progress[i];
                    if (missionProgress.PlayerActionId == hash) {
                        // Entries already at their desired count are skipped, but the added count
                        // is not capped: current 2, desired 3 and count 5 end at 7.
                        if (missionProgress.DesiredCount > missionProgress.CurrentCount) {
                            bool imprintComply = false;
                            // The imprint list is indexed by the progress position, so saved
                            // progress must follow the description's action order.
                            if (_imprint[i] != null) {
                                var playerActionImprint = playerAction.GetImprint();
                                for (int x = 0; x < _imprint[i].Length; x++) {
                                    var imprint = _imprint[i][x];
                                    // Compares only the x of each imprint parameter with the
                                    // action's value at the same index; any difference keeps this
                                    // entry from being credited.
                                    if (imprint.x != playerActionImprint[x]) {
                                        imprintComply = true;
                                        break;
                                    }
                                }
                            }

                            if (!imprintComply) {
                                missionProgress.CurrentCount += count;
                                _totalCount += count;
                                completed = true;
                            }
                        }
                    }
                }

                if (!completed)
                    return false;
                // Completion compares only the summed totals, so a surplus on one entry counts
                // toward the others.
                if (_totalCount >= _totalDesiredCount) {
                    _eventsCompleted = true;
                    if (_resourcesCompleted) {
                        _missionState.State = MissionStates.WaitReward;
                        OnCompleted.Invoke(this, _player);
                    }
                }

                // True means at least one entry was credited, even if the mission is not yet
                // complete.
                return true;
            }
        }
    }
}
