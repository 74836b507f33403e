/*
 * Mission control that combines IInitalizable and IPlayersHandler: missions are stopped or
 * skipped, players are added to or removed from them, rewards are claimed from raw bytes with a
 * bool result, and a default missions profile can be built.
 */
namespace Game
{
    public interface IMissionsManager : IInitalizable, IPlayersHandler
    {
        void StopMission(int missionId);
        void AddPlayerToMission(int missionId, MissionTypes missionType, IPlayer player);
        void RemovePlayerFromMission(int missionId, IPlayer player);
        void SkipMission(IPlayer player, int missionId);
        MissionsCollection MissionsCollection { get; }
        /// <summary>
        /// The reward request arrives as an undecoded byte array, so its format is set by the
        /// sender and the implementation.
        /// </summary>
        bool TryGetReward(byte[] data, IPlayer player);
        PlayerMissionsProfile GetDefaultMissionsProfile();
    }
}
