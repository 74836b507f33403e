/*
 * A networked object set up with services that reports its NetworkObjectTypes kind (Player, Bot or
 * Store), its Mirror NetworkBehaviour and an int connection id.
 */
using Mirror;

namespace Game
{
    public enum NetworkObjectTypes
    {
        Player,
        Bot,
        Store
    }
    public interface INetworkObject
    {
        void Init(IServices services);
        NetworkObjectTypes GetNetworkObjectType { get; }
        NetworkBehaviour GetNetworkBehaviour { get; }
        int ConnectionToClientId { get; }
    }
}
