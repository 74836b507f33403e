using Game;

/// <summary>
/// Mission request ids of the data messages, the same numbers as DataMessageTypes.
/// </summary>
public enum ECustomMessageType
{
    RequestMissionRewards = DataMessageTypes.MissionReward,
    RequestAddPlayerToMission = DataMessageTypes.AddToMission
}
