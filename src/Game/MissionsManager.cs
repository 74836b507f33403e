/*
 * Tracks mission progress on the server for each connected player. Init resolves services,
 * subscribes to player actions, builds the campaign and starts a periodic save loop. On join, the
 * stored profile is decoded from Base64 MessagePack, reconciled with the current descriptions and
 * registered. The player is then attached to each active, campaign and main mission; missions are
 * created on first use and kept in both a list and an id dictionary. Every player action is
 * offered to each running mission, and accepted progress is copied into the profile and sent to
 * the client. Completion queues missions for reward and advances the campaign, TryGetReward pays
 * out, and leaving saves and drops the profile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Barebones.MasterServer;
using DG.Tweening;
using MessagePack;
using Mirror;
using UnityEngine;
using Game;

namespace Game
{
    public class MissionsManager : MonoBehaviour, IMissionsManager, IInitalizable, IPlayersHandler
    {
        /// <summary>
        /// Exposes the serialized collection. Its Descriptions dictionary is the lookup used
        /// throughout to turn mission ids into descriptions.
        /// </summary>
        MissionsCollection IMissionsManager.MissionsCollection => _missionsCollection;
        [SerializeField] private MissionsCollection _missionsCollection;
        [SerializeField] private CampaignDescription _campaignDescription;

        private IPlayerActionsManager _playerActionsManager;
        private IServerManager _serverManager;
        private IServerTransmitter _serverTransmitter;

        /// <summary>
        /// _missions and _missionsDict change together, only through AddMissionToProcessing and
        /// RemoveMissionFromProcessing. The list gives indexed iteration and the dictionary gives
        /// lookup by id.
        /// </summary>
        private readonly List<IMission> _missions = new List<IMission>();
        private readonly Dictionary<int, IMission> _missionsDict = new Dictionary<int, IMission>();
        private readonly Dictionary<int, IMission> _campaignMissionsDict = new Dictionary<int, IMission>();
        /// <summary>
        /// Holds one entry per player whose profile has finished loading. Most handlers return
        /// early for a player missing here, so actions reported before loading completes are
        /// ignored.
        /// </summary>
        private readonly Dictionary<IPlayer, PlayerMissionsProfile> _playerMissionsProfiles = new Dictionary<IPlayer, PlayerMissionsProfile>();

        private ICampaign _campaign;

        /// <summary>
        /// Services are resolved first because SetupCampaign reads _serverManager.CurrentTime and
        /// the save loop reads the server settings.
        /// </summary>
        void IInitalizable.Init(IServices services)
        {
            _playerActionsManager = services.GetService<IPlayerActionsManager>();
            _serverManager = services.GetService<IServerManager>();
            _serverTransmitter = services.GetService<IServerTransmitter>();

            _playerActionsManager.OnAddPlayerAction += OnAddPlayerAction;

            SetupCampaign();
            
            // Each pass of this loop saves every loaded profile; see SendProfilesToDb.
            StartCoroutine(SendProfilesToDb());
        }

        private void SetupCampaign()
        {
            _campaign = new Campaign(_campaignDescription, _serverManager.CurrentTime);
        }

        /// <summary>
        /// A new mission is registered and subscribed to completion before it is returned, so it
        /// receives actions from the next OnAddPlayerAction onward. Only AddPlayerToMission calls
        /// this, and only after finding no running mission with the id.
        /// </summary>
        private IMission CreateMission(MissionDescription missionDescription, MissionTypes missionType)
        {
            IMission mission = new Mission(missionDescription, _serverManager.CurrentTime, missionType);
            AddMissionToProcessing(mission);
            mission.OnComplete += MissionOnComplete;
            return mission;
        }

        /// <summary>
        /// Completion handler. The player leaves the mission first. Campaign missions advance the
        /// campaign unless it is already finished for this player, and every other type goes to
        /// CompleteMission to wait for a reward.
        /// </summary>
        private void MissionOnComplete(IMission mission, IPlayer player)
        {
            mission.RemovePlayer(player);
            if (_playerMissionsProfiles.TryGetValue(player, out PlayerMissionsProfile missionsProfile) == false)
                return;

            if (mission.MissionType == MissionTypes.Campaign)
            {
                if (_campaign.isCampaignFinished(player) == false)
                {
                    CompleteCurrentAndGoNextCampaignMission(player, mission, missionsProfile);
                }
            }
            else
            {
                CompleteMission(player, mission, missionsProfile);
            }
        }

        /// <summary>
        /// Unsubscribes and unregisters the mission so it gets no further actions. Its attached
        /// players and their profiles are left as they are, and an unknown id is ignored.
        /// </summary>
        void IMissionsManager.StopMission(int missionId)
        {
            if (_missionsDict.TryGetValue(missionId, out IMission mission) == false)
                return;
            mission.OnComplete -= MissionOnComplete;
            RemoveMissionFromProcessing(mission);
        }

        /// <summary>
        /// Takes the same path as completion, but campaign missions skip the isCampaignFinished
        /// check. The Complete helpers detach the player themselves.
        /// </summary>
        void IMissionsManager.SkipMission(IPlayer player, int missionId)
        {
            if (_missionsDict.TryGetValue(missionId, out IMission mission) == false)
                return;

            if (_playerMissionsProfiles.TryGetValue(player, out PlayerMissionsProfile missionsProfile) == false)
                return;

            if (mission.MissionType == MissionTypes.Campaign)
            {
                CompleteCurrentAndGoNextCampaignMission(player, mission, missionsProfile);
            }
            else
            {
                CompleteMission(player, mission, missionsProfile);
            }
        }

        /// <summary>
        /// The mission id is read from the first four bytes of data with BitConverter in host byte
        /// order; fewer than four bytes throw. Returns false only for an id without a description,
        /// and true otherwise, even when nothing was paid.
        /// </summary>
        bool IMissionsManager.TryGetReward(byte[] data, IPlayer player)
        {
            int missionId = BitConverter.ToInt32(data, 0);
            MissionDescription description;
            if (_missionsCollection.Descriptions.TryGetValue(missionId, out description) == false)
                return false;

            PlayerMissionsProfile playerMissionsProfile;
            if (_playerMissionsProfiles.TryGetValue(player, out playerMissionsProfile) == true)
            {
                // Paying only while the id is in WaitRewardMissions, then moving it to
                // CompletedMissions, means a repeated request for the same mission pays once.
                if (playerMissionsProfile.WaitRewardMissions.Contains(missionId))
                {
                    playerMissionsProfile.MoveRewardMissionToCompleted(missionId);
                    _playerActionsManager.EnrolReward(player, description.CompleteReward.GetReward(), null);
                }
            }
            // Sent for every known id, whether or not a reward was paid.
            SendProfileToClient(player, playerMissionsProfile);

            return true;
        }

        /// <summary>
        /// Progress starts from the description's defaults, with all counts at zero. A missing
        /// profile or description is logged and nothing else happens.
        /// </summary>
        void IMissionsManager.AddPlayerToMission(int missionId, MissionTypes missionType, IPlayer player)
        {
            if (_playerMissionsProfiles.TryGetValue(player, out PlayerMissionsProfile missionsProfile) == false)
            {
                Debug.LogError($"ERROR:: Can`t find player missions profile, for Player::{player.Id}");
                return;
            }

            if (_missionsCollection.Descriptions.TryGetValue(missionId, out MissionDescription description))
            {
                AddPlayerToMission(missionsProfile, missionId, player, missionType, GetDefaultMissionProgress(description));
            }
            else
            {
                Debug.LogError($"ERROR:: Can`t find mission description::{missionId}");
            }
        }

        /// <summary>
        /// Builds one MissionProgress per required action, in description order. Each holds a
        /// current count of 0, the action hash and the description's Count. UpdateMissionProgress
        /// and CopyProgressTo later match entries by this index order.
        /// </summary>
        private List<MissionProgress> GetDefaultMissionProgress(MissionDescription missionDescription)
        {
            List<MissionProgress> progress = new List<MissionProgress>();
            for (int i = 0; i < missionDescription.MissionPlayerActions.Count; i++)
            {
                MissionDescription.MissionPlayerAction playerAction = missionDescription.MissionPlayerActions[i];
                progress.Add(new MissionProgress(0, playerAction.PlayerActionHash, playerAction.Count));
            }
            return progress;
        }

        /// <summary>
        /// Reuses the running mission for the id or creates one from its description. An id with
        /// neither ends here with no effect, and a player already in the mission is not added
        /// twice.
        /// </summary>
        private void AddPlayerToMission(PlayerMissionsProfile playerMissionsProfile, int missionId, IPlayer player, MissionTypes missionType,
            List<MissionProgress> progress)
        {
            IMission mission = null;
            if (_missionsDict.ContainsKey(missionId))
            {
                mission = _missionsDict[missionId];
            }
            else
            {
                if (_missionsCollection.Descriptions.TryGetValue(missionId, out MissionDescription missionDescription))
                {
                    mission = CreateMission(missionDescription, missionType);
                }
            }

            if (mission == null)
                return;

            if (mission.HasPlayer(player) == false)
            {
                IPlayerProfile playerProfile = _serverManager.GetPlayerProfile(player.NetId);
                mission.AddPlayer(player, playerProfile, progress);
                // Only Quest and Bosses missions are kept in ActiveMissions. Campaign and main
                // progress live in dedicated profile fields.
                if (mission.MissionType == MissionTypes.Quest || mission.MissionType == MissionTypes.Bosses)
                {
                    // Skipped when the profile already lists the mission, as it does for stored
                    // missions reattached on join. The start action is therefore raised only for
                    // missions new to the profile.
                    if (playerMissionsProfile.ActiveMissions.FindIndex(x => x.Id == missionId) < 0)
                    {
                        MissionState missionState = mission.MissionState(player);
                        if (missionState != null)
                        {
                            playerMissionsProfile.AddMission(missionState);
                            SendProfileToClient(player, playerMissionsProfile);
                            
                            PlayerActionStartMission playerActionStartMission = new PlayerActionStartMission()
                            {
                                MissionId = missionId
                            };
                            _playerActionsManager.AddPlayerAction(playerActionStartMission, player);
                        }
                    }
                }
            }
        }

        void IMissionsManager.RemovePlayerFromMission(int missionId, IPlayer player)
        {
            RemovePlayerFromMission(missionId, player);
        }

        /// <summary>
        /// Detaches the player from a running mission. For Quest and Bosses it also drops the
        /// matching MissionState from ActiveMissions. Ids not running are ignored without a log,
        /// and campaign and main progress fields are not touched.
        /// </summary>
        private void RemovePlayerFromMission(int missionId, IPlayer player)
        {
            if (_missionsDict.ContainsKey(missionId))
            {
                IMission mission;
                if (_missionsDict.TryGetValue(missionId, out mission))
                {
                    mission.RemovePlayer(player);
                }
                else
                {
                    Debug.LogError($"ERROR:: mission not exist, ID::{missionId}");
                    return;
                }

                if (_playerMissionsProfiles.TryGetValue(player, out PlayerMissionsProfile missionsProfile) == false)
                {
                    Debug.LogError($"ERROR:: Can`t find player missions profile, for Player::{player.Id}");
                    return;
                }

                if (mission.MissionType == MissionTypes.Quest || mission.MissionType == MissionTypes.Bosses)
                {
                    int index = missionsProfile.ActiveMissions.FindIndex(x => x.Id == missionId);
                    if (index >= 0)
                    {
                        missionsProfile.ActiveMissions.RemoveAt(index);
                    }
                    else
                    {
                        Debug.Log($"ERROR:: Can`t find MissionState in PlayerMissionsProfile, for Player::{player.Id}");
                    }
                }
            }
        }

        /// <summary>
        /// The profile enters the dictionary only inside the load callback, and Dictionary.Add
        /// throws if the player is already present. If the server profile is missing, the callback
        /// never runs and the player stays untracked.
        /// </summary>
        void IPlayersHandler.AddPlayer(IPlayer player)
        {
            StartCoroutine(LoadMissionsProfile(player, playerMissionsProfile =>
            {
                _playerMissionsProfiles.Add(player, playerMissionsProfile);
                AddPlayerMissions(player, playerMissionsProfile);
                SendProfileToClient(player, playerMissionsProfile);
            }));
        }

        /// <summary>
        /// Attaches in a fixed order: every stored active mission with its saved progress, then the
        /// current campaign mission, then the main mission.
        /// </summary>
        private void AddPlayerMissions(IPlayer player, PlayerMissionsProfile missionsProfile)
        {
            for (int i = 0; i < missionsProfile.ActiveMissions.Count; i++)
            {
                AddPlayerToMission(missionsProfile, missionsProfile.GetMissionStateByIndex(i).Id, player, missionsProfile.GetMissionStateByIndex(i).MissionType,
                    missionsProfile.GetMissionStateByIndex(i).Progress);
            }

            // Once the campaign has ended, CampaignMission is 0. This call then does nothing
            // unless a running mission or a description has id 0.
            AddPlayerToMission(missionsProfile, missionsProfile.CampaignMission, player, MissionTypes.Campaign, missionsProfile.CampaignMissionProgress);
            AddPlayerToMission(missionsProfile, _campaignDescription.MainMission.uniqueId, player, MissionTypes.Main, missionsProfile.MainMissionProgress);
        }

        /// <summary>
        /// The whole profile is MessagePack-serialized and sent over the player's client connection
        /// on every change, not as a diff.
        /// </summary>
        private void SendProfileToClient(IPlayer player, PlayerMissionsProfile missionsProfile)
        {
            byte[] data = MessagePackSerializer.Serialize(missionsProfile);
            _serverTransmitter.SendDataToClient(player.GetNetworkBehaviour.connectionToClient.connectionId, 10, data);
        }

        /// <summary>
        /// The order matters: the save reads the profile from _playerMissionsProfiles, so it must
        /// run before the entry is removed.
        /// </summary>
        void IPlayersHandler.RemovePlayer(IPlayer player)
        {
            SendPlayerMissionsProfileToDb(player);
            // Walks every running mission to detach the player. Missions stay registered even if
            // no players remain in them.
            for (int i = _missions.Count; --i > -1;)
            {
                _missions[i].RemovePlayer(player);
            }
            _playerMissionsProfiles.Remove(player);
        }

        PlayerMissionsProfile IMissionsManager.GetDefaultMissionsProfile()
        {
            return GetDefaultMissionsProfile();
        }

        /// <summary>
        /// Writes MessagePack bytes as a Base64 string into the MissionsData profile property, the
        /// format LoadMissionsProfile decodes. It does nothing without a server profile or a loaded
        /// missions profile.
        /// </summary>
        private void SendPlayerMissionsProfileToDb(IPlayer player)
        {
            IPlayerProfile playerProfile = _serverManager.GetPlayerProfile(player.NetId);
            if (playerProfile == null)
            {
                return;
            }

            if (_playerMissionsProfiles.TryGetValue(player, out PlayerMissionsProfile missionsProfile) == false)
                return;
            string data = Convert.ToBase64String(MessagePackSerializer.Serialize(missionsProfile));
            playerProfile.ProfileMsf.GetProperty<ObservableString>(ProfileKeys.MissionsData).Set(data);
        }

        /// <summary>
        /// Finishes within its first step: decode, reconcile with current descriptions, then hand
        /// the result to the callback. A missing server profile only logs.
        /// </summary>
        private IEnumerator LoadMissionsProfile(IPlayer player, Action<PlayerMissionsProfile> loading)
        {
            IPlayerProfile playerProfile = _serverManager.GetPlayerProfile(player.NetId);
            if (playerProfile != null)
            {
                PlayerMissionsProfile mProfile = MessagePackSerializer.Deserialize<PlayerMissionsProfile>(
                Convert.FromBase64String(playerProfile.ProfileMsf.GetProperty<ObservableString>(ProfileKeys.MissionsData).Value));
                UpdatePlayerMissionsProfile(ref mProfile);
                loading.Invoke(mProfile);
                yield break;
            }
            Debug.Log($"ERROR:: Can`t find player profile, ID::{player.Id}");
        }

        /// <summary>
        /// Brings a stored profile in line with the current descriptions. Campaign, main and each
        /// active mission's progress go through UpdateMissionProgress, and any Bosses description
        /// missing from ActiveMissions is added with fresh progress. Active missions whose
        /// description no longer exists are logged and kept.
        /// </summary>
        private void UpdatePlayerMissionsProfile(ref PlayerMissionsProfile playerMissionsProfile)
        {
            // A CampaignMission id without a description leaves its stored progress unchanged.
            if (_missionsCollection.Descriptions.TryGetValue(playerMissionsProfile.CampaignMission, out MissionDescription missionDescriptionCampaign))
            {
                playerMissionsProfile.CampaignMissionProgress =
                    UpdateMissionProgress(playerMissionsProfile.CampaignMissionProgress, GetDefaultMissionProgress(missionDescriptionCampaign), true);
            }

            playerMissionsProfile.MainMissionProgress =
                UpdateMissionProgress(playerMissionsProfile.MainMissionProgress, GetDefaultMissionProgress(_campaignDescription.MainMission), true);

            for (int i = 0; i < playerMissionsProfile.ActiveMissions.Count; i++)
            {
                MissionState missionState = playerMissionsProfile.ActiveMissions[i];
                if (_missionsCollection.Descriptions.TryGetValue(missionState.Id, out MissionDescription missionDescription))
                {
                    missionState.Progress = UpdateMissionProgress(missionState.Progress, GetDefaultMissionProgress(missionDescription), true);
                }
                else
                {
                    Debug.LogError($"Mission for update not found::{missionState.Id}");
                }
            }

            foreach (KeyValuePair<int,MissionDescription> idAndDescription in _missionsCollection.Descriptions)
            {
                if (idAndDescription.Value.MissionType == MissionTypes.Bosses)
                {
                    if (playerMissionsProfile.ActiveMissions.FindIndex(x => x.Id == idAndDescription.Key) < 0)
                    {
                        MissionState missionState = new MissionState()
                        {
                            MissionType = MissionTypes.Bosses,
                            Id = idAndDescription.Key,
                            State = MissionStates.InProgress,
                            Progress = GetDefaultMissionProgress(idAndDescription.Value)
                        };
                        playerMissionsProfile.ActiveMissions.Add(missionState);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps stored counts wherever the action layout still matches. If the lengths differ, the
        /// defaults replace the list outright. Otherwise each index whose PlayerActionId changed
        /// takes the new id and, when reset is true, a count of 0. Example: old [A:3, B:1] against
        /// new [A:0, C:0] gives [A:3, C:0], while an old list with three entries yields the new
        /// list as is.
        /// </summary>
        private List<MissionProgress> UpdateMissionProgress(List<MissionProgress> oldProgress, List<MissionProgress> newProgress, bool reset)
        {
            if (oldProgress.Count != newProgress.Count)
            {
                oldProgress = newProgress;
            }
            else
            {
                for (int i = 0; i < newProgress.Count; i++)
                {
                    if (oldProgress[i].PlayerActionId != newProgress[i].PlayerActionId)
                    {
                        oldProgress[i].PlayerActionId = newProgress[i].PlayerActionId;
                        if (reset)
                        {
                            oldProgress[i].CurrentCount = 0;
                        }
                    }
                }
            }
            return oldProgress;
        }

        /// <summary>
        /// Builds a new player's profile. The campaign starts at the first node's mission and
        /// level, with default progress for it and for the main mission, plus an InProgress state
        /// for every Bosses description. It throws if Nodes is empty or the first mission id has no
        /// description.
        /// </summary>
        private PlayerMissionsProfile GetDefaultMissionsProfile()
        {
            int firstCampaignMission = _campaignDescription.Nodes[0].MissionId;
            PlayerMissionsProfile playerMissionsProfile = new PlayerMissionsProfile()
            {
                CampaignMission = firstCampaignMission, Level = _campaignDescription.Nodes[0].Level
            };
            MissionDescription description = _missionsCollection.Descriptions[playerMissionsProfile.CampaignMission];
            playerMissionsProfile.CampaignMissionProgress = GetDefaultMissionProgress(description);
            playerMissionsProfile.MainMissionProgress = GetDefaultMissionProgress(_campaignDescription.MainMission);
            
            foreach (KeyValuePair<int, MissionDescription> idAndDescription in _missionsCollection.Descriptions)
            {
                if (idAndDescription.Value.MissionType == MissionTypes.Bosses)
                {
                    MissionState missionState = new MissionState()
                    {
                        MissionType = MissionTypes.Bosses,
                        Id = idAndDescription.Key,
                        State = MissionStates.InProgress,
                        Progress = GetDefaultMissionProgress(idAndDescription.Value)
                    };
                    playerMissionsProfile.AddMission(missionState);
                }
            }

            return playerMissionsProfile;
        }

        /// <summary>
        /// Ignored for players without a loaded profile. For each running mission that accepts the
        /// action, the player's progress is copied into the matching profile list. The list is
        /// chosen by comparing the mission id with CampaignMission, then with the main mission id,
        /// and otherwise taken from the ActiveMissions entry with that id.
        /// </summary>
        private void OnAddPlayerAction(PlayerAction playerAction, IPlayer player)
        {
            if (_playerMissionsProfiles.TryGetValue(player, out PlayerMissionsProfile missionsProfile) == false)
                return;

            for (int i = _missions.Count; --i > -1;)
            {
                if (_missions[i].TryAddPlayerAction(playerAction, player))
                {
                    if (_missions[i] == null)
                    {
                        Debug.LogError($"Try add action, but mission is NULL::{player}");
                    }
                    else
                    {
                        MissionState missionState = _missions[i].MissionState(player);
                        if (missionState != null)
                        {
                            if (_missions[i].Id == missionsProfile.CampaignMission)
                            {
                                missionState.CopyProgressTo(missionsProfile.CampaignMissionProgress);
                            }
                            else
                            {
                                if (_missions[i].Id == _campaignDescription.MainMission.uniqueId)
                                {
                                    missionState.CopyProgressTo(missionsProfile.MainMissionProgress);
                                }
                                else
                                {
                                    MissionState mState = missionsProfile.GetMissionStateByMissionId(_missions[i].Id);
                                    missionState.CopyProgressTo(mState.Progress);
                                }
                            }
                            // Sent once per accepting mission, so an action that advances several
                            // missions sends the profile several times.
                            SendProfileToClient(player, missionsProfile);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Detaches the player, sets the state to WaitReward when the mission still returns one,
        /// and queues the id in WaitRewardMissions for TryGetReward. For Quest and Bosses,
        /// RemovePlayerFromMission has already dropped the state from ActiveMissions.
        /// </summary>
        private void CompleteMission(IPlayer player, IMission mission, PlayerMissionsProfile playerMissionsProfile)
        {
            RemovePlayerFromMission(mission.Id, player);
            MissionState missionState = mission.MissionState(player);
            if (missionState != null)
            {
                missionState.State = MissionStates.WaitReward;
            }
            playerMissionsProfile.WaitRewardMissions.Add(mission.Id);
            SendProfileToClient(player, playerMissionsProfile);
        }

        /// <summary>
        /// Settles the finished campaign mission the same way as CompleteMission, then moves the
        /// player to the next campaign node or marks the end of the campaign.
        /// </summary>
        private void CompleteCurrentAndGoNextCampaignMission(IPlayer player, IMission completedMission, PlayerMissionsProfile playerMissionsProfile)
        {
            RemovePlayerFromMission(completedMission.Id, player);

            MissionState missionState = completedMission.MissionState(player);
            if (missionState != null)
            {
                missionState.State = MissionStates.WaitReward;
            }
            playerMissionsProfile.WaitRewardMissions.Add(completedMission.Id);

            // The code treats x as the next mission id and y as its level; an x of 0 is taken as
            // the end of the campaign.
            Vector2Int nextMissionIdAndLevel = _campaign.GetNextMissionAndLevel(completedMission.Id);
            if (nextMissionIdAndLevel.x == 0)
            {
                playerMissionsProfile.CampaignMission = 0;
                SendProfileToClient(player, playerMissionsProfile);
                Debug.Log("Campaign completed");
            }
            else
            {
                if (playerMissionsProfile.Level != nextMissionIdAndLevel.y)
                {
                    // The reward is looked up by the level being left, before Level is
                    // overwritten. Example: with Level 1 and a next level of 2, LevelRewards[1] is
                    // paid and Level then becomes 2.
                    RewardData levelReward = _campaignDescription.LevelRewards[playerMissionsProfile.Level].LevelReward;
                    _playerActionsManager.EnrolReward(player, levelReward.GetReward(), null);
                    playerMissionsProfile.Level = nextMissionIdAndLevel.y;
                }
                playerMissionsProfile.CampaignMission = nextMissionIdAndLevel.x;
                // If the next id has no description, the old progress list is kept and
                // AddPlayerToMission below does nothing.
                if (_missionsCollection.Descriptions.TryGetValue(playerMissionsProfile.CampaignMission, out MissionDescription missionDescription) == true)
                {
                    playerMissionsProfile.CampaignMissionProgress = GetDefaultMissionProgress(missionDescription);
                }
                AddPlayerToMission(playerMissionsProfile, playerMissionsProfile.CampaignMission, player, MissionTypes.Campaign, playerMissionsProfile.CampaignMissionProgress);
                SendProfileToClient(player, playerMissionsProfile);
            }
        }

        /// <summary>
        /// Pairs with the subscription made in Init. Re-enabling the component does not subscribe
        /// again, since only Init subscribes.
        /// </summary>
        private void OnDisable()
        {
            _playerActionsManager.OnAddPlayerAction -= OnAddPlayerAction;
        }

        private IEnumerator UpdateMissions()
        {
            WaitForSeconds delaySec = new WaitForSeconds(1);
            while (true)
            {
                yield return delaySec;
                for (int i = _missions.Count; --i > -1;)
                {
                    if (_missions[i].IsUnlimited == false && _missions[i].IsExpired(_serverManager.CurrentTime))
                    {
                        RemoveMissionFromProcessing(_missions[i]);
                    }

                    if (_missions[i].PlayersCount == 0)
                    {
                        RemoveMissionFromProcessing(_missions[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Every SendToDataBaseDelay seconds, writes each tracked player's profile to their server
        /// profile. The interval is read once, when the loop starts.
        /// </summary>
        private IEnumerator SendProfilesToDb()
        {
            WaitForSeconds sendToDataBaseDelay = new WaitForSeconds(_serverManager.GetServerSettings.SendToDataBaseDelay);
            while (true)
            {
                yield return sendToDataBaseDelay;
                foreach (IPlayer player in _playerMissionsProfiles.Keys)
                {
                    if (player != null)
                    {
                        SendPlayerMissionsProfileToDb(player);
                    }
                }
            }
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate id, which is why a mission is created only when
        /// _missionsDict lacks its id.
        /// </summary>
        private void AddMissionToProcessing(IMission mission)
        {
            _missions.Add(mission);
            _missionsDict.Add(mission.Id, mission);
        }

        /// <summary>
        /// Does not unsubscribe OnComplete; StopMission does that itself before calling here.
        /// </summary>
        private void RemoveMissionFromProcessing(IMission mission)
        {
            _missions.Remove(mission);
            _missionsDict.Remove(mission.Id);
        }
    }
}
