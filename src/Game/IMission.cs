/*
 * A mission that tracks players, accepts player actions through TryAddPlayerAction, reports a
 * MissionState for each player, checks expiry against a float time, has an unlimited flag, and
 * raises OnComplete with itself and the player. MissionStates lists seven states, from Hidden to
 * Failed.
 */
using System;

namespace Game
{
    public enum MissionStates
    {
        Hidden,
        Unavaliable,
        Avaliable,
        InProgress,
        Completed,
        WaitReward,
        Failed
    }
    public interface IMission
    {
        int Id { get; }
        MissionTypes MissionType { get; }
        int PlayersCount { get; }
        bool TryAddPlayerAction(PlayerAction playerAction, IPlayer player);
        Game.Reward MissionReward { get; }
        bool IsExpired(float time);
        bool IsUnlimited { get; }
        void AddPlayer(IPlayer player, IPlayerProfile playerProfile, System.Collections.Generic.List<MissionProgress> progress = null);
        void RemovePlayer(IPlayer player);
        /// <summary>
        /// MissionState is both this method's name and its return type, which is separate from the
        /// MissionStates enum above.
        /// </summary>
        MissionState MissionState(IPlayer player);
        bool HasPlayer(IPlayer player);
        event Action<IMission, IPlayer> OnComplete;
    }
}
