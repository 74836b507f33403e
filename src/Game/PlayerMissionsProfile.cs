/*
 * A per-player missions record, MessagePack-serialized for the client and, as Base64, for storage.
 * The Key numbers identify fields in the stored data, so they must stay fixed for old profiles to
 * read back. It holds campaign position and level, main progress, active Quest and Bosses states,
 * and id lists for pending, completed and failed missions.
 */
using System.Collections.Generic;
using MessagePack;

namespace Game
{
    [MessagePackObject]
    public class PlayerMissionsProfile
    {
        [Key(0)] public int CampaignMission;
        [Key(1)] public List<MissionProgress> CampaignMissionProgress;

        [Key(2)] public int Level = 1;
        [Key(3)] public List<MissionProgress> MainMissionProgress;

        [Key(4)] public List<MissionState> ActiveMissions = new List<MissionState>();
        [Key(5)] public List<int> WaitRewardMissions = new List<int>();
        [Key(6)] public List<int> CompletedMissions = new List<int>();
        [Key(7)] public List<int> FailedMissions = new List<int>();

        public void AddMission(MissionState missionState)
        {
            ActiveMissions.Add(missionState);
        }

        public void RemoveMission(MissionState missionState)
        {
            ActiveMissions.Remove(missionState);
        }

        public MissionState GetMissionStateByMissionId(int missionId)
        {
            // Returns null when no active state has the id.
            return ActiveMissions.Find(x => x.Id == missionId);
        }

        public MissionState GetMissionStateByIndex(int index)
        {
            return ActiveMissions[index];
        }

        /// <summary>
        /// Removes the first matching id from the pending list and appends it to CompletedMissions,
        /// even when it was not pending.
        /// </summary>
        public void MoveRewardMissionToCompleted(int missionId)
        {
            WaitRewardMissions.Remove(missionId);
            CompletedMissions.Add(missionId);
        }
    }
}
