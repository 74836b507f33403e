/*
 * Converts a mission profile from the Game2 namespace into the Game type. A context-menu entry
 * runs the conversion on JSON pasted into the text field. ConvertPlayerMissionsProfile assigns the
 * simple fields directly and rebuilds the progress and active-mission lists element by element
 * through ConvertMissionState and ConvertMissionProgress. A second entry logs the current time in
 * seconds.
 */
using System;
using System.Linq;
using Game;
using Game2;
using UnityEngine;
using PlayerMissionsProfile = Game.PlayerMissionsProfile;


public class MiscTests : MonoBehaviour
{
    [SerializeField] private GameObject _object;

    [SerializeField, TextArea(5, 25)] private string _text;

    [ContextMenu("Test")]
    private void Test()
    {
        // JsonUtility fills the Game2 profile from _text, and fields missing from the JSON keep
        // their defaults.
        var profile = JsonUtility.FromJson<Game2.PlayerMissionsProfile>(_text);
        var profile2 = ConvertPlayerMissionsProfile(profile);
        // Index 0 needs at least one active mission in the JSON, or this throws.
        var t = profile2.ActiveMissions[0].Progress;
        Debug.Log("profile2::" + profile2 );
    }

    public Game.PlayerMissionsProfile ConvertPlayerMissionsProfile(Game2.PlayerMissionsProfile playerMissionsProfile)
    {
        // Select throws ArgumentNullException if any of the three converted lists is null in the
        // source profile.
        return new Game.PlayerMissionsProfile()
        {
            CampaignMission = playerMissionsProfile.CampaignMission,
            CampaignMissionProgress = playerMissionsProfile.CampaignMissionProgress.Select(ConvertMissionProgress).ToList(),
            Level = playerMissionsProfile.Level,
            MainMissionProgress = playerMissionsProfile.MainMissionProgress.Select(ConvertMissionProgress).ToList(),
            ActiveMissions = playerMissionsProfile.ActiveMissions.Select(ConvertMissionState).ToList(),
            WaitRewardMissions = playerMissionsProfile.WaitRewardMissions,
            CompletedMissions = playerMissionsProfile.CompletedMissions,
            FailedMissions = playerMissionsProfile.FailedMissions
        };
    }
    
    public Game.MissionState ConvertMissionState(Game2.MissionState missionState)
    {
        return new Game.MissionState()
        {
            Id = missionState.Id,
            MissionType = missionState.MissionType,
            State = missionState.State,
            Issuer = missionState.Issuer,
            Time = missionState.Time,
            Progress = missionState.Progress.Select(ConvertMissionProgress).ToList()
        };
    }

    public Game.MissionProgress ConvertMissionProgress(Game2.MissionProgress missionProgress)
    {
        return new Game.MissionProgress(missionProgress.CurrentCount,missionProgress.PlayerActionId,missionProgress.DesiredCount);
    }
    
    
    [ContextMenu("Test Time")]
    private void TestTime()
    {
        // DateTime.Ticks counts 100-nanosecond steps from midnight of year 1 in local time, so
        // TotalSeconds counts seconds from then, not from the Unix epoch.
        var time =

            (int) TimeSpan.FromTicks(DateTime.Now.Ticks).TotalSeconds;
        Debug.Log("delta time::" + time);
    }
}
