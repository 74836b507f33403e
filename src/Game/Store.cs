/*
 * Buys and sells store items for a player, using a StoreDetails asset for the catalogue and moving
 * coins and resources through an IInventory. Init must run first, because it keeps the service
 * locator and fetches the player-actions and emoji managers that Buy and Sell use. Buy branches on
 * the resource type. Equipment, emoji and inventory slots are looked up by item id, currency packs
 * by container index, and every other type is charged the price of the first listed item.
 * Successful emoji, slot and currency purchases are also logged as player actions for the given
 * player. Sell handles only emoji and credits their sale price.
 */
using System;
using System.Collections.Generic;

namespace Game
{
    /// <summary>
    /// Abstract MonoBehaviour base for concrete stores. The catalogue comes from the serialized
    /// Data asset, and the services come from Init.
    /// </summary>
    public abstract class Store : UnityEngine.MonoBehaviour, IStore
    {
        /// <summary>
        /// Catalogue asset assigned in the scene or prefab. GetData asserts that its uniqueId is
        /// non-zero, and StoreManager.AddStore skips stores whose id is 0.
        /// </summary>
        public StoreDetails Data;
        /// <summary>
        /// Protected so that subclasses can replace the locator after Init, as the scene store does
        /// on the server.
        /// </summary>
        protected IServices _services;
        private IEmojiManager _emojiManager;
        private IPlayerActionsManager _playerActionsManager;

        /// <summary>
        /// Must be called before Buy or Sell. Both read the two managers cached here, and Buy logs
        /// purchases through the player-actions manager.
        /// </summary>
        public virtual void Init(IServices services)
        {
            _services = services;
            _playerActionsManager = _services.GetService<IPlayerActionsManager>();
            _emojiManager = _services.GetService<IEmojiManager>();
        }

        public StoreDetails GetData()
        {
            // The object name is the assert message, so a store whose asset still has id 0 can be
            // identified in the log.
            UnityEngine.Debug.Assert(Data.uniqueId != 0,name);
            return Data;
        }

