/*
 * Holds one player's resources in a single list of mixed resource objects and answers lookups,
 * deductions and price checks over it. Every lookup goes through GetResources, which filters the
 * list by runtime type and returns the live objects, so changing an element's Count or Emoji
 * changes the inventory itself. Currency is kept as one entry per type, equipment as one entry per
 * item id, and inventory slots up to MaxSlotCount. Changes made by AddResource and EjectResource
 * raise OnChange. The profile passed to the constructor must already expose its services, because
 * the currency manager is fetched from them at construction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class Inventory : IInventory
    {
        public Inventory(IPlayerProfile profile)
        {
            _playerProfile = profile;
            // The currency manager is resolved once here and is used only by GetResourceCount to
            // map an id to a currency type; the profile's Services must already be set when the
            // inventory is built.
            currencyManager = _playerProfile.Services.GetService<ICurrencyManager>();
        }

        /// <summary>
        /// Single store for every resource kind; insertion order is kept and decides which entry a
        /// lookup finds first.
        /// </summary>
        private List<GameResource> _playerResources = new List<GameResource>() { };
        public IPlayerProfile _playerProfile;
        /// <summary>
        /// Caps only the number of SlotInventoryResource entries, and is checked only when a new
        /// slot would be appended.
        /// </summary>
        private int _maxCountItems = 50;
        private ICurrencyManager currencyManager;
        /// <summary>
        /// Raised after changes made by AddResource and EjectResource and by Update; DeleteAll
        /// empties the list without raising it.
        /// </summary>
        public event Action OnChange;

        /// <summary>
        /// A new cap affects later additions only; slots already above a lowered cap stay.
        /// </summary>
        int IInventory.MaxSlotCount
        {
            get { return _maxCountItems; }
            set { _maxCountItems = value; }
        }

        /// <summary>
        /// Builds "Type:Count," for every currency except Dollar, in list order, and leaves a
        /// trailing comma: an inventory holding only Like at 5 gives "Like:5,", and an inventory
        /// with no currencies gives an empty string.
        /// </summary>
        string IInventory.GetAllCoins()
        {
            string resourceConvert = "";
            List<CurrencyResource> listResources = GetResources<CurrencyResource>();
            for (int i = 0; i < listResources.Count; i++)
            {
                if (listResources[i].CurrencyType != CurrencyTypes.Dollar)
                {
                    resourceConvert += String.Format("{0}:{1},", listResources[i].CurrencyType.ToString(), listResources[i].Count);
                }
           
            }
            return resourceConvert;
        }

        /// <summary>
        /// Dispatches on ResourceType and casts the argument to the matching subclass; the
        /// Debug.Assert checks run only in development builds.
        /// </summary>
        void IInventory.AddResource(GameResource gameResource)
        {
            switch (gameResource.ResourceType)
            {
                case GameResourceTypes.Сurrency:
                    CurrencyResource currencyRes = gameResource as CurrencyResource;
                    Debug.Assert(currencyRes != null);
                    List<CurrencyResource> resultCurrency = GetResources<CurrencyResource>();
                    for (int i = 0; i < resultCurrency.Count; i++)
                    {
                        // An existing entry of the same currency has its count replaced by the
                        // incoming count, not added to: holding 10 Like and adding 3 Like leaves
                        // 3.
                        if (resultCurrency[i].CurrencyType == currencyRes.CurrencyType)
                        {
                            resultCurrency[i].Count = currencyRes.Count;
                            if (OnChange != null)
                            {
                                OnChange.Invoke();
                            }
                            return;
                        }
                    }
                    // A currency not yet held is stored as a new CurrencyResource built from the
                    // argument's type and count.
                    _playerResources.Add(new CurrencyResource(currencyRes.CurrencyType, currencyRes.Count));
                    if (OnChange != null)
                    {
                        OnChange.Invoke();
                    }
                    break;
                case GameResourceTypes.Equipment:
                    EquipmentResource equipmentResource = gameResource as EquipmentResource;
                    Debug.Assert(equipmentResource != null);
                    List<EquipmentResource> resultEquipment = GetResources<EquipmentResource>();
                    for (int i = 0; i < resultEquipment.Count; i++)
                    {
                        // An item id that is already held is ignored without raising OnChange, so
                        // equipment stays at one entry per id.
                        if (resultEquipment[i].ItemId == equipmentResource.ItemId)
                        {
                            return;
                        }
                    }
                    _playerResources.Add(new EquipmentResource(equipmentResource.EquipmentType, equipmentResource.ItemId));
                    if (OnChange != null)
                    {
                        OnChange.Invoke();
                    }
                    break;
                case GameResourceTypes.SlotInventory:
                    SlotInventoryResource slotInventoryRes = gameResource as SlotInventoryResource;
                    Debug.Assert(slotInventoryRes != null);
                    List<SlotInventoryResource> resultSlotsInventory = GetResources<SlotInventoryResource>();
                    for (int i = 0; i < resultSlotsInventory.Count; i++)
                    {
                        // A slot with the same Order takes the incoming emoji, null included, and
                        // null empties the slot.
                        if (resultSlotsInventory[i].Order == slotInventoryRes.Order)
                        {
                            resultSlotsInventory[i].Emoji = slotInventoryRes.Emoji;
                            if (OnChange != null)
                            {
                                OnChange.Invoke();
                            }
                            return;
                        }
                    }
                    // Once the cap is reached, a new slot is dropped silently, with no event and
                    // no error.
                    if (resultSlotsInventory.Count >= _maxCountItems) return;
                    // The new slot's order is the current slot count, not the argument's Order:
                    // with slots 0, 1 and 2 held, adding a slot with Order 7 creates slot 3.
                    _playerResources.Add(new SlotInventoryResource(resultSlotsInventory.Count, slotInventoryRes.Emoji));
                    if (OnChange != null)
                    {
                        OnChange.Invoke();
                    }

                    break;
                default:
                    // Emoji and every other type not listed here throws; emojis enter the
                    // inventory only inside slot resources.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Removes every resource of every kind at once; OnChange is not raised, so listeners see
        /// the empty state only at the next event or Update call.
        /// </summary>
        void IInventory.DeleteAll()
        {
            _playerResources.Clear();
        }

        /// <summary>
        /// Returns the first slot, in list order, whose emoji has the given item id, skipping empty
        /// slots, or null when none matches.
        /// </summary>
        SlotInventoryResource IInventory.GetSlotOnEmojiId(int emojiId)
        {

            List<SlotInventoryResource> resultSlotsInventory = GetResources<SlotInventoryResource>();
            for (int i = 0; i < resultSlotsInventory.Count; i++)
            {
                if (resultSlotsInventory[i].Emoji == null) continue;

                if (resultSlotsInventory[i].Emoji.ItemId == emojiId)
                {
                    return resultSlotsInventory[i];
                }

            }

            return null;
        }


        /// <summary>
        /// An empty slot is one whose Emoji is null; the first one in list order is returned, or
        /// null when every slot is filled or no slots exist.
        /// </summary>
        SlotInventoryResource IInventory.GetFreeSlot()
        {
            List<SlotInventoryResource> resultSlotsInventory = GetResources<SlotInventoryResource>();
            for (int i = 0; i < resultSlotsInventory.Count; i++)
            {
                if (resultSlotsInventory[i].Emoji == null) return resultSlotsInventory[i];
            }

            return null;
        }

        /// <summary>
        /// Returns -1 for anything not held and for the SlotInventory type, which has no case here.
        /// Equipment reports 1 when held, and an emoji's count is read from the slot that holds it.
        /// </summary>
        int IInventory.GetCountResource(GameResource gameResource)
        {
            int count = -1;
            switch (gameResource.ResourceType)
            {
                case GameResourceTypes.Сurrency:
                    CurrencyResource currencyRes = gameResource as CurrencyResource;

                    List<CurrencyResource> resultCurrency = GetResources<CurrencyResource>();
                    for (int i = 0; i < resultCurrency.Count; i++)
                    {
                        if (resultCurrency[i].CurrencyType == currencyRes.CurrencyType)
                        {
                            count = resultCurrency[i].Count;
                            break;
                        }
                    }

                    break;
                case GameResourceTypes.Equipment:
                    EquipmentResource equipmentRes = gameResource as EquipmentResource;
                    List<EquipmentResource> resultEquipment = GetResources<EquipmentResource>();
                    for (int i = 0; i < resultEquipment.Count; i++)
                    {
                        if (resultEquipment[i].ItemId == equipmentRes.ItemId)
                        {
                            count = 1;
                            break;
                        }
                    }
                    break;
                case GameResourceTypes.Emoji:
                    EmojiResource emojiRes = gameResource as EmojiResource;
                    List<SlotInventoryResource> resultSlotsInventory = GetResources<SlotInventoryResource>();
                    for (int i = 0; i < resultSlotsInventory.Count; i++)
                    {
                        if (resultSlotsInventory[i].Emoji == null) continue;
                        if (resultSlotsInventory[i].Emoji.ItemId == emojiRes.ItemId)
                        {
                            count = resultSlotsInventory[i].Emoji.Count;
                            break;
                        }

                    }
                    break;

            }

            return count;
        }

        /// <summary>
        /// Matches a bare id against every resource kind and does not stop early, so the last match
        /// in list order wins. A currency matches when the currency manager maps the id to its
        /// type, and equipment and slot emojis match on ItemId.
        /// </summary>
        int IInventory.GetResourceCount(int id)
        {
            int count = -1;
            for (int i = 0; i < _playerResources.Count; i++)
            {
                var resourceType = _playerResources[i].ResourceType;
                switch (resourceType)
                {
                    case GameResourceTypes.Сurrency:
                        var currencyRes = _playerResources[i] as CurrencyResource;
                        if (currencyManager.GetCurrencyTypes(id) == (byte)currencyRes.CurrencyType)
                        {
                            count = currencyRes.Count;
                        }

                        break;

                    case GameResourceTypes.Equipment:
                        var equipmentRes = _playerResources[i] as EquipmentResource;
                        if (equipmentRes.ItemId != id) continue;

                        count = 1;

                        break;
                    case GameResourceTypes.SlotInventory:
                        var slotInventoryResource = _playerResources[i] as SlotInventoryResource;
                        // Inside the switch, continue moves on to the next resource in the for
                        // loop.
                        if (slotInventoryResource.Emoji == null) continue;
                        if (slotInventoryResource.Emoji.ItemId != id) continue;

                        count = slotInventoryResource.Emoji.Count;
                        // An emoji held with count 0 is reported as 1.
                        if (count == 0)
                        {
                            count = 1;
                        }
                        break;
                }
            }

            // Only when nothing matched is the id read as a SocialNames value; a connected social
            // account reports 1, and anything else leaves -1.
            if (count == -1)
            {
                if (_playerProfile.IsSocialConnect((SocialNames)id))
                {
                    count = 1;
                }
            }

            return count;
        }

        /// <summary>
        /// Currency always reports false here, whatever its balance, and SlotInventory and other
        /// types throw; equipment and emoji are matched by ItemId, the latter only in occupied
        /// slots.
        /// </summary>
        bool IInventory.ContainsResource(GameResource gameResource)
        {
            switch (gameResource.ResourceType)
            {
                case GameResourceTypes.Сurrency:
                    return false;
                case GameResourceTypes.Equipment:
                    EquipmentResource equipmentRes = gameResource as EquipmentResource;
                    Debug.Assert(equipmentRes != null);
                    List<EquipmentResource> resultEquipment = GetResources<EquipmentResource>();
                    for (int i = 0; i < resultEquipment.Count; i++)
                    {
                        if (resultEquipment[i].ItemId == equipmentRes.ItemId)
                        {
                            return true;
                        }
                    }
                    return false;

                case GameResourceTypes.Emoji:
                    EmojiResource emojiRes = gameResource as EmojiResource;
                    Debug.Assert(emojiRes != null);
                    List<SlotInventoryResource> resultEmoji = GetResources<SlotInventoryResource>();
                    for (int i = 0; i < resultEmoji.Count; i++)
                    {
                        if (resultEmoji[i].Emoji == null) continue;
                        if (resultEmoji[i].Emoji.ItemId == emojiRes.ItemId)
                        {
                            return true;
                        }
                    }
                    return false;


                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Deducts a resource and reports whether a matching entry was found, not whether the full
        /// amount was there to take.
        /// </summary>
        bool IInventory.EjectResource(GameResource gameResource)
        {
            switch (gameResource.ResourceType)
            {
                case GameResourceTypes.Сurrency:
                    CurrencyResource currencyRes = gameResource as CurrencyResource;
                    Debug.Assert(currencyRes != null);
                    List<CurrencyResource> resultCurrency = GetResources<CurrencyResource>();
                    for (int i = 0; i < resultCurrency.Count; i++)
                    {
                        if (resultCurrency[i].CurrencyType == currencyRes.CurrencyType)
                        {
                            // Like is subtracted with no floor, so holding 5 and ejecting 8 leaves
                            // -3.
                            if (resultCurrency[i].CurrencyType == CurrencyTypes.Like)
                            {

                                resultCurrency[i].Count -= currencyRes.Count;
                                if (OnChange != null)
                                {
                                    OnChange.Invoke();
                                }
                                return true;
                            }
                            else
                            {
                                // Other currencies stop at zero: holding 5 and ejecting 8 leaves
                                // 0, and the call still returns true.
                                if (resultCurrency[i].Count - currencyRes.Count <= 0)
                                {
                                    resultCurrency[i].Count = 0;
                                    if (OnChange != null)
                                    {
                                        OnChange.Invoke();
                                    }
                                    return true;
                                }
                                resultCurrency[i].Count -= currencyRes.Count;
                            }
                            if (OnChange != null)
                            {
                                OnChange.Invoke();
                            }
                            return true;
                        }
                    }
                    return false;
                case GameResourceTypes.Equipment:
                    // Equipment can't be ejected, so this case always reports false.
                    return false;
                case GameResourceTypes.Emoji:
                    EmojiResource emojiRes = gameResource as EmojiResource;
                    Debug.Assert(emojiRes != null);
                    List<SlotInventoryResource> resultEmoji = GetResources<SlotInventoryResource>();
                    for (int i = 0; i < resultEmoji.Count; i++)
                    {
                        if (resultEmoji[i].Emoji == null) continue;
                        if (resultEmoji[i].Emoji.ItemId == emojiRes.ItemId)
                        {
                            // When the slot holds enough, its count drops, and reaching exactly
                            // zero empties the slot and removes the item id from profile property
                            // 3 when an online profile is attached. Holding 4 and ejecting 4
                            // empties the slot; holding 4 and ejecting 1 leaves 3.
                            if (resultEmoji[i].Emoji.Count >= emojiRes.Count)
                            {
                                resultEmoji[i].Emoji.Count -= emojiRes.Count;
                                if (resultEmoji[i].Emoji.Count == 0)
                                {
                                    if (_playerProfile.ProfileMsf != null)
                                    {
                                        _playerProfile.ProfileMsf.GetProperty<Barebones.MasterServer.ObservableDictionaryInt>(3).Remove(resultEmoji[i].Emoji.ItemId);
                                    }
                                    resultEmoji[i].Emoji = null;
                                }

                                if (OnChange != null)
                                {
                                    OnChange.Invoke();
                                }
                                return true;
                            }
                            else
                            {
                                // Asking for more than the slot holds empties it entirely and
                                // still returns true: holding 2 and ejecting 3 clears the slot.
                                if (_playerProfile.ProfileMsf != null)
                                {
                                    _playerProfile.ProfileMsf.GetProperty<Barebones.MasterServer.ObservableDictionaryInt>(3).Remove(resultEmoji[i].Emoji.ItemId);
                                }
                                resultEmoji[i].Emoji = null;
                                if (OnChange != null)
                                {
                                    OnChange.Invoke();
                                }
                                return true;
                            }

                        }
                    }
                    // No occupied slot holds that emoji.
                    return false;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Matches on the currency's byte value and returns 0, not -1, when that currency isn't
        /// held.
        /// </summary>
        int IInventory.GetCurrencyCount(int currencyId)
        {
            List<CurrencyResource> resultCurrency = GetResources<CurrencyResource>();
            for (int i = 0; i < resultCurrency.Count; i++)
            {
                if ((byte)resultCurrency[i].CurrencyType == currencyId)
                {
                    return resultCurrency[i].Count;
                }
            }

            return 0;
        }

        /// <summary>
        /// Each price entry is ejected in turn, and true comes back only when every entry found its
        /// currency. Entries that succeeded stay deducted even when a later one fails, and because
        /// EjectResource clamps instead of refusing, a balance below the price still counts as
        /// success here.
        /// </summary>
        bool IInventory.EjectCoins(CurrencyDefinition[] price)
        {
            int count = price.Length;
            foreach (var cur in price)
            {
                if ((this as IInventory).EjectResource(new CurrencyResource(cur.Currency.CurrencyType, cur.Amount)))
                {
                    count -= 1;
                }
            }

            if (count == 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Works like the overload above, with each Vector2Int turned into a CurrencyResource
        /// through its (x, y) constructor.
        /// </summary>
        bool IInventory.EjectCoins(Vector2Int[] price)
        {
            int count = price.Length;
            foreach (var cur in price)
            {
                if ((this as IInventory).EjectResource(new CurrencyResource(cur.x, cur.y)))
                {
                    count -= 1;
                }
            }

            if (count == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Fills priceDict with 0 for every non-Dollar currency, then overlays the price. It
        /// returns true only when each currency covers its price. storeType reports the first
        /// short currency, or stays 255.
        /// </summary>
        bool IInventory.СheckForCoins(Vector2Int[] price, out byte storeType)
        {
            // resultCurrency maps each held non-Dollar currency to its balance; Add would throw on
            // a duplicate key, and AddResource, the only place entries are added, keeps one entry
            // per currency type.
            System.Collections.Hashtable resultCurrency = new System.Collections.Hashtable();
            System.Collections.Hashtable priceDict = new System.Collections.Hashtable();
            storeType = 255;
            foreach (var useCurrencyType in Enum.GetValues(typeof(CurrencyTypes)))
            {
                if ((CurrencyTypes)useCurrencyType != CurrencyTypes.Dollar)
                {
                    priceDict.Add(useCurrencyType, 0);
                }
            }

            List<CurrencyResource> listInventory = GetResources<CurrencyResource>();
            for (int i = 0; i < listInventory.Count; i++)
            {
                if (listInventory[i].CurrencyType != CurrencyTypes.Dollar)
                {
                    resultCurrency.Add(listInventory[i].CurrencyType, listInventory[i].Count);
                }
            }

            foreach (var currency in price)
            {
                // Price entries in Dollar are ignored, because only the keys seeded above are
                // updated; a later entry for the same currency overwrites an earlier one.
                CurrencyResource resPrice = new CurrencyResource(currency.x, currency.y);

                if (priceDict.ContainsKey(resPrice.CurrencyType))
                {
                    priceDict[resPrice.CurrencyType] = resPrice.Count;
                }

            }

            // The count starts at the number of currency types and drops for each one covered;
            // a currency missing from the inventory counts as a balance of 0.
            int count = priceDict.Count;
            // The Hashtable is visited in its own order, not in enum order, so when several
            // currencies are short it is that order that picks storeType. For example, holding 10
            // Like against a price of 15 Like stops here with storeType set to Like's byte value
            // and returns false.
            foreach (System.Collections.DictionaryEntry item in priceDict)
            {
                if ((resultCurrency.ContainsKey(item.Key) ? (int)resultCurrency[item.Key] : 0) >= (int)item.Value)
                {
                    --count;
                }
                else
                {
                    storeType = (byte)((CurrencyTypes)item.Key);
                    break;
                }
            }

            if (count == 0)
            {
                return true;
            }


            return false;
        }

        /// <summary>
        /// Same check as the Vector2Int overload, with each price entry read directly as a currency
        /// type and count.
        /// </summary>
        bool IInventory.СheckForCoins(CurrencyResource[] price, out byte storeType)
        {
            System.Collections.Hashtable resultCurrency = new System.Collections.Hashtable();
            System.Collections.Hashtable priceDict = new System.Collections.Hashtable();
            storeType = 255;
            foreach (var useCurrencyType in Enum.GetValues(typeof(CurrencyTypes)))
            {
                if ((CurrencyTypes)useCurrencyType != CurrencyTypes.Dollar)
                {
                    priceDict.Add(useCurrencyType, 0);
                }
            }

            List<CurrencyResource> listInventory = GetResources<CurrencyResource>();
            for (int i = 0; i < listInventory.Count; i++)
            {
                if (listInventory[i].CurrencyType != CurrencyTypes.Dollar)
                {
                    resultCurrency.Add(listInventory[i].CurrencyType, listInventory[i].Count);
                }
            }

            foreach (var currency in price)
            {
                if (priceDict.ContainsKey(currency.CurrencyType))
                {
                    priceDict[currency.CurrencyType] = currency.Count;
                }

            }

            int count = priceDict.Count;
            foreach (System.Collections.DictionaryEntry item in priceDict)
            {
                if ((resultCurrency.ContainsKey(item.Key) ? (int)resultCurrency[item.Key] : 0) >= (int)item.Value)
                {
                    --count;
                }
                else
                {
                    storeType = (byte)((CurrencyTypes)item.Key);
                    break;
                }
            }

            if (count == 0)
            {
                return true;
            }


            return false;
        }

        /// <summary>
        /// Same check again, reading each CurrencyDefinition's Currency.CurrencyType and Amount.
        /// </summary>
        bool IInventory.СheckForCoins(CurrencyDefinition[] price, out byte storeType)
        {
            System.Collections.Hashtable resultCurrency = new System.Collections.Hashtable();
            System.Collections.Hashtable priceDict = new System.Collections.Hashtable();
            storeType = 255;
            foreach (CurrencyTypes useCurrencyType in Enum.GetValues(typeof(CurrencyTypes)))
            {
                if (useCurrencyType != CurrencyTypes.Dollar)
                {
                    priceDict.Add(useCurrencyType, 0);
                }
            }

            List<CurrencyResource> listInventory = GetResources<CurrencyResource>();
            for (int i = 0; i < listInventory.Count; i++)
            {
                if (listInventory[i].CurrencyType != CurrencyTypes.Dollar)
                {
                    resultCurrency.Add(listInventory[i].CurrencyType, listInventory[i].Count);
                }
            }

            foreach (var currency in price)
            {
                if (priceDict.ContainsKey(currency.Currency.CurrencyType))
                {
                    priceDict[currency.Currency.CurrencyType] = currency.Amount;
                }

            }

            int count = priceDict.Count;
            foreach (System.Collections.DictionaryEntry item in priceDict)
            {
                if ((resultCurrency.ContainsKey(item.Key) ? (int)resultCurrency[item.Key] : 0) >= (int)item.Value)
                {
                    --count;
                }
                else
                {
                    storeType = (byte)((CurrencyTypes)item.Key);
                    break;
                }
            }

            if (count == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns a new list on each call, but its elements are the inventory's own objects, which
        /// is how the methods above update counts and slots in place; adding to or removing from
        /// the returned list leaves the inventory unchanged.
        /// </summary>
        public List<T> GetResources<T>() where T : class
        {
            List<T> resultList = new List<T>();
            for (int i = 0; i < _playerResources.Count; i++)
            {
                if (_playerResources[i] is T)
                {
                    resultList.Add(_playerResources[i] as T);
                }
            }

            return resultList;
        }

        /// <summary>
        /// Raises OnChange with no change to the data, so listeners can be refreshed on demand.
        /// </summary>
        void IInventory.Update()
        {
            if (OnChange != null)
            {
                OnChange.Invoke();
            }
        }

        /// <summary>
        /// Counts the slots that currently hold an emoji, not the sum of the emoji counts.
        /// </summary>
        int IInventory.CountEmoji
        {
            get
            {
                int emoji = 0;
                var list = GetResources<SlotInventoryResource>();
                for (int i = 0; i < list.Count; ++i)
                {
                    if (list[i].Emoji != null)
                    {
                        ++emoji;
                    }
                }
                return emoji;
            }
        }
    }
}
