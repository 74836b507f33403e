/*
 * A store and its items. A store is set up with services, reports its StoreDetails, and buys or
 * sells against an IInventory with a bool result. IStoreItem exposes id, in-app id, resource type,
 * name, uint value, image and purchase price.
 */
namespace Game
{
    public interface IStore
    {
        void Init(IServices services);
        StoreDetails GetData();
        /// <summary>
        /// Buy needs the inventory, the index in the store, the in-app id, a pack flag, the
        /// equipment ids and the player; none of them are optional here, unlike in
        /// IClientTransmitter.BuyItem.
        /// </summary>
        bool Buy(int idItem, GameResourceTypes type, IInventory inventory, int indexInStore, string inAppId, bool IsPack, int[] AllIdItemEquipments, IPlayer player);
        bool Sell(int idItem, GameResourceTypes type, IInventory inventory);
    }

    public interface IStoreItem
    {
        int Id { get; }
        string InAppId { get; }
        GameResourceTypes GameResourceType { get; }
        string Name { get; }
        uint Value { get; }
        string Image { get; }
        CurrencyDefinition[] PurchasePrice { get; }
    }
}
