/*
 * A client bot registry keyed by uint network id, with BotData updates, path lookup and retrieval
 * by int id.
 */
namespace Game
{
    public interface IClientBotsManager : IInitalizable
    {
        void AddBot(INewBot bot, uint netId);
        void RemoveBot(uint netId);
        void ApplyBotData(uint botNetId, BotDataMessage.BotData data);
        IPath GetPath(int pathId);
        int TryGetBotId(uint netId);
        INewBot TryGetBot(int uniqueId);
    }
}
