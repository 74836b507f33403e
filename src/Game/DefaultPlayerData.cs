/*
 * Describes a starting player in an asset made from the DefaultPlayerData menu: the body part
 * items, the currency definitions, an inventory slot count, and slots that each pair a store item
 * container with a count.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    [CreateAssetMenu(menuName = "DefaultPlayerData",  fileName = "DefaultPlayerData Name")]
    public class DefaultPlayerData : ScriptableObject
    {
        [Header("Body Data")]
        public ItemBodyPartHead ItemHead;
        public ItemBodyPartBody ItemBody;
        public ItemBodyPartLegs ItemLegs;
        public ItemBodyPartVehicle ItemVehicle;

        [Header("Coins Data")]
        public CurrencyDefinition[] Coins;

        [Header("Inventory Data")]
        public int CountSlotInventory;

        /// <summary>
        /// The initializer means a new asset starts with an empty list, not null.
        /// </summary>
        public List<SlotData> Inventory = new List<SlotData>();

        [System.Serializable]
        public struct SlotData
        {
            public IStoreItemContainer item;
            public int count;
        }
    }
}
