/*
 * A ScriptableObject catalogue for one store. It holds containers of StoreItem entries, each
 * pairing an item with its override prices and pack count, and finds entries by item id. Store.Buy
 * reads prices and items from it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    [CreateAssetMenu(menuName = "Store/Create", fileName = "Store Data")]
    public class StoreDetails : UniqueObject
    {
        /// <summary>
        /// An attribute draws a 100-pixel preview of this string in the inspector.
        /// </summary>
        [PreviewTexture(100)] public string Icon;
        [SerializeField] private uint _accessLikes;

        public uint AccessLikes
        {
            get => _accessLikes;
            set => _accessLikes = value;
        }

        /// <summary>
        /// Editor context-menu action. For each container, it copies the first item's pack price
        /// into the container's PurchasePrice and then empties that item's pack price. Each
        /// container needs at least one item. Running it again copies the now-empty array.
        /// </summary>
        [ContextMenu("Do Something")]
        void DoSomething()
        {
            foreach (var itemConteiner in ItemsConteiner)
            {
                itemConteiner.PurchasePrice = new CurrencyDefinition[itemConteiner.Items[0].OverridePurchasePricePack.Length];
                for (var i = 0; i < itemConteiner.PurchasePrice.Length; i++)
                {
                    itemConteiner.PurchasePrice[i] = itemConteiner.Items[0].OverridePurchasePricePack[i];
                }
                itemConteiner.Items[0].OverridePurchasePricePack = new CurrencyDefinition[0];
            }
            Debug.Log("Perform operation");
        }
        /// <summary>
        /// Store.Buy indexes these containers directly, and the currency path prices each pack with
        /// a container's PurchasePrice.
        /// </summary>
        public List<StoreItemConteiner> ItemsConteiner = new List<StoreItemConteiner>();

        public int Id => uniqueId;

        public StoreItemConteiner GetItemOnIndex(int index)
        {
            return ItemsConteiner[index];
        }

        /// <summary>
        /// Linear search over all containers that returns the first entry whose item id matches, or
        /// null. Equipment prices are read from this entry.
        /// </summary>
        public StoreItem GetItemOnConteiner(int id)
        {
            foreach (var conteiners in ItemsConteiner)
            {
                foreach (var item in conteiners.Items)
                {
                    if (item.Item.Result.Id == id)
                    {
                        return item;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same search as above but returns the item data itself.
        /// </summary>
        public IStoreItem GetItem(int id)
        {
            foreach (var conteiners in ItemsConteiner)
            {
                foreach (var item in conteiners.Items)
                {
                    if (item.Item.Result.Id == id)
                    {
                        return item.Item.Result;
                    }
                }
            }

            return null;
        }
    }

    /// <summary>
    /// A catalogue entry. Buy prices equipment with OverridePurchasePrice and uses
    /// OverrideCountInPack as the amount of currency each pack grants.
    /// </summary>
    [System.Serializable]
    public class StoreItem
    {
        public CurrencyDefinition[] OverridePurchasePrice;
        public CurrencyDefinition[] OverridePurchasePricePack;
        public uint OverrideCountInPack;
        public IStoreItemContainer Item;
    }
}
