/*
 * Init, plus processing of an EmojiItem passed from one network object to another.
 */
namespace Game
{
    public interface IEffectsManager : IInitalizable
    {
        void ProcessEffect(INetworkObject receiver, INetworkObject sender, EmojiItem emoji);
    }
}
