using System.Collections.Generic;

namespace Game
{
    /// <summary>
    /// A store entry: the items it gives and, for packs bought as a whole, their price.
    /// </summary>
    [System.Serializable]
    public class StoreItemConteiner
    {
        public List<StoreItem> Items = new List<StoreItem>();
        public CurrencyDefinition[] PurchasePrice;
    }
}
