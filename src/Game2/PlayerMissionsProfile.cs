/*
 * Plain serializable data with no behaviour: the player's campaign place and level, progress
 * counters, the active missions with their own counters, and id lists of missions waiting for a
 * reward, completed or failed.
 */
using System;
using System.Collections.Generic;
using Game;

namespace Game2
{
    // The earlier, JSON form of the missions profile; ProfileConvert and MiscTests turn it into
    // Game.PlayerMissionsProfile.

    [Serializable]
    public class PlayerMissionsProfile
    {
        public int CampaignMission;
        /// <summary>
        /// Every list starts empty when the object is built with new, so code reading a fresh
        /// profile meets no null list.
        /// </summary>
        public List<MissionProgress> CampaignMissionProgress = new List<MissionProgress>();
        public int Level;
        public List<MissionProgress> MainMissionProgress = new List<MissionProgress>();
        public List<MissionState> ActiveMissions = new List<MissionState>();
        public List<int> WaitRewardMissions = new List<int>();
        public List<int> CompletedMissions = new List<int>();
        public List<int> FailedMissions = new List<int>();
    }

    [Serializable]
    public class MissionState
    {
        public int Id;
        public MissionTypes MissionType;
        public MissionStates State;
        public int Issuer;
        public float Time;
        public List<MissionProgress> Progress = new List<MissionProgress>();
    }

    [Serializable]
    public class MissionProgress
    {
        /// <summary>
        /// Each entry pairs CurrentCount with DesiredCount for one PlayerActionId; nothing in this
        /// class compares them.
        /// </summary>
        public int CurrentCount;
        public long PlayerActionId;
        public int DesiredCount;
    }
}
