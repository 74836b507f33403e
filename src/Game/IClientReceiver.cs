/*
 * A client receiver set up with services that raises OnSyncInventory with an IPlayer.
 */
namespace Game
{
    public interface IClientReceiver
    {
        void Init(IServices services);
        event OnSyncInventoryHandler OnSyncInventory;
    }
}
