/*
 * Client view of the player's missions: the server sends the mission profile as MessagePack bytes,
 * and the manager derives lists and progress from it. ApplyData compares the new profile with the
 * previous one to raise level-up and completion events, stores it, and Recalculate rebuilds the
 * campaign position, progress ratios and waiting-for-reward lists before raising
 * OnUpdateMissionsData. The archived lists are rebuilt only when the count of completed missions
 * changes. Reward and join requests are packed with BitConverter and sent through the transmitter
 * obtained in Init, which must run before them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class ClientMissionsManager : MonoBehaviour, IClientMissionsManager, IInitalizable
    {
        [SerializeField] private MissionsCollection _missionsCollection;
        [SerializeField] private CampaignDescription _campaignDescription;

        private IClientTransmitter _clientTransmitter;

        /// <summary>
        /// Campaign nodes on the player's level after the current campaign mission, rebuilt by
        /// Recalculate.
        /// </summary>
        private readonly List<MissionDescription> _unavaliableMissions = new List<MissionDescription>();

        /// <summary>
        /// Quest and boss missions awaiting a reward, cached by Recalculate; campaign ones are
        /// computed on each read instead.
        /// </summary>
        private readonly List<MissionDescription> _waitRewardQuestMissions = new List<MissionDescription>();

        private readonly List<MissionDescription> _waitRewardBossMissions = new List<MissionDescription>();

        /// <summary>
        /// Completed missions split by type by FillArchivedMissionCollections; any type other than
        /// Quest or Bosses counts as campaign.
        /// </summary>
        private readonly List<MissionDescription> _archivedCampaignMissions = new List<MissionDescription>();
        private readonly List<MissionDescription> _archivedQuestMissions = new List<MissionDescription>();
        private readonly List<MissionDescription> _archivedBossMissions = new List<MissionDescription>();

        private PlayerMissionsProfile _playerMissionsProfile;
        private float _totalProgress;
        private float _levelProgress;

        /// <summary>
        /// The bool is true when the campaign mission changed together with the level.
        /// </summary>
        public event Action<int, bool> OnCampaignMissionCompleted;
        public event Action<int, MissionTypes> OnOtherMissionCompleted;
        public event Action OnUpdateMissionsData;
        public event Action<int> OnLevelUp;

        int _campaignMissionIndex;
        MissionDescription _campaignMission;

        int _level;
        int _completedOnLevelCount;

        #region INIT
        void IInitalizable.Init(IServices services)
        {
            _clientTransmitter = services.GetService<IClientTransmitter>();
        }
        #endregion

        /// <summary>
        /// With no mission descriptions the data is ignored entirely, so no events fire and the
        /// stored profile stays unchanged. The old profile must be compared before it is replaced.
        /// </summary>
        void IClientMissionsManager.ApplyData(byte[] data)
        {
            if (_missionsCollection.Descriptions.Count == 0)
            {
                return;
            }
            PlayerMissionsProfile profile = MessagePack.MessagePackSerializer.Deserialize<PlayerMissionsProfile>(data);
            CheckDifference(_playerMissionsProfile, profile);
            _playerMissionsProfile = profile;
            Recalculate();
        }

        private void CheckDifference(PlayerMissionsProfile oldPlayerMissionProfile, PlayerMissionsProfile newPlayerMissionProfile)
        {
            // The first profile received raises no events; it only fills the archives.
            if(oldPlayerMissionProfile == null)
            {
                if(newPlayerMissionProfile != null)
                {
                    FillArchivedMissionCollections(newPlayerMissionProfile);
                }
                return;
            }

            if (oldPlayerMissionProfile.CampaignMission != newPlayerMissionProfile.CampaignMission)
            {
                // On a level change OnLevelUp fires before OnCampaignMissionCompleted, both for
                // the same profile update.
                if (oldPlayerMissionProfile.Level != newPlayerMissionProfile.Level)
                {
                    OnLevelUp?.Invoke(newPlayerMissionProfile.Level);
                    OnCampaignMissionCompleted?.Invoke(oldPlayerMissionProfile.CampaignMission, true);
                }
                else
                {
                    OnCampaignMissionCompleted?.Invoke(oldPlayerMissionProfile.CampaignMission, false);
                }
            }
            // A mission is reported as completed only when the active count changed and its id now
            // sits in the new profile's wait-reward list.
            if(oldPlayerMissionProfile.ActiveMissions.Count != newPlayerMissionProfile.ActiveMissions.Count)
            {
                foreach (MissionState activeMission in oldPlayerMissionProfile.ActiveMissions)
                {
                    if (newPlayerMissionProfile.WaitRewardMissions.Contains(activeMission.Id))
                    {
                        OnOtherMissionCompleted?.Invoke(activeMission.Id, activeMission.MissionType);
                    }
                }
            }
            // Archives are rebuilt only on a count mismatch; completed ids without a description
            // are never added, so a mismatch can then persist and rebuild on every update.
            if(_archivedCampaignMissions.Count + _archivedBossMissions.Count + _archivedQuestMissions.Count != newPlayerMissionProfile.CompletedMissions.Count)
            {
                FillArchivedMissionCollections(newPlayerMissionProfile);
            }
        }

        private void FillArchivedMissionCollections(PlayerMissionsProfile newPlayerMissionProfile)
        {
            _archivedCampaignMissions.Clear();
            _archivedBossMissions.Clear();
            _archivedQuestMissions.Clear();

            for (int i = 0; i < newPlayerMissionProfile.CompletedMissions.Count; i++)
            {
                // Ids without a description are skipped.
                if (_missionsCollection.Descriptions.TryGetValue(newPlayerMissionProfile.CompletedMissions[i], out var desc))
                {
                    if (desc.MissionType == MissionTypes.Quest)
                    {
                        _archivedQuestMissions.Add(desc);
                    }
                    else if (desc.MissionType == MissionTypes.Bosses)
                    {
                        _archivedBossMissions.Add(desc);
                    }
                    else
                    {
                        _archivedCampaignMissions.Add(desc);
                    }
                }
            }
        }

        /// <summary>
        /// Needs a profile from ApplyData; before that _playerMissionsProfile is null.
        /// </summary>
        List<MissionProgress> IClientMissionsManager.GetMissionProgress(int id) => _playerMissionsProfile.GetMissionStateByMissionId(id).Progress;

        List<MissionDescription> IClientMissionsManager.UnavaliableMissions => _unavaliableMissions;

        float IClientMissionsManager.TotalProgress => _totalProgress;
        float IClientMissionsManager.LevelProgress => _levelProgress;
        PlayerMissionsProfile IClientMissionsManager.PlayerMissionsProfile => _playerMissionsProfile;

        MissionsCollection IClientMissionsManager.MissionsCollection => _missionsCollection;

        CampaignDescription IClientMissionsManager.CampaignDescription => _campaignDescription;

        List<MissionDescription> IClientMissionsManager.LevelMissions(int level) => LevelMissions(level);

        /// <summary>
        /// Built fresh on each read from the wait-reward ids, keeping only known missions that are
        /// neither Quest nor Bosses.
        /// </summary>
        List<MissionDescription> IClientMissionsManager.WaitRewardCampaignMissions
        {
            get
            {
                List<MissionDescription> result = new List<MissionDescription>();

                _playerMissionsProfile.WaitRewardMissions.ForEach(x =>
                {
                    if (_missionsCollection.Descriptions.TryGetValue(x, out var desc)
                        && desc.MissionType != MissionTypes.Quest && desc.MissionType != MissionTypes.Bosses)
                    {
                        result.Add(desc);
                    }
                });

                return result;
            }
        }

        List<MissionDescription> IClientMissionsManager.WaitRewardQuestMissions => _waitRewardQuestMissions;

        List<MissionDescription> IClientMissionsManager.WaitRewardBossMissions => _waitRewardBossMissions;

        List<MissionDescription> IClientMissionsManager.ArchivedCampaignMissions => _archivedCampaignMissions;

        List<Tuple<MissionDescription, MissionState>> IClientMissionsManager.ActiveQuestMissions => GetActiveMissionsOfType(MissionTypes.Quest);

        List<Tuple<MissionDescription, MissionState>> IClientMissionsManager.ActiveBossMissions => GetActiveMissionsOfType(MissionTypes.Bosses);

        /// <summary>
        /// Returns a new list on each call; empty when no profile or active list exists, and null
        /// entries are skipped. Each match is paired with its description looked up by id.
        /// </summary>
        private List<Tuple<MissionDescription, MissionState>> GetActiveMissionsOfType(MissionTypes missionType)
        {
            var missions = new List<Tuple<MissionDescription, MissionState>>();
            if (_playerMissionsProfile?.ActiveMissions == null)
            {
                return missions;
            }

            for (int i = 0; i < _playerMissionsProfile.ActiveMissions.Count; i++)
            {
                if (_playerMissionsProfile.ActiveMissions[i] != null)
                {
                    var activeMis = _playerMissionsProfile.ActiveMissions[i];
                    if (activeMis.MissionType == missionType)
                    {
                        missions.Add(new Tuple<MissionDescription, MissionState>(_missionsCollection.Descriptions[activeMis.Id], activeMis));
                    }
                }

            }

            return missions;
        }

        List<MissionDescription> IClientMissionsManager.ArchivedQuestMissions => _archivedQuestMissions;

        List<MissionDescription> IClientMissionsManager.ArchivedBossMissions => _archivedBossMissions;

        void IClientMissionsManager.TryGetReward(int missionId)
        {
            // Sends the id as the 4 bytes BitConverter produces in the machine's byte order.
            byte[] idBytes = BitConverter.GetBytes(missionId);
            _clientTransmitter.SendData((int)ECustomMessageType.RequestMissionRewards, idBytes);
        }

        #region PUBLIC_API

        int IClientMissionsManager.CompletedOnLevelCount => _completedOnLevelCount;
        
        MissionDescription IClientMissionsManager.CampaignMission => _campaignMission;

        void IClientMissionsManager.AddPlayerToMission(int missionId, MissionTypes missionType)
        {
            // Layout is mission id at bytes 0 to 3 and type at 4 to 7; on a little-endian machine
            // id 5 with type 2 gives 05 00 00 00 02 00 00 00.
            byte[] requestBytes = new byte[4 + 4];
            BitConverter.GetBytes(missionId).CopyTo(requestBytes, 0);
            BitConverter.GetBytes((int)missionType).CopyTo(requestBytes, 4);

            _clientTransmitter.SendData((int)ECustomMessageType.RequestAddPlayerToMission, requestBytes);
        }
        #endregion

        #region World

        /// <summary>
        /// Keeps campaign node order and drops nodes whose mission id has no description.
        /// </summary>
        List<MissionDescription> LevelMissions(int level)
        {
            List<MissionDescription> result = new List<MissionDescription>();

            _campaignDescription.Nodes.FindAll(x => x.Level == level).SafetyForEach((x) =>
            {
                if (_missionsCollection.Descriptions.TryGetValue(x.MissionId, out var desc))
                {
                    result.Add(desc);
                }
            });
            return result;
        }

        void Recalculate()
        {
            // A campaign mission of 0 marks the campaign as finished; on the first update after
            // that, the last node's mission is reported as completed and the cached mission
            // cleared.
            if (_playerMissionsProfile.CampaignMission == 0 && _campaignMission != null)
            {
                _campaignMission = null;
                OnCampaignMissionCompleted?.Invoke(_campaignDescription.Nodes[_campaignDescription.Nodes.Count - 1].MissionId, false);
            }

            List<MissionDescription> levelMissions = LevelMissions(_playerMissionsProfile.Level);

            if (_playerMissionsProfile.CampaignMission != 0)
            {
                _unavaliableMissions.Clear();

                // Stays -1 if the current mission is not among the nodes, so no node is marked
                // unavailable.
                _campaignMissionIndex = -1;
                for (int i = 0; i < _campaignDescription.Nodes.Count; i++)
                {
                    if (_campaignDescription.Nodes[i].MissionId == _playerMissionsProfile.CampaignMission)
                    {
                        _campaignMissionIndex = i;
                        _campaignMission = _missionsCollection.Descriptions[_playerMissionsProfile.CampaignMission];
                    }
                    else
                    {
                        // Only nodes after the current one on the same level are unavailable. The
                        // loop stops at the first other node above the player's level, which
                        // assumes the nodes are ordered by level.
                        if (_campaignMissionIndex >= 0 && _playerMissionsProfile.Level == _campaignDescription.Nodes[i].Level)
                        {
                            _unavaliableMissions.Add(_missionsCollection.Descriptions[_campaignDescription.Nodes[i].MissionId]);
                        }
                        if (_playerMissionsProfile.Level < _campaignDescription.Nodes[i].Level)
                        {
                            break;
                        }
                    }
                }

                // Index over node count, e.g. current node at index 3 of 10 gives 0.3.
                _totalProgress = (float)_campaignMissionIndex / _campaignDescription.Nodes.Count;

                // Missions before the current one on this level count as done: level list [A, B,
                // C, D] with current C gives 2 and a level progress of 0.5.
                _completedOnLevelCount = levelMissions.IndexOf(_campaignMission);
                _levelProgress = ((float)(_completedOnLevelCount)) / levelMissions.Count;

                _level = _playerMissionsProfile.Level;
            }
            else
            {
                // With the campaign finished, every mission of the level counts as done and both
                // ratios are full.
                _completedOnLevelCount = levelMissions.Count;
                _levelProgress = 1f;
                _totalProgress = 1f;
            }

            // Only Quest and Bosses types are cached here; campaign entries are filtered on read
            // by WaitRewardCampaignMissions.
            _waitRewardQuestMissions.Clear();
            _waitRewardBossMissions.Clear();
            for (int i = 0; i < _playerMissionsProfile.WaitRewardMissions.Count; i++)
            {
                int id = _playerMissionsProfile.WaitRewardMissions[i];

                if(_missionsCollection.Descriptions.TryGetValue(id, out MissionDescription missionDescription))
                {
                    if(missionDescription.MissionType == MissionTypes.Quest)
                    {
                        _waitRewardQuestMissions.Add(missionDescription);
                    }
                    else if(missionDescription.MissionType == MissionTypes.Bosses)
                    {
                        _waitRewardBossMissions.Add(missionDescription);
                    }
                }
            }

            // Raised after every recalculation, after any events raised by CheckDifference for the
            // same update.
            OnUpdateMissionsData?.Invoke();
        }

        [ContextMenu("Test")]
        void Test()
        {
        }
        #endregion
    }
}
