/*
 * A player is an ICharacter and an INetworkObject with a string Id.
 */
namespace Game
{
    public interface IPlayer : ICharacter, INetworkObject
    {
        string Id { get; }
    }
}