        /// <summary>
        /// Returns true only when a purchase completes. Which arguments matter depends on type:
        /// idItem and AllIdItemEquipments for equipment, emoji and slots; indexInStore and inAppId
        /// for currency; IsPack for emoji.
        /// </summary>
        public bool Buy(int idItem, GameResourceTypes type, 
            IInventory inventory, int indexInStore, string inAppId, bool IsPack, int[] AllIdItemEquipments, IPlayer player)
        {
            var result = false;
            IStoreItem itemData;
            // Item-based purchases share one lookup by id across every container of the catalogue.
            if (type == GameResourceTypes.SlotInventory || type == GameResourceTypes.Equipment || type == GameResourceTypes.Emoji)
            {
                // GetItem returns the first matching item's data, or null when no container lists
                // the id. The null case ends at the later check and returns false.
                itemData = Data.GetItem(idItem);
                // A non-empty id list buys several equipment pieces in one call, and idItem is
                // ignored for this batch.
                if (type == GameResourceTypes.Equipment && AllIdItemEquipments.Length != 0)
                {
                    // Gets one entry per piece actually paid for and granted. Its count decides
                    // the batch result.
                    var resultAllEquipment = new List<bool>();
                    foreach (var idItemEquipments in AllIdItemEquipments)
                    {
                        itemData = Data.GetItem(idItemEquipments);
                        var reward = (ItemBodyPart) itemData;
                        var purchased = false;
                        // All four body-part cases do the same thing. Each reads the price from
                        // the catalogue entry (StoreItem) rather than the item data, then checks
                        // the balance before ejecting coins, so a piece is marked purchased only
                        // when both succeed.
                        switch (reward.EquipmentType)
                        {
                            case EquipmentTypes.Head:
                                var head = Data.GetItemOnConteiner(itemData.Id);
                                if (!inventory.СheckForCoins(head.OverridePurchasePrice, out _))
                                {
                                    purchased = false;
                                }
                                else if (inventory.EjectCoins(head.OverridePurchasePrice))
                                {
                                    purchased = true;
                                }
                                break;
                            case EquipmentTypes.Body:
                                var body = Data.GetItemOnConteiner(itemData.Id);
                                if (!inventory.СheckForCoins(body.OverridePurchasePrice, out _))
                                {
                                    purchased = false;
                                }
                                else if (inventory.EjectCoins(body.OverridePurchasePrice))
                                {
                                    purchased = true;
                                }
                                break;
                            case EquipmentTypes.Legs:
                                var legs = Data.GetItemOnConteiner(itemData.Id);
                                if (!inventory.СheckForCoins(legs.OverridePurchasePrice, out _))
                                {
                                    purchased = false;
                                }
                                else if (inventory.EjectCoins(legs.OverridePurchasePrice))
                                {
                                    purchased = true;
                                }
                                break;
                            case EquipmentTypes.Hover:
                                var hover = Data.GetItemOnConteiner(itemData.Id);
                                if (!inventory.СheckForCoins(hover.OverridePurchasePrice, out _))
                                {
                                    purchased = false;
                                }
                                else if (inventory.EjectCoins(hover.OverridePurchasePrice))
                                {
                                    purchased = true;
                                }
                                break;
                        }
                        // The resource is granted with the same equipment type as the catalogue
                        // item, keyed by its id.
                        if (purchased)
                        {
                            switch (reward.EquipmentType)
                            {
                                case EquipmentTypes.Head:
                                    var head = new EquipmentResource(EquipmentTypes.Head, itemData.Id);
                                    inventory.AddResource(head);
                                    break;
                                case EquipmentTypes.Body:
                                    var body = new EquipmentResource(EquipmentTypes.Body, itemData.Id);
                                    inventory.AddResource(body);
                                    break;
                                case EquipmentTypes.Legs:
                                    var legs = new EquipmentResource(EquipmentTypes.Legs, itemData.Id);
                                    inventory.AddResource(legs);
                                    break;
                                case EquipmentTypes.Hover:
                                    var hover = new EquipmentResource(EquipmentTypes.Hover, itemData.Id);
                                    inventory.AddResource(hover);
                                    break;
                            }
                            // Failed pieces add nothing here, so the list stays shorter than the
                            // id list.
                            resultAllEquipment.Add(true);
                        }
                    }
                    // Example: ids {5, 7, 9}, with 9 unaffordable, leave 2 entries against 3 ids.
                    // Control then falls through to the type check below and Buy returns false,
                    // while pieces 5 and 7 stay paid for and granted.
                    if (resultAllEquipment.Count == AllIdItemEquipments.Length)
                    {
                        return true;
                    }
                }
                else if (type == GameResourceTypes.Equipment && AllIdItemEquipments.Length == 0 && itemData != null)
                {
                    // Single-piece equipment purchase, with the same price check and grant as one
                    // iteration of the batch loop. It returns true as soon as the piece is
                    // granted.
                    var reward = (ItemBodyPart)itemData;
                    var purchased = false;
                    switch (reward.EquipmentType)
                    {
                        case EquipmentTypes.Head:
                            var head = Data.GetItemOnConteiner(itemData.Id);
                            if (!inventory.СheckForCoins(head.OverridePurchasePrice, out _))
                            {
                                purchased = false;
                            }
                            else if (inventory.EjectCoins(head.OverridePurchasePrice))
                            {
                                purchased = true;
                            }
                            break;
                        case EquipmentTypes.Body:
                            var body = Data.GetItemOnConteiner(itemData.Id);
                            if (!inventory.СheckForCoins(body.OverridePurchasePrice, out _))
                            {
                                purchased = false;
                            }
                            else if (inventory.EjectCoins(body.OverridePurchasePrice))
                            {
                                purchased = true;
                            }
                            break;
                        case EquipmentTypes.Legs:
                            var legs = Data.GetItemOnConteiner(itemData.Id);
                            if (!inventory.СheckForCoins(legs.OverridePurchasePrice, out _))
                            {
                                purchased = false;
                            }
                            else if (inventory.EjectCoins(legs.OverridePurchasePrice))
                            {
                                purchased = true;
                            }
                            break;
                        case EquipmentTypes.Hover:
                            var hover = Data.GetItemOnConteiner(itemData.Id);
                            if (!inventory.СheckForCoins(hover.OverridePurchasePrice, out _))
                            {
                                purchased = false;
                            }
                            else if (inventory.EjectCoins(hover.OverridePurchasePrice))
                            {
                                purchased = true;
                            }
                            break;
                    }
                    if (purchased)
                    {
                        switch (reward.EquipmentType)
                        {
                            case EquipmentTypes.Head:
                                var head = new EquipmentResource(EquipmentTypes.Head, itemData.Id);
                                inventory.AddResource(head);
                                break;
                            case EquipmentTypes.Body:
                                var body = new EquipmentResource(EquipmentTypes.Body, itemData.Id);
                                inventory.AddResource(body);
                                break;
                            case EquipmentTypes.Legs:
                                var legs = new EquipmentResource(EquipmentTypes.Legs, itemData.Id);
                                inventory.AddResource(legs);
                                break;
                            case EquipmentTypes.Hover:
                                var hover = new EquipmentResource(EquipmentTypes.Hover, itemData.Id);
                                inventory.AddResource(hover);
                                break;
                        }
                        // Only this branch and a full batch return true for equipment.
                        return true;
                    }
                }
                // Equipment reaching this point was not bought. A missing item also stops here,
                // before the cast in the switch below.
                if (itemData == null || type == GameResourceTypes.Equipment)
                {
                    return result;
                }
                // The switch uses the item's own resource type, not the requested one. A Currency
                // or Equipment item reached with type Emoji or SlotInventory lands in the default
                // case and throws.
                switch (itemData.GameResourceType)
                {
                    case GameResourceTypes.Emoji:
                    {
                        var emojiItem = (EmojiItem) itemData;

                        // An emoji whose default count is zero or less is treated as one that is
                        // not kept as a stack in the inventory.
                        var notInInventory = emojiItem.CountDefault <= 0;

                        // Null when no inventory slot holds this emoji yet. When it is not null,
                        // its emoji becomes the stack that further purchases top up.
                        var slotOnEmojiId = inventory.GetSlotOnEmojiId(emojiItem.Id);
                    
                        EmojiResource emoji = null;
                        if (slotOnEmojiId != null)
                        {
                            emoji = slotOnEmojiId.Emoji;

                            // Such an emoji that is already in a slot cannot be bought again. The
                            // inventory is refreshed and the purchase is refused without charging.
                            if (notInInventory)
                            {
                                inventory.Update();
                                return false;
                            }
                        }
                        // Looked up before the price check because every branch that creates a new
                        // stack needs it. It is null when all slots are occupied.
                        var freeSlot = inventory.GetFreeSlot();
                        
                        // Single purchase uses PurchasePrice and CountDefault. Pack purchase uses
                        // PurchasePricePack and CountInPack.
                        if (!IsPack)
                        {
                            if (!inventory.СheckForCoins(emojiItem.PurchasePrice,out _))
                            {
                                UnityEngine.Debug.LogAssertion("NO COINS");
                                return false;
                            }

                            // Reached only when no slot holds the emoji, because the slot-held
                            // case returned above.
                            if (notInInventory)
                            {
                                if (freeSlot == null)
                                {
                                    UnityEngine.Debug.LogAssertion("NO FREE SLOT");
                                    return false;
                                }

                                // If the coins cannot be ejected, the if fails, control breaks out
                                // of the switch and Buy returns false.
                                if (inventory.EjectCoins(emojiItem.PurchasePrice))
                                {                                    
                                    var action = new PlayerActionBuyEmoji
                                    {
                                        SmileId = emojiItem.Id,
                                        Count = (int)emojiItem.CountDefault
                                    };
                                    _playerActionsManager.AddPlayerAction(action, player);
                                    // The new stack starts at CountDefault and is placed directly
                                    // into the free slot. inventory.Update is called after each
                                    // change to a slot.
                                    emoji = new EmojiResource(idItem, (int)emojiItem.CountDefault);
                                    freeSlot.Emoji = emoji;
                                    inventory.Update();
                                    return true;
                                }
                            }
                            else
                            {
                                // First purchase of a stackable emoji needs a free slot. Later
                                // purchases add to the existing stack instead.
                                if (emoji == null)
                                {
                                    if (freeSlot == null)
                                    {
                                        UnityEngine.Debug.LogAssertion("NO FREE SLOT");
                                        return false;
                                    }

                                    if (inventory.EjectCoins(emojiItem.PurchasePrice))
                                    {                                                                            
                                        var action = new PlayerActionBuyEmoji
                                        {
                                            SmileId = emojiItem.Id,
                                            Count = (int)emojiItem.CountDefault
                                        };
                                        _playerActionsManager.AddPlayerAction(action, player);  
                                        
                                        emoji = new EmojiResource(idItem, (int)emojiItem.CountDefault);
                                        freeSlot.Emoji = emoji;
                                        inventory.Update();
                                        return true;
                                    }
                                }
                                else
                                {
                                    // A full stack refuses the purchase before any count changes
                                    // or coins are taken.
                                    if (emoji.Count >= emojiItem.CountMax)
                                    {
                                        return false;
                                    }
                                    // The count is raised before the coins are ejected, and it is
                                    // not restored if the ejection fails.
                                    emoji.Count += (int)emojiItem.CountDefault;

                                    // Caps the stack at CountMax. Example: count 8, default 5, max
                                    // 10. The add gives 13, the subtraction restores 8, and adding
                                    // 10 - 8 gives 10.
                                    if (emoji.Count > emojiItem.CountMax)
                                    {
                                        emoji.Count -= (int)emojiItem.CountDefault;
                                        emoji.Count += (int)(emojiItem.CountMax - emoji.Count);
                                    }
                                    // The logged action records CountDefault even when the cap
                                    // granted fewer.
                                    if (inventory.EjectCoins(emojiItem.PurchasePrice))
                                    {                                                                            
                                        var action = new PlayerActionBuyEmoji
                                        {
                                            SmileId = emojiItem.Id,
                                            Count = (int)emojiItem.CountDefault
                                        };
                                        _playerActionsManager.AddPlayerAction(action, player);  
                                        
                                        slotOnEmojiId.Emoji = emoji;
                                        inventory.Update();
                                        return true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Pack purchases check the pack price up front. Unlike single
                            // purchases, the notInInventory case is not handled separately here.
                            if (!inventory.СheckForCoins(emojiItem.PurchasePricePack,out _))
                            {
                                UnityEngine.Debug.LogAssertion("NO COINS");
                                return false;
                            }

                            // No slot holds this emoji, so a new stack is created in a free slot.
                            if (emoji == null)
                            {
                                if (freeSlot == null)
                                {
                                    UnityEngine.Debug.LogAssertion("NO FREE SLOT");
                                    return false;
                                }

                                if (inventory.EjectCoins(emojiItem.PurchasePricePack))
                                {
                                    // The new stack starts at CountInPack, clipped to CountMax.
                                    // The logged action still records the full pack size.
                                    emoji = new EmojiResource(idItem, (int)emojiItem.CountInPack);
                                    if (emoji.Count > emojiItem.CountMax)
                                    {
                                        emoji.Count = (int)emojiItem.CountMax;
                                    }                                    
                                    var action = new PlayerActionBuyEmoji
                                    {
                                        SmileId = emojiItem.Id,
                                        Count = (int)emojiItem.CountInPack
                                    };
                                    _playerActionsManager.AddPlayerAction(action, player); 
                                    
                                    freeSlot.Emoji = emoji;
                                    inventory.Update();
                                    return true;
                                }
                            }
                            else
                            {
                                // An existing stack already at or above CountMax cannot take a
                                // pack.
                                if (emoji.Count >= emojiItem.CountMax)
                                {
                                    return false;
                                }
                                // Same capping as the single purchase. Example: count 9, pack 3,
                                // max 10 gives 12, then 9, then 10.
                                emoji.Count += (int)emojiItem.CountInPack;

                                if (emoji.Count > emojiItem.CountMax)
                                {
                                    emoji.Count -= (int)emojiItem.CountInPack;
                                    emoji.Count += (int)(emojiItem.CountMax - emoji.Count);
                                }
                                if (inventory.EjectCoins(emojiItem.PurchasePricePack))
                                {                                    
                                    var action = new PlayerActionBuyEmoji
                                    {
                                        SmileId = emojiItem.Id,
                                        Count = (int)emojiItem.CountInPack
                                    };
                                    _playerActionsManager.AddPlayerAction(action, player);
                                    slotOnEmojiId.Emoji = emoji;
                                    inventory.Update();
                                    return true;
                                }
                            }
                        }
                        break;
                    }
                    // Buys one more inventory slot. The limit is checked before the price.
                    case GameResourceTypes.SlotInventory:
                        var item = (ItemSlot) itemData;
                        // Example: with MaxSlotCount 6 and six SlotInventoryResource entries, the
                        // purchase is refused without charging.
                        if (inventory.GetResources<SlotInventoryResource>().Count >= inventory.MaxSlotCount)
                        {
                            UnityEngine.Debug.LogAssertion("MAX SLOT INVENTORY");
                            return false;
                        }
                        if (!inventory.СheckForCoins(item.PurchasePrice,out _))
                        {
                            UnityEngine.Debug.LogAssertion("NO COINS");
                            return false;
                        }

                        // result is set only after the coins are ejected, so a failed ejection
                        // returns false through the break below.
                        if (inventory.EjectCoins(item.PurchasePrice))
                        {                            
                            _playerActionsManager.AddPlayerAction(new PlayerActionBuySlot(),player);
                            inventory.AddResource(new SlotInventoryResource());
                            result = true;
                        }

                        break;
                    default:
                        // Reached when the item's own resource type is neither Emoji nor
                        // SlotInventory.
                        throw new ArgumentOutOfRangeException();
                }

                return result;
            }

            // Currency packs are addressed by container index rather than item id. Every item in
            // the container is granted, and each item must be a Currency.
            if (type == GameResourceTypes.Сurrency)
            {
                // Indexes the list directly, so an out-of-range indexInStore throws.
                var storeItems = Data.ItemsConteiner[indexInStore].Items;
                var itemContainer = Data.ItemsConteiner[indexInStore];

                // With a non-empty inAppId, the items are granted without any coin check or
                // deduction.
                if (inAppId != "")
                {
                    foreach (var storeItem in storeItems)
                    {
                        // The current balance of that currency is read so that it can be added to
                        // the pack amount.
                        var countCrystal = inventory.GetCurrencyCount((byte)((Currency)storeItem.Item.Result).CurrencyType);
                        
                        // The amount passed to AddResource is the pack count plus the current
                        // balance. Example: a balance of 40 and a pack of 100 gives a resource of
                        // 140.
                        var countResourceBuy =
                            new CurrencyResource(((Currency)storeItem.Item.Result).CurrencyType,
                                (int)storeItem.OverrideCountInPack + (int)countCrystal);
                        
                        inventory.AddResource(countResourceBuy);
                        
                        _playerActionsManager.AddPlayerAction(
                            new PlayerActionBuyCoins
                            {
                                Id = ((Currency)storeItem.Item.Result).uniqueId,
                                Count = (int)storeItem.OverrideCountInPack
                            }, player);  
                    }

                    return true;
                }
                // Coin purchases check the container-level price, not the per-item override.
                if (!inventory.СheckForCoins(itemContainer.PurchasePrice,out _))
                {
                    UnityEngine.Debug.LogAssertion("NO COINS");
                    return false;
                }
                
                // Deducts each currency in the container price as its own resource.
                foreach (var purchasePrice in itemContainer.PurchasePrice)
                {
                    var tesst = new CurrencyResource(purchasePrice.Currency.CurrencyType,purchasePrice.Amount);
                    inventory.EjectResource(tesst);
                }

                // Same grant and log as the non-empty inAppId path, done after the deduction.
                foreach (var storeItem in storeItems)
                {
                    var countResource = inventory.GetCurrencyCount((byte)((Currency)storeItem.Item.Result).CurrencyType);
                        
                    var countResourceBuy =
                        new CurrencyResource(((Currency)storeItem.Item.Result).CurrencyType,
                            (int)storeItem.OverrideCountInPack + (int)countResource);
                    
                    inventory.AddResource(countResourceBuy);
                        
                    _playerActionsManager.AddPlayerAction(
                        new PlayerActionBuyCoins
                        {
                            Id = ((Currency)storeItem.Item.Result).uniqueId, Count = (int)storeItem.OverrideCountInPack
                        }, player);  
                }
                return true;
            }

            // All other types charge the first item of the first container. The requested id and
            // index are not used, and nothing is added to the inventory here.
            var priceItem = Data.ItemsConteiner[0].Items[0];

            var goldCount = 0;
            var cristalCount = 0;
            var rubinCount = 0;

            // Sums the price per currency, so repeated entries of one currency add up. Currencies
            // other than these three are ignored.
            foreach (var currencyDefinition in priceItem.OverridePurchasePrice)
            {
                if (currencyDefinition.Currency.CurrencyType == CurrencyTypes.Gold)
                {
                    goldCount += currencyDefinition.Amount;
                }
                if ((byte) currencyDefinition.Currency.CurrencyType == (byte) CurrencyTypes.Crystals)
                {
                    cristalCount += currencyDefinition.Amount;
                }
                if ((byte) currencyDefinition.Currency.CurrencyType == (byte) CurrencyTypes.Diamond)
                {
                    rubinCount += currencyDefinition.Amount;
                }
            }

            var isEnough = false;
            var countGold = inventory.GetCurrencyCount((byte) CurrencyTypes.Gold);
            var countCristal = inventory.GetCurrencyCount((byte) CurrencyTypes.Crystals);
            var countRubin = inventory.GetCurrencyCount((byte) CurrencyTypes.Diamond);
            // All three balances must cover their totals before anything is taken. Example: the
            // price Gold 50 and Diamond 2 against balances Gold 60 and Diamond 1 deducts nothing.
            if (countGold >= goldCount && countCristal >= cristalCount && countRubin >= rubinCount)
            {
                isEnough = true;
            }

            if (isEnough)
            {
                // All three currencies are ejected, including those with a zero total.
                inventory.EjectResource(new CurrencyResource(CurrencyTypes.Gold, goldCount));
                inventory.EjectResource(new CurrencyResource(CurrencyTypes.Crystals, cristalCount));
                inventory.EjectResource(new CurrencyResource(CurrencyTypes.Diamond, rubinCount));
                return true;
            }
            // result is still false here.
            return result;
        }

        /// <summary>
        /// Only emoji can be sold. Any other type returns false.
        /// </summary>
        public bool Sell(int idItem, GameResourceTypes type, IInventory inventory)
        {
            if (type == GameResourceTypes.Emoji)
            {
                // Gives the emoji definition whose SalePrice is credited.
                var emoji = _emojiManager.GetEmoji(idItem);

                var slotInventoryResources = inventory.GetResources<SlotInventoryResource>();

                EmojiResource emojiResource = null;
                // Scans every slot. If several slots hold the same emoji, the last one found is
                // used.
                foreach (var slotInventoryResource in slotInventoryResources)
                {
                    if (slotInventoryResource.Emoji != null)
                        if (slotInventoryResource.Emoji.ItemId == idItem)
                        {
                            emojiResource = slotInventoryResource.Emoji;
                        }
                }

                if (emojiResource != null)
                {
                    // A sale happens only when the held count is exactly zero. Any other count
                    // returns false.
                    if (emojiResource.Count == 0)
                    {
                        var currencyResourceSell =
                            new CurrencyResource(emoji.SalePrice.Currency.CurrencyType, emoji.SalePrice.Amount);
                        var countResource = inventory.GetCurrencyCount((byte)emoji.SalePrice.Currency.CurrencyType);
                        // As in currency purchases, the amount passed to AddResource is the sale
                        // amount plus the current balance of that currency.
                        var countResourceSale =
                            new CurrencyResource(emoji.SalePrice.Currency.CurrencyType, emoji.SalePrice.Amount + (int)countResource);

                        // The eject request is keyed by item id with a zero count. The sale is
                        // credited only if the ejection succeeds.
                        var saleResourceRemove = new EmojiResource(idItem, 0);
                        
                        if (inventory.EjectResource(saleResourceRemove))
                        {
                            inventory.AddResource(countResourceSale);
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
