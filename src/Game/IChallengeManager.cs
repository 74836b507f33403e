using System.Collections.Generic;

namespace Game
{
    /// <summary>
    /// Runs the server's challenges one after another.
    /// </summary>
    public interface IChallengeManager
    {
        void Init(IServices services);
        bool IsInitialized { get; }
        void StartManager();
        void OnPlayerCompleted(IPlayer player, int challengeId);
        List<IPlayer> GetPlayers { get; }
    }
}
