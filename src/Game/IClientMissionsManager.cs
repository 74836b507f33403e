/*
 * Mission data reaches the client as raw bytes through ApplyData and is exposed as the profile,
 * per-mission progress, lists by level, lists waiting for a reward and archived lists for each
 * kind, active quest and boss missions, and two float progress values. Four events report campaign
 * completion, other completions, data updates and level changes. TryGetReward and
 * AddPlayerToMission send requests back by mission id.
 */
using System;
using System.Collections.Generic;

namespace Game
{
    public interface IClientMissionsManager : IInitalizable
    {
        /// <summary>
        /// The bool passed with a campaign completion is not explained by the signature; check the
        /// implementation before relying on it.
        /// </summary>
        event Action<int, bool> OnCampaignMissionCompleted;
        event Action<int, MissionTypes> OnOtherMissionCompleted;
        event Action OnUpdateMissionsData;
        event Action<int> OnLevelUp;
        void ApplyData(byte[] data);
        PlayerMissionsProfile PlayerMissionsProfile { get; }
        List<MissionProgress> GetMissionProgress(int id);
        List<MissionDescription> UnavaliableMissions { get; }
        List<MissionDescription> LevelMissions(int level);
        List<MissionDescription> WaitRewardCampaignMissions { get; }
        List<MissionDescription> WaitRewardQuestMissions { get; }
        List<MissionDescription> WaitRewardBossMissions { get; }
        List<MissionDescription> ArchivedCampaignMissions { get; }
        List<MissionDescription> ArchivedQuestMissions { get; }
        List<MissionDescription> ArchivedBossMissions { get; }
        /// <summary>
        /// Each active entry pairs a MissionDescription with its MissionState in a Tuple, so
        /// readers use Item1 and Item2.
        /// </summary>
        List<Tuple<MissionDescription, MissionState>> ActiveQuestMissions { get; }
        List<Tuple<MissionDescription, MissionState>> ActiveBossMissions { get; }
        float TotalProgress { get; }
        float LevelProgress { get; }
        MissionsCollection MissionsCollection { get; }
        CampaignDescription CampaignDescription { get; }
        void TryGetReward(int missionId);
        MissionDescription CampaignMission { get; }
        int CompletedOnLevelCount { get; }
        void AddPlayerToMission(int missionId, MissionTypes missionType);
    }
}
