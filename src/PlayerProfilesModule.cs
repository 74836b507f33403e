/*
 * Builds the template for new player profiles on the master server from a serialized default-data
 * asset. Initialize turns the asset's coins, inventory items and four equipped items into integer
 * dictionaries once, then installs a factory on ProfilesModule that wraps those dictionaries in
 * observable properties for each new profile. CreateProfileInServer builds a profile with the same
 * keys but empty or zero values, so that stored values can be loaded into it. ProfileKeys holds
 * the short property keys that both paths use.
 */
using System;
using System.Collections.Generic;
using Barebones.MasterServer;
using Barebones.Networking;
using Game;
using UnityEngine;

public class PlayerProfilesModule : ServerModuleBehaviour
{
    /// <summary>
    /// Supplies the starting coins, inventory list, slot count and the head, body, leg and vehicle
    /// items that every factory-made profile starts with.
    /// </summary>
    [SerializeField]
    DefaultPlayerData _defaultPlayerData;

    private void Awake()
    {
        // Optional, so the module can start without ProfilesModule; Initialize checks for that
        // case.
        AddOptionalDependency<ProfilesModule>();
    }

    public override void Initialize(IServer server)
    {
        base.Initialize(server);

        var profiles = server.GetModule<ProfilesModule>();
        // Without a ProfilesModule no factory is installed and the default data is never read.
        if (profiles == null)
            return;
        
        // All three dictionaries map ints to ints: currency type to amount, emoji Id to count, and
        // equipment item Id to equipment type.
        var inventorycurrencyData = new Dictionary<int, int> ();
        var inventoryEmojiData = new Dictionary<int, int> ();
        var inventoryequipmentData = new Dictionary<int, int> ();

            foreach (var currencyDefinition in _defaultPlayerData.Coins)
            {
                // Add throws if two coin entries share a currency type.
                inventorycurrencyData.Add((int) currencyDefinition.Currency.CurrencyType, currencyDefinition.Amount);
            }

            for (int i = 0; i < _defaultPlayerData.Inventory.Count; i++)
            {
                var data = _defaultPlayerData.Inventory[i];

                // Only equipment and emoji resources are accepted; the cast on each branch assumes
                // the resource object really is ItemBodyPart or EmojiItem.
                switch (data.item.Result.GameResourceType)
                {
                    case GameResourceTypes.Equipment:
                        // Equipment is stored as item Id to equipment type, as the zone reads it.
                        inventoryequipmentData.Add(((ItemBodyPart) data.item.Result).Id,
                            (int) ((ItemBodyPart) data.item.Result).EquipmentType);
                        break;
                    case GameResourceTypes.Emoji:
                        inventoryEmojiData.Add(((EmojiItem) data.item.Result).Id, data.count);
                        break;
                    default:
                        // Any other resource type in the default inventory stops Initialize with
                        // this exception, so no factory is installed.
                        throw new ArgumentOutOfRangeException();
                }
            }

            // Slot to item Id, e.g. Head maps to ItemHead.Id; this dictionary becomes the
            // profile's EquipmentData.
            var equipmentData =  new Dictionary<int, int>
            {
                {(int) EquipmentType.Head, _defaultPlayerData.ItemHead.Id},
                {(int) EquipmentType.Body, _defaultPlayerData.ItemBody.Id},
                {(int) EquipmentType.Leg, _defaultPlayerData.ItemLegs.Id},
                {(int) EquipmentType.Vehicle, _defaultPlayerData.ItemVehicle.Id},
            };

            foreach (var dict in equipmentData)
            {
                // Inverts each slot entry into item Id to slot, so equipped items also appear in
                // the equipment inventory; if an equipped item's Id is already there from the
                // inventory list, Add throws.
                inventoryequipmentData.Add(dict.Value, dict.Key);
            }
            
            // The dictionaries are built once here, and each call of the factory wraps those same
            // instances; the username argument names the profile and the peer argument is unused.
            profiles.ProfileFactory = ((username, peer) =>
            {
                // Each property is keyed by a ProfileKeys constant; the trailing numbers mark the
                // key values 0, 5, 6 and 8.
                return new ObservableServerProfile(username)
                {
                    new ObservableString(ProfileKeys.UserName, ""), //0
                    new ObservableDictionaryInt(ProfileKeys.EquipmentData, equipmentData),
                    new ObservableDictionaryInt(ProfileKeys.InventoryCurrencyData, inventorycurrencyData),
                    new ObservableDictionaryInt(ProfileKeys.InventoryEmojiData, inventoryEmojiData),
                    new ObservableDictionaryInt(ProfileKeys.InventoryEquipmentData, inventoryequipmentData),
                    new ObservableInt(ProfileKeys.SlotInventoryCount, _defaultPlayerData.CountSlotInventory), // 5
                    new ObservableString(ProfileKeys.MissionsData, ""), //6
                    new ObservableInt(ProfileKeys.EndTutorial, 0),
                    new ObservableString(ProfileKeys.BonusEvents, ""), //8
                    new ObservableInt(ProfileKeys.RateMe, 0)
                };
            });

            Logs.Warn("Created Demo profile factory");
    }

    /// <summary>
    /// Gives the same ten keys as the factory, but with fresh empty dictionaries and zero or empty
    /// values, so it can act as a blank container to fill from storage.
    /// </summary>
    public static ObservableServerProfile CreateProfileInServer(string username, IPeer peer)
    {
        return new ObservableServerProfile(username, peer)
        {
            new ObservableString(ProfileKeys.UserName, ""), //0
            new ObservableDictionaryInt(ProfileKeys.EquipmentData, new Dictionary<int, int>()),
            new ObservableDictionaryInt(ProfileKeys.InventoryCurrencyData, new Dictionary<int, int>()),
            new ObservableDictionaryInt(ProfileKeys.InventoryEmojiData, new Dictionary<int, int>()),
            new ObservableDictionaryInt(ProfileKeys.InventoryEquipmentData, new Dictionary<int, int>()),
            new ObservableInt(ProfileKeys.SlotInventoryCount, 0), // 5
            new ObservableString(ProfileKeys.MissionsData, ""), //6
            new ObservableInt(ProfileKeys.EndTutorial, 0),
            new ObservableString(ProfileKeys.BonusEvents, ""), //8
            new ObservableInt(ProfileKeys.RateMe, 0)
        };
    }

    public static ObservableServerProfile CreateProfileInServer(string username)
    {
        // Passes a null peer, for profiles built without a connection.
        return CreateProfileInServer(username, null);
    }
}

/// <summary>
/// Keys 0 to 9 identify profile properties; the Mongo data dictionary in ProfileConvert uses the
/// same short numbers.
/// </summary>
public class ProfileKeys
{
    public const short UserName = 0;
    public const short EquipmentData = 1;
    public const short InventoryCurrencyData = 2;
    public const short InventoryEmojiData = 3;
    public const short InventoryEquipmentData = 4;
    public const short SlotInventoryCount = 5;
    public const short MissionsData = 6;
    public const short EndTutorial = 7;
    public const short BonusEvents = 8;
    public const short RateMe = 9;
}
