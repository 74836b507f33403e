/*
 * A slot-based inventory: resources are added, ejected, counted and checked, free or emoji slots
 * are fetched, and coins are checked and ejected against prices given in three forms. OnChange
 * lets listeners react, and MaxSlotCount can be set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public interface IInventory
    {
        int MaxSlotCount { get; set; }
        event Action OnChange;
        void AddResource(GameResource gameResource);
        bool EjectResource(GameResource gameResource);
        bool ContainsResource(GameResource gameResource);
        int GetCountResource(GameResource gameResource);
        SlotInventoryResource GetFreeSlot();
        SlotInventoryResource GetSlotOnEmojiId(int emojiId);
        void DeleteAll();
        int GetCurrencyCount(int currencyId);
        /// <summary>
        /// Every СheckForCoins overload returns a bool and also writes a byte storeType through
        /// out, so callers must supply a variable even when they need only the bool.
        /// </summary>
        bool СheckForCoins(CurrencyDefinition[] price, out byte storeType);
        bool СheckForCoins(CurrencyResource[] price, out byte storeType);
        bool СheckForCoins(Vector2Int[] price, out byte storeType);
        bool EjectCoins(CurrencyDefinition[] price);
        bool EjectCoins(Vector2Int[] price);
        List<T> GetResources<T>() where T : class;
        string GetAllCoins();
        int GetResourceCount(int id);
        void Update();
        int CountEmoji { get; }
    }
}
