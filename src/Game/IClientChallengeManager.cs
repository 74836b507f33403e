/*
 * A client handler set up with services and told of challenge id, state and the completing player.
 */
namespace Game
{
    public interface IClientChallengeManager
    {
        void Init(IServices services);
        void OnChallenge(int challengeId, int challengeState, uint playerCompleted);
    }
}
