/*
 * The delegate type for inventory sync events, taking an IPlayer; IClientReceiver.OnSyncInventory
 * uses it.
 */
namespace Game
{
    public delegate void OnSyncInventoryHandler(IPlayer player);
}
