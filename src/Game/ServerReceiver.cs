/*
 * Turns client requests into server-side game changes. Init pulls managers from the service
 * container and registers one handler per message type on NetworkServer. Each handler reads its
 * typed message, finds the player or network object through the server manager's dictionaries, and
 * then records player actions, changes the inventory or persisted profile, or sends notifications
 * through the transmitter. Some handlers find the player from the connection's own player
 * controller, while others use a netId carried in the message. A handler that changes an inventory
 * usually ends with SyncInvetory so the client sees the new state. Init must run before any
 * message arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Barebones.MasterServer;
using Mirror;
using UnityEngine;

namespace Game
{
    // Сервер получает сообшения и обрабатывает их
    public class ServerReceiver : MonoBehaviour, IServerReceiver
    {
        /// <summary>
        /// Service container kept after Init, so later handlers can fetch IStoreManager,
        /// ISharesManager and the transmitter on demand; IsInitialized reports whether it has been
        /// set.
        /// </summary>
        private IServices _services;
        /// <summary>
        /// Owns the lookup tables used by every handler (Players, NetObjects, ActionObjects,
        /// MovedNetObjects) and hands out player profiles by netId.
        /// </summary>
        private IServerManager _serverManager;
        private IPlayerActionsManager _playerActionsManager;
        private IEmojiManager _emojiManager;
        private IEffectsManager _effectsManager;
        /// <summary>
        /// Sends outgoing messages, such as inventory syncs, avatar and name broadcasts, smile
        /// notifications and teleport positions.
        /// </summary>
        private IServerTransmitter _serverTransmitter;
        private IMissionsManager _missionsManager;
        /// <summary>
        /// Built in Init from the same services rather than fetched from the container, so each
        /// receiver has its own processor.
        /// </summary>
        private IDataMessagesProcessor _dataMessagesProcessor;
        /// <summary>
        /// Read once in Init from the server settings; slot machine prices are looked up in it by
        /// the item id of a buy request.
        /// </summary>
        private BonusEventsSettings _bonusEventsSettings;
        private IBonusEventsManager _bonusEventsManager;

        /// <summary>
        /// The fields must be set before the handlers are registered below, because any handler may
        /// run as soon as its message type is registered.
        /// </summary>
        void IServerReceiver.Init(IServices services)
        {
            _services = services;

            _serverManager = _services.GetService<IServerManager>();
            _playerActionsManager = _services.GetService<IPlayerActionsManager>();
            _emojiManager = _services.GetService<IEmojiManager>();
            _effectsManager = _services.GetService<IEffectsManager>();
            _serverTransmitter = _services.GetService<IServerTransmitter>();
            _missionsManager = _services.GetService<IMissionsManager>();
            _dataMessagesProcessor = new ServerDataMessagesProcessor(services);
            _bonusEventsManager = _services.GetService<IBonusEventsManager>();
            // Depends on _serverManager being resolved a few lines earlier; moving this line above
            // that assignment would dereference an unset field.
            _bonusEventsSettings = _serverManager.GetServerSettings.BonusEventsSettings;

            // Each message type is bound to exactly one handler method of this class; the bindings
            // are made only here.
            NetworkServer.RegisterHandler(MsgTypes.MoveSingle, OnMoveNetObjects);
            NetworkServer.RegisterHandler(MsgTypes.SendSmile, OnSendSmile);
            NetworkServer.RegisterHandler(MsgTypes.ChangeAvatar, OnSendChangeAvatar);
            NetworkServer.RegisterHandler(MsgTypes.CheckIn, OnCheckin);
            NetworkServer.RegisterHandler(MsgTypes.BuyItem, OnBuyItem);
            NetworkServer.RegisterHandler(MsgTypes.SellItem, OnSellItem);
            NetworkServer.RegisterHandler(MsgTypes.BotData, BotDataRequest);
            NetworkServer.RegisterHandler(MsgTypes.GetOtherPlayerSkins, OnGetOtherPlayerSkins);
            NetworkServer.RegisterHandler(MsgTypes.GetInventoryPlayer, OnGetInventoryPlayer);
            NetworkServer.RegisterHandler(MsgTypes.ChangePlayerName, OnChangePlayerName);
            NetworkServer.RegisterHandler(MsgTypes.OnRewardedVideoFinished, OnRewardedVideoFinished);
            NetworkServer.RegisterHandler(MsgTypes.TeleportToAnotherZone, OnTeleportPlayerToAnotherZone);
            NetworkServer.RegisterHandler(MsgTypes.GetPlayerSkin, OnGetPlayerSkin);
            NetworkServer.RegisterHandler(MsgTypes.OnSocialConnect, OnSocialConnect);
            NetworkServer.RegisterHandler(MsgTypes.CharacterTeleport, OnCharacterTeleport);
            NetworkServer.RegisterHandler(MsgTypes.ActionObjectData, OnActionObject);
            NetworkServer.RegisterHandler(MsgTypes.GetDataInitPlayer, OnGetDataInitPlayer);
            NetworkServer.RegisterHandler(MsgTypes.DataMessage, OnGetData);
            NetworkServer.RegisterHandler(MsgTypes.OnReteMe, OnReteMe);
        }

        /// <summary>
        /// Forwards a generic data message to the processor with the sender's connection id, the
        /// message id and its payload, with no player lookup here.
        /// </summary>
        private void OnGetData(NetworkMessage netMsg)
        {
            var msg = netMsg.ReadMessage<DataMessage>();
            _dataMessagesProcessor.ProcessMessage(netMsg.conn.connectionId, msg.Id, msg.Data);
        }

        private void OnActionObject(NetworkMessage netMsg)
        {
            var msg = netMsg.ReadMessage<ActionObjectMessage>();

            IActionObject actionObject;
            // An id with no registered action object asserts in development builds and is
            // otherwise ignored.
            _serverManager.ActionObjects.TryGetValue(msg.Id, out actionObject);
            Debug.Assert(actionObject != null);
            if (actionObject != null)
                actionObject.RequestData();
        }

        private void BotDataRequest(NetworkMessage netMsg)
        {
            var botDataMessage = netMsg.ReadMessage<BotDataMessage>();
            // Both netIds come straight from the message and are passed on without any check
            // against the sending connection.
            _serverManager.BotDataRequest(botDataMessage.PlayerNetId, botDataMessage.BotNetId);
        }

        bool IServerReceiver.IsInitialized
        {
            get
            {
                // True once Init has stored the service container; the other fields are assigned
                // in the same call.
                return _services != null;
            }
        }

        private void OnCheckin(NetworkMessage netMsg)
        {
            var msg = netMsg.ReadMessage<CheckinMessage>();

            IPlayer player;
            // The player is found from the connection's own player controller, so a check-in can
            // only be recorded for the sender itself; an unknown player is dropped silently.
            _serverManager.Players.TryGetValue(netMsg.conn.playerController.netId, out player);
            if (player!=null)
            {
                var playerAction = new PlayerActionCheckin {CheckinType = msg.CheckinType};
                _playerActionsManager.AddPlayerAction(playerAction, player);
            }
        }

        // на сервере
        // получаение от клиента сообщений об отправке смайлов другому клиенту или стационарному объекту
        private void OnSendSmile(NetworkMessage netMsg)
        {
            var msg = netMsg.ReadMessage<SmileMessage>();

            INetworkObject senderObject;
            // The sender may be a player or a bot, so it is looked up in NetObjects rather than in
            // Players.
            _serverManager.NetObjects.TryGetValue(msg.SenderNetId, out senderObject);
            // A player sender must be the connection's own player; otherwise the message is
            // dropped before any charge or notification. Senders that are not players pass this
            // check without that comparison.
            if (senderObject is IPlayer && msg.SenderNetId != netMsg.conn.playerController.netId)
                return;
            INetworkObject receiverObject;
            _serverManager.NetObjects.TryGetValue(msg.ReceiverNetId, out receiverObject);

            Debug.Assert(senderObject != null);
            // NonPlayer marks a smile aimed at a stationary action object chosen by ObjectId; the
            // receiver netId is not used in this branch.
            if (msg.NonPlayer)
            {
                // Emojis with a positive CountDefault are consumable. One unit is ejected from the
                // sender's inventory, and if the sender is not a known player or has no unit left,
                // the whole message is dropped, including the final notification.
                if (_emojiManager.GetEmoji(msg.Id).CountDefault > 0)
                {
                    IPlayer sender;
                    _serverManager.Players.TryGetValue(msg.SenderNetId, out sender);
                    if (sender == null || !_serverManager.GetPlayerProfile(sender.NetId).Inventory.EjectResource(new EmojiResource(msg.Id, 1)))
                        return;
                    // The inventory is resynced right after the unit is removed, so the client's
                    // count matches the server's.
                    _serverTransmitter.SyncInvetory(((Player)sender).connectionToClient.connectionId, _serverManager.GetPlayerProfile(sender.NetId), sender.NetId);
                }

                var playerSmilePlayerAction = new PlayerActionSendSmile {SmileId = msg.Id, ObjectId = msg.ObjectId};
                // When the sender is not a player, the cast yields null and that null is what the
                // action manager receives.
                _playerActionsManager.AddPlayerAction(playerSmilePlayerAction, senderObject as IPlayer);

                IActionObject actionObject;
                _serverManager.ActionObjects.TryGetValue(msg.ObjectId, out actionObject);
                // The smile only reaches the object if ObjectId is registered; the action and the
                // notification are sent either way.
                if (actionObject!=null)
                {
                    actionObject.ReceiveSmile(msg.Id, senderObject);
                }
            }
            else
            {   
                // Both ends must exist. If either is missing, only an error is logged, but the
                // notification after this block is still sent.
                if (receiverObject != null && senderObject != null)
                {
                    var emoji = _emojiManager.GetEmoji(msg.Id);
                    // Only player senders pay for consumable emojis; a bot sender skips this
                    // charge.
                    if (senderObject.GetNetworkObjectType == NetworkObjectTypes.Player && emoji.CountDefault > 0)
                    {
                        IPlayer sender;
                        _serverManager.Players.TryGetValue(msg.SenderNetId, out sender);
                        if (sender == null || !_serverManager.GetPlayerProfile(sender.NetId).Inventory.EjectResource(new EmojiResource(msg.Id, 1)))
                            return;
                        _serverTransmitter.SyncInvetory(((Player)sender).connectionToClient.connectionId, _serverManager.GetPlayerProfile(sender.NetId), sender.NetId);
                    }
                    // The emoji's effect is applied before any action is recorded, and only when
                    // the emoji defines one.
                    if (emoji.Effect != null)
                        _effectsManager.ProcessEffect(receiverObject, senderObject, emoji);

                    // A player sender gets a send action with Count 1 and the receiver netId. A
                    // bot sender records nothing. Any other object type throws after the charge
                    // and effect above have already happened.
                    switch (senderObject.GetNetworkObjectType)
                    {
                        case NetworkObjectTypes.Player:
                            var playerSmilePlayerAction = new PlayerActionSendSmile();
                            playerSmilePlayerAction.SmileId = msg.Id;
                            playerSmilePlayerAction.Count = 1;
                            playerSmilePlayerAction.ReceiverNetId = msg.ReceiverNetId;
                            playerSmilePlayerAction.ObjectId = msg.ObjectId;
                            Debug.Assert(senderObject is IPlayer);
                            _playerActionsManager.AddPlayerAction(playerSmilePlayerAction, (IPlayer)senderObject);
                            break;
                        case NetworkObjectTypes.Bot:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    // The receiver is handled by type: players get a receive action, bots pass the
                    // smile to their controller, and any other type throws.
                    switch (receiverObject.GetNetworkObjectType)
                    {
                        case NetworkObjectTypes.Player:
                            var receiverSmilePlayerAction = new PlayerActionReceiveSmile(msg.SenderNetId, msg.ReceiverNetId);
                            receiverSmilePlayerAction.SmileId = msg.Id;

                            // A smile sent to oneself loses its reward unless the emoji allows it.
                            // Example: sender 5 and receiver 5 with AcceptOneSelfReward false
                            // gives DiscardReward true; with sender 5 and receiver 6 the flag
                            // stays false.
                            if (msg.SenderNetId == msg.ReceiverNetId && !emoji.AcceptOneSelfReward)
                            {
                                receiverSmilePlayerAction.DiscardReward = true;
                            }

                            _playerActionsManager.AddPlayerAction(receiverSmilePlayerAction, receiverObject as Game.IPlayer);
                            break;
                        case NetworkObjectTypes.Bot:
                            // A bot without a server controller ignores the smile; otherwise its
                            // smile module gets the emoji id and the sender.
                            var botServerController = (receiverObject as INewBot).BotServerController;
                            if (botServerController == null)
                                break;

                            botServerController.SmileMod.ProcessSmile(msg.Id, msg.SenderNetId);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
                else
                {
                    Debug.LogError("Network objects not finded, with netId sender and receiver::"
                        + msg.SenderNetId + "::" + msg.ReceiverNetId);
                }
            }
            // Reached by both branches and after a failed lookup; only the early returns above
            // skip the notification.
            _serverTransmitter.SendSmileNotification(msg.SenderNetId, msg.ReceiverNetId, msg.Id, msg.ObjectId, msg.NonPlayer);
        }

        // обноление положения объектов сцены
        // записываем в словарь не клиентов, пришедшее смещение
        private void OnMoveNetObjects(NetworkMessage netMsg)
        {
            var msg = netMsg.ReadMessage<MoveSingleMessage>();

            INetworkObject netObj = null;
            // The moved object is always the connection's own player object, so a client cannot
            // report a position for another netId.
            var netId = netMsg.conn.playerController.netId;
            _serverManager.NetObjects.TryGetValue(netId, out netObj);
            if (netObj!=null)
            {
                // Player characters get their transform moved at once; other object types are only
                // recorded in the dictionary below.
                if(netObj.GetNetworkObjectType == NetworkObjectTypes.Player)
                    (netObj as ICharacter).CharacterTransform.position = msg.position;

                // The indexer adds or replaces, so only the latest position per netId is kept
                // until MovedNetObjects is consumed elsewhere.
                _serverManager.MovedNetObjects[netId] = msg.position;
            }
            else Debug.LogError("Received message network object is absent in list");
        }

        // Изменение внешнего вида клиентского перса
        // Записываем в профайл пользоватлеля и рассылаем измениня всем
        private void OnSendChangeAvatar(NetworkMessage netMsg)
        {
            // Compares the four requested equipment ids with the profile and records one
            // PutOnBodyPart action per slot that differs. For example, a new head with the other
            // slots unchanged gives exactly one action.
            var msg = netMsg.ReadMessage<ChangeAvatarMessage>();

            IPlayer player = null;

            // The player comes from the connection, and its NetId is used on the next line without
            // a null check.
            _serverManager.Players.TryGetValue(netMsg.conn.playerController.netId, out player);
            var profile = _serverManager.GetPlayerProfile(player.NetId);
            // These comparisons must run before the assignments below overwrite the profile, or no
            // slot would ever look changed.
            if (profile.EquipmentHeadId != msg.HeadId)
            {
                var playerActionPutOnBodyPartHead = new PlayerActionPutOnBodyPart
                {
                    Id = msg.HeadId
                };
                _playerActionsManager.AddPlayerAction(playerActionPutOnBodyPartHead, player);
            }
            if (profile.EquipmentBodyId != msg.BodyId)
            {
                var playerActionPutOnBodyPartBody = new PlayerActionPutOnBodyPart
                {
                    Id = msg.BodyId
                };
                _playerActionsManager.AddPlayerAction(playerActionPutOnBodyPartBody, player);
            }
            if (profile.EquipmentLegsId != msg.LegsId)
            {
                var playerActionPutOnBodyPartLegs = new PlayerActionPutOnBodyPart
                {
                    Id = msg.LegsId
                };
                _playerActionsManager.AddPlayerAction(playerActionPutOnBodyPartLegs, player);
            }
            if (profile.EquipmentVechiclesId != msg.VehicleId)
            {
                var playerActionPutOnBodyPartVehicle = new PlayerActionPutOnBodyPart
                {
                    Id = msg.VehicleId
                };
                _playerActionsManager.AddPlayerAction(playerActionPutOnBodyPartVehicle, player);
            }
            // All four slots are written even when unchanged, and then every client is told about
            // the new look.
            profile.EquipmentHeadId = msg.HeadId;
            profile.EquipmentBodyId = msg.BodyId;
            profile.EquipmentLegsId = msg.LegsId;
            profile.EquipmentVechiclesId = msg.VehicleId;
            _serverTransmitter.SendChangeAvatarPlayersNotification(player.NetId, msg.HeadId, msg.BodyId, msg.LegsId, msg.VehicleId, false);
        }

        //Продажа товара
        //Удаление эмодзи из инвентаря и начисление валюты
        private void OnSellItem(NetworkMessage netMsg)
        {
            // Sells an emoji for its sale price. Consumable emojis (CountDefault above zero) are
            // sold one unit at a time or as the whole stack when IsPack is set; emojis with
            // CountDefault zero take the third branch.
            var msg = netMsg.ReadMessage<SellItemMessage>();

            IPlayer player = null;
            _serverManager.Players.TryGetValue(netMsg.conn.playerController.netId, out player);
            var profile = _serverManager.GetPlayerProfile(player.NetId);
            var profileInventory = profile.Inventory;



            bool isAccessSell = false;

            var emoji = _emojiManager.GetEmoji(msg.IdItem);

            if (emoji.CountDefault>0)
            {
                if (!msg.IsPack)
                {
                    // The currency resource holds the new total, current balance plus price, not
                    // just the price. For example, a balance of 100 and a price of 5 give a
                    // resource of 105.
                    var count = profileInventory.GetCurrencyCount((byte)emoji.SalePrice.Currency.CurrencyType);
                    var currencyResourcePack = new CurrencyResource(emoji.SalePrice.Currency.CurrencyType,
                        emoji.SalePrice.Amount * 1 + count);
                    var emojiResourceItem = new EmojiResource(msg.IdItem, 1);
                    // Currency is granted only when the unit was actually removed from the
                    // inventory.
                    if (profileInventory.EjectResource(emojiResourceItem))
                    {
                        // After the last unit goes, the slot lookup returns null, and the emoji id
                        // is then removed from the persisted profile's emoji data when a profile
                        // exists.
                        if (profileInventory.GetSlotOnEmojiId(msg.IdItem) == null)
                            if (profile.ProfileMsf != null)
                                profile.ProfileMsf.GetProperty<ObservableDictionaryInt>(ProfileKeys.InventoryEmojiData)
                                    .Remove(msg.IdItem);

                        // The recorded Count is the configured CountInPack, not the number of
                        // units sold.
                        var playerActionEjectSmile = new PlayerActionSellEmoji
                        {
                            SmileId = emoji.Id,
                            Count = (int) emoji.CountInPack
                        };
                        _playerActionsManager.AddPlayerAction(playerActionEjectSmile, player);

                        profileInventory.AddResource(currencyResourcePack);

                        isAccessSell = true;
                    }
                }
                else
                {
                    // A pack sale sells the whole stack in the emoji's slot. Example: 3 units at
                    // price 5 with a balance of 100 give a new balance of 115.
                    var slotResource = profileInventory.GetSlotOnEmojiId(msg.IdItem);
                    var count = profileInventory.GetCurrencyCount((byte)emoji.SalePrice.Currency.CurrencyType);
                    var currencyResource = new CurrencyResource(emoji.SalePrice.Currency.CurrencyType,
                        emoji.SalePrice.Amount * slotResource.Emoji.Count + count);

                    var emojiResourcePackue = new EmojiResource(msg.IdItem, slotResource.Emoji.Count);
                    if (profileInventory.EjectResource(emojiResourcePackue))
                    {
                        var playerActionEjectSmile = new PlayerActionSellEmoji
                        {
                            SmileId = emoji.Id,
                            Count = (int) emoji.CountInPack
                        };
                        _playerActionsManager.AddPlayerAction(playerActionEjectSmile, player);

                        profileInventory.AddResource(currencyResource);
                        // The whole stack is gone, so the persisted entry is removed without
                        // checking the slot again.
                        if (profile.ProfileMsf != null)
                            profile.ProfileMsf.GetProperty<ObservableDictionaryInt>(ProfileKeys.InventoryEmojiData)
                                .Remove(msg.IdItem);

                        isAccessSell = true;
                    }
                }
            }            

            // This is a separate if rather than an else, but its condition excludes the block
            // above, so only one branch runs for a given emoji.
            if (emoji.CountDefault==0)
            {
                var currencyResourcePack = new CurrencyResource(emoji.SalePrice.Currency.CurrencyType,
                    emoji.SalePrice.Amount);
                var count = profileInventory.GetCurrencyCount((byte)emoji.SalePrice.Currency.CurrencyType);
                // Non-consumable emojis pay the sale price once: balance plus Amount.
                var currencyResource = new CurrencyResource(emoji.SalePrice.Currency.CurrencyType,
                    emoji.SalePrice.Amount + count);
                // The eject request uses a count of 0; whether it succeeds is decided by the
                // inventory.
                var emojiResourceItem = new EmojiResource(msg.IdItem, 0);
                if (profileInventory.EjectResource(emojiResourceItem))
                {
                    var playerActionEjectSmile = new PlayerActionSellEmoji
                    {
                        SmileId = emoji.Id,
                        Count = (int)emoji.CountInPack
                    };
                    _playerActionsManager.AddPlayerAction(playerActionEjectSmile, player);

                    profileInventory.AddResource(currencyResource);
                    if (profile.ProfileMsf != null)
                    {
                        Debug.Log("DELETEMSF");
                    profile.ProfileMsf.GetProperty<ObservableDictionaryInt>(ProfileKeys.InventoryEmojiData).Remove(msg.IdItem);
                }
                    

                    isAccessSell = true;
                }
            }

            // Syncs only when one of the branches sold something; a failed sale sends nothing back
            // to the client.
            if (isAccessSell)
                _serverTransmitter.SyncInvetory(netMsg.conn.connectionId, _serverManager.GetPlayerProfile(player.NetId), player.NetId);
        }

        // Покупка товара
        // записываем в инвенторь пользоватля EquipmentResource
        // если есть одеваемые вещи то записываем еще и в профайл
        private void OnBuyItem(NetworkMessage netMsg)
        {
            // Dispatches a purchase in this order: by resource type, then by a nonzero MissionId,
            // then by whether StoreId is -1, which marks a bundle from the shares manager.
            var msg = netMsg.ReadMessage<BuyItemMessage>();

            IPlayer player = null;
            _serverManager.Players.TryGetValue(netMsg.conn.playerController.netId, out player);

            if (player != null)
            {
                var profile = _serverManager.GetPlayerProfile(player.NetId);
                var profileInventory = profile.Inventory;

                // Inventory slots, equipment and emojis are handled by the store chosen by
                // StoreId, with -1 passed in place of the store index.
                if (msg.Type == GameResourceTypes.SlotInventory || msg.Type == GameResourceTypes.Equipment  || msg.Type ==GameResourceTypes.Emoji)
                {
                    if (_services.GetService<IStoreManager>().GetStore(msg.StoreId).Buy(msg.IdItem, msg.Type, profileInventory,-1,msg.InAppId, msg.IsPack, msg.AllIdItemEquipments, player))
                    {
                        Debug.Log("BUY Resources");
                        _serverTransmitter.SyncInvetory(netMsg.conn.connectionId, _serverManager.GetPlayerProfile(player.NetId), player.NetId);
                    }
                    else
                    {
                        Debug.Log("NO BUY Resources");
                    }
                }
                else
                {
                    // Coin purchases go to the same store call but pass IndexInStore so the store
                    // can pick the coin offer.
                    if (msg.Type == GameResourceTypes.CoinsResource)
                    {
                        if (_services.GetService<IStoreManager>().GetStore(msg.StoreId).Buy(msg.IdItem, msg.Type, profileInventory, msg.IndexInStore, msg.InAppId,msg.IsPack, msg.AllIdItemEquipments, player))
                        {

                            Debug.Log("BUY COINS ");
                            _serverTransmitter.SyncInvetory(netMsg.conn.connectionId, _serverManager.GetPlayerProfile(player.NetId), player.NetId);
                        }
                        else
                        {
                            Debug.Log("NO Resources");
                        }
                    }
                    else
                    {
                        // For a slot machine spin, IdItem indexes the random bonus descriptions
                        // and StoreId is reused as the TimeBonusTypes value.
                        if (msg.Type == GameResourceTypes.SpinSlotMachine)
                        {
                            bool access = false;


                            byte currencyIndex;

                            // The price is checked first and ejected second, and the spin is
                            // granted only when both succeed; the currency index found by the
                            // check is not used.
                            if (profileInventory.СheckForCoins(_bonusEventsSettings.RandomBonusCollection.Descriptions[msg.IdItem].SlotPrice, out currencyIndex))
                            {
                                if (profileInventory.EjectCoins(_bonusEventsSettings.RandomBonusCollection.Descriptions[msg.IdItem].SlotPrice))
                                {
                                    access = true;
                                }
                            }

                            if (access)
                            {
                                // One spin is added. The Random bonus type then triggers a random
                                // bonus request, and any other type changes that bonus's reward.
                                _bonusEventsManager.AddRandomBonusSpins(player, (TimeBonusTypes)msg.StoreId, 1);
                                if (msg.StoreId == (int)TimeBonusTypes.Random)
                                {
                                    _bonusEventsManager.RndBonusRequest(player);
                                }
                                else
                                {
                                    _bonusEventsManager.ChangeBonusReward(player, (TimeBonusTypes)msg.StoreId);
                                }
                                _serverTransmitter.SyncInvetory(netMsg.conn.connectionId, _serverManager.GetPlayerProfile(player.NetId), player.NetId);
                            }
                            else
                            {
                                Debug.Log("NO BUY SpinSlotMachine");
                            }
                        }
                        else
                        {
                            if (msg.MissionId != 0)
                            {
                                // Skipping a mission charges the mission's SkipPrice. The skip and
                                // sync happen when the check passes, and the result of EjectCoins
                                // is not examined.
                                var currencyDescriptions = _missionsManager.MissionsCollection.Descriptions[msg.MissionId].SkipPrice;

                                byte currencyIndex;

                                if (profileInventory.СheckForCoins(currencyDescriptions.ToArray(), out currencyIndex))
                                {
                                    profileInventory.EjectCoins(currencyDescriptions.ToArray());
                                    _missionsManager.SkipMission(player, msg.MissionId);
                                    _serverTransmitter.SyncInvetory(netMsg.conn.connectionId, _serverManager.GetPlayerProfile(player.NetId), player.NetId);
                                }
                            }
                            else
                            {
                                if (msg.StoreId != -1)
                                {
                                    // Store items bought by item type: SkipMission and
                                    // SpinSlotMachine do nothing here, while ChangeName and
                                    // Observation call Buy with no item id, no resource type and
                                    // an empty in-app id, leaving the price to the store.
                                    var store = _services.GetService<IStoreManager>().GetStore(msg.StoreId);

                                    switch (msg.StoreType)
                                    {
                                        case StoreItemTypes.SkipMission:
                                            break;
                                        case StoreItemTypes.SpinSlotMachine:
                                            break;
                                        case StoreItemTypes.ChangeName:

                                            if (store.Buy(-1, GameResourceTypes.None, profileInventory, -1,"",false, msg.AllIdItemEquipments, player))
                                            {
                                                Debug.Log("BUY NAME");
                                                _serverTransmitter.SyncInvetory(netMsg.conn.connectionId, _serverManager.GetPlayerProfile(player.NetId), player.NetId);
                                            }
                                            else
                                            {
                                                Debug.Log("NO BUY NAME");
                                            }
                                            break;
                                        case StoreItemTypes.Observation:

                                            if (store.Buy(-1, GameResourceTypes.None, profileInventory, -1,"",false, msg.AllIdItemEquipments, player))
                                            {
                                                Debug.Log("BUY Observation");
                                                _serverTransmitter.SyncInvetory(netMsg.conn.connectionId, _serverManager.GetPlayerProfile(player.NetId), player.NetId);
                                            }
                                            else
                                            {
                                                Debug.Log("NO BUY Observation");
                                            }
                                            break;
                                    }
                                }
                                else
                                {
                                    bool buyAccess = false;

                                    // Bundle purchase: the shares item is picked by IndexInShares
                                    // from the message.
                                    SharesItem sharesItem = _services.GetService<ISharesManager>().GetSharesItem(msg.IndexInShares);

                                    var productInAppId = "";

                                    // If any price entry is in dollars, its InAppId is kept (the
                                    // last such entry wins) and the bundle is granted without
                                    // charging coins here.
                                    foreach (var item in sharesItem.PurchasePrice)
                                    {
                                        if (item.Currency.CurrencyType == CurrencyTypes.Dollar)
                                            productInAppId= item.InAppId;
                                    }

                                    if (productInAppId != "") {
                                        buyAccess = true;
                                    }
                                    else
                                    {
                                        byte currencyIndex;
                                        // Without a dollar price, the bundle needs enough coins
                                        // for its purchase price, and those coins are removed
                                        // before the goods are granted.
                                        if (profileInventory.СheckForCoins(sharesItem.PurchasePrice.ToArray(), out currencyIndex))
                                        {
                                            profileInventory.EjectCoins(sharesItem.PurchasePrice.ToArray());
                                            buyAccess = true;
                                        }
                                    }
                                    // Equipment granted below is both equipped on this profile and
                                    // added to the inventory, and the final ids are broadcast.
                                    var profileMsfNew = _serverManager.GetPlayerProfile(player.NetId);
                                    bool isChangeAvatarNotification = false;

                                    if (buyAccess)
                                    {
                                        // Each present skin part is equipped and stored; when
                                        // several skins fill the same slot, the last one stays
                                        // equipped.
                                        foreach (var skin in sharesItem.Skins)
                                        {
                                            if (skin.body != null)
                                            {
                                                isChangeAvatarNotification = true;
                                                profileMsfNew.EquipmentBodyId = skin.body.Id;
                                                var equipmentResource = new EquipmentResource(EquipmentTypes.Body, skin.body.Id);
                                                profileInventory.AddResource(equipmentResource);
                                            }
                                            if (skin.head != null)
                                            {
                                                isChangeAvatarNotification = true;
                                                profileMsfNew.EquipmentHeadId = skin.head.Id;
                                                var equipmentResource = new EquipmentResource(EquipmentTypes.Head, skin.head.Id);
                                                profileInventory.AddResource(equipmentResource);
                                            }
                                            if (skin.legs != null)
                                            {
                                                isChangeAvatarNotification = true;
                                                profileMsfNew.EquipmentLegsId = skin.legs.Id;
                                                var equipmentResource = new EquipmentResource(EquipmentTypes.Legs, skin.legs.Id);
                                                profileInventory.AddResource(equipmentResource);
                                            }
                                        }

                                        foreach (var vehicle in sharesItem.Vehicles)
                                        {

                                            if(vehicle.vehicle != null)
                                            {
                                                isChangeAvatarNotification = true;
                                                profileMsfNew.EquipmentVechiclesId = vehicle.vehicle.Id;
                                                // Vehicles are stored with EquipmentTypes.Hover and
                                                // equipped in the vehicle slot.
                                                var equipmentResource = new EquipmentResource(EquipmentTypes.Hover, vehicle.vehicle.Id);
                                                profileInventory.AddResource(equipmentResource);
                                            }
                                        }

                                        foreach (var emoji in sharesItem.Emojis)
                                        {
                                            // An existing slot for the emoji grows by the bundle
                                            // count; otherwise a free slot is used, or a new slot
                                            // when none is free.
                                            var slot = profileInventory.GetSlotOnEmojiId(emoji.emoji.Id);

                                            if (slot != null)
                                            {
                                                slot.Emoji.Count += emoji.count ;
                                            }
                                            else
                                            {
                                                slot = profileInventory.GetFreeSlot();
                                                if (slot == null)
                                                    slot = new SlotInventoryResource();

                                                slot.Emoji = new EmojiResource(emoji.emoji.Id, emoji.count);
                                            }
                                            // The stack is capped at the emoji's CountMax.
                                            // Example: 8 held plus 5 from the bundle gives 13,
                                            // which is cut to a maximum of 10.
                                            if (slot.Emoji.Count > emoji.emoji.CountMax)
                                                slot.Emoji.Count = (int)emoji.emoji.CountMax;

                                            profileInventory.AddResource(slot);
                                        }
                                        foreach (var coin in sharesItem.Coins)
                                        {
                                            if (coin.coins == null)
                                                continue;
                                            // Coins with no currency are skipped; the rest are
                                            // added as a new total of bundle count plus current
                                            // balance.
                                            var count = profileInventory.GetCurrencyCount((byte)coin.coins.CurrencyType);
                                            var currencyResource = new CurrencyResource(coin.coins.CurrencyType, coin.count + count);
                                            profileInventory.AddResource(currencyResource);
                                        }


                                        // The inventory is synced first, and the avatar broadcast
                                        // follows only when some equipment was granted.
                                        _serverTransmitter.SyncInvetory(netMsg.conn.connectionId, _serverManager.GetPlayerProfile(player.NetId), player.NetId);
                                        if (isChangeAvatarNotification)
                                            _serverTransmitter.SendChangeAvatarPlayersNotification(player.NetId,
                                                profileMsfNew.EquipmentHeadId, profileMsfNew.EquipmentBodyId, profileMsfNew.EquipmentLegsId, profileMsfNew.EquipmentVechiclesId, false);
                                    }
                                }

                            }

                        }
                    }
                }
            }
        }

        // Получение данных о внешном виде всех игроков(клиентов)
        private void OnGetOtherPlayerSkins(NetworkMessage netMsg)
        {
            // Sends the skins of all other players to the requesting connection only.
            _serverTransmitter.SendOtherPlayerSkins(netMsg.conn.connectionId);
        }

        /// <summary>
        /// Отправка данных иницилизации клиенту
        /// </summary>
        public void OnGetDataInitPlayer(NetworkMessage netMsg)
        {
            var msg = netMsg.ReadMessage<GetDataInitPlayerMessage>();

            IPlayer player = null;

            // The player comes from the netId in the message, not from the connection, and the
            // data goes back to the requesting connection.
            _serverManager.Players.TryGetValue(msg.PlayerNetId, out player);

            if (player != null)
            {
                var playerProfile = _serverManager.GetPlayerProfile(player.NetId);
                _serverTransmitter.SendDataInitPlayer(netMsg.conn.connectionId, playerProfile.IdUserMsf, player.Name, playerProfile.TutrorialEnd);
                // Fetches the transmitter again from the container and also sends the shares
                // database, so the client gets bundle data along with its init data.
                _services.GetService<IServerTransmitter>().SendDataShares(netMsg.conn.connectionId, _services.GetService<ISharesManager>().GetDataDatabase());
            }
            else Debug.LogError("ERROR:: Player not finded (player id)::" + msg.PlayerNetId);
        }

        /// <summary>
        /// Отправка данных о скине игрока
        /// </summary>
        public void OnGetPlayerSkin(NetworkMessage netMsg)
        {
            var msg = netMsg.ReadMessage<GetSkinPlayerMessage>();

            IPlayer player = null;
            // Looks up the player named in the message and sends that player's stored equipment
            // through the same avatar notification used for broadcasts.
            _serverManager.Players.TryGetValue(msg.PlayerNetId, out player);

            if (player != null)
            {
                var playerProfile = _serverManager.GetPlayerProfile(player.NetId);
                _serverTransmitter.SendChangeAvatarPlayersNotification(player.NetId,
                    playerProfile.EquipmentHeadId, playerProfile.EquipmentBodyId, playerProfile.EquipmentLegsId, playerProfile.EquipmentVechiclesId, false);
            }
            else Debug.LogError("ERROR:: Player not finded (player id)::" + msg.PlayerNetId);
        }

        /// <summary>
        /// Отправка данных об инвенторе
        /// </summary>
        public void OnGetInventoryPlayer(NetworkMessage netMsg)
        {
            var msg = netMsg.ReadMessage<GetInventoryPlayerMessage>();

            IPlayer player = null;

            // Sends the inventory of the player named in the message to the requesting connection.
            _serverManager.Players.TryGetValue(msg.PlayerNetId, out player);

            if (player != null)
            {
                _serverTransmitter.SyncInvetory(netMsg.conn.connectionId, _serverManager.GetPlayerProfile(player.NetId), player.NetId);
            }
            else Debug.LogError("ERROR:: Player not finded (player id)::" + msg.PlayerNetId);
        }


        /// <summary>
        /// Смена имени
        /// </summary>
        public void OnChangePlayerName(NetworkMessage netMsg)
        {
            var msg = netMsg.ReadMessage<ChangePlayerNameMessage>();

            IPlayer player = null;

            // Only the connection's own player can be renamed. The name is set in game, in the
            // persisted profile when one exists, and then broadcast.
            _serverManager.Players.TryGetValue(netMsg.conn.playerController.netId, out player);

            if (player != null)
            {
                player.SetName(msg.PlayerName);
                var profile = _serverManager.GetPlayerProfile(player.NetId);
                if (profile.ProfileMsf != null) 
                    profile.ProfileMsf.GetProperty<ObservableString>(ProfileKeys.UserName).Set(msg.PlayerName);

                _serverTransmitter.SendChangePlayerName(player.NetId, msg.PlayerName);
            }
            else Debug.LogError("ERROR:: Player not finded (player id)::" + msg.NetId);
        }

        /// <summary>
        /// Оценка приложения
        /// </summary>
        public void OnReteMe(NetworkMessage netMsg)
        {
            var msg = netMsg.ReadMessage<OnRateMeMessage>();

            IPlayer player = null;

            // Records a rate action, stores the rating in the persisted profile and in the account
            // properties under "rateme", then updates the inventory.
            _serverManager.Players.TryGetValue(netMsg.conn.playerController.netId, out player);

            if (player != null)
            {
                var playerActionRateMe = new PlayerActionRateMe();
                _playerActionsManager.AddPlayerAction(playerActionRateMe, player);

                var profile = _serverManager.GetPlayerProfile(player.NetId);
                if (profile.ProfileMsf != null) 
                    profile.ProfileMsf.GetProperty<ObservableInt>(ProfileKeys.RateMe).Set(msg.Rating);

                // The guard tests ProfileMsf, while the write goes to UserMsf's account
                // properties.
                if (profile.ProfileMsf != null) 
                    profile.UserMsf.AccountInfo.Properties.Add("rateme", msg.Rating.ToString());

                _serverManager.GetPlayerProfile(player.NetId).Inventory.Update();
            }
            else Debug.LogError("ERROR:: Player not finded (player id)::" + msg.NetId);
        }

        /// <summary>
        /// Социальная сеть
        /// </summary>
        public void OnSocialConnect(NetworkMessage netMsg)
        {
            var msg = netMsg.ReadMessage<OnSocialConnectMessage>();

            IPlayer player = null;

            // Records a social connect action, with the social name enum stored as an int.
            _serverManager.Players.TryGetValue(netMsg.conn.playerController.netId, out player);

            if (player != null)
            {
                var playerActionSocialConnect = new PlayerActionSocialConnect()
                {
                    SocialName = (int)msg.SocialName
                };
                _playerActionsManager.AddPlayerAction(playerActionSocialConnect, player);
                var profile = _serverManager.GetPlayerProfile(player.NetId);
                // The provider property is added only when the account has no properties yet and a
                // persisted profile exists.
                if (profile.ProfileMsf != null)
                    if (profile.UserMsf.AccountInfo.Properties.Count == 0) {
                        profile.UserMsf.AccountInfo.Properties.Add("provider", "facebook");
                    }
              

                // The inventory is updated after the action is recorded.
                _serverManager.GetPlayerProfile(player.NetId).Inventory.Update();
            }
            else Debug.LogError("ERROR:: Player not finded (player id)::" + msg.NetId);
        }

        /// <summary>
        /// Награда за просмотра БРЕЙК
        /// </summary>
        private void OnRewardedVideoFinished(NetworkMessage netMsg)
        {
            var msg = netMsg.ReadMessage<OnRewardedVideoFinished>();

            IPlayer player = null;

            // The reward itself is left to the action manager; this handler only records which ad
            // placement finished.
            _serverManager.Players.TryGetValue(netMsg.conn.playerController.netId, out player);

            if (player != null)
            {
                var playerActionVideoReward = new PlayerActionVideoReward
                {
                    PlacementId = msg.PlacementId
                };
                _playerActionsManager.AddPlayerAction(playerActionVideoReward, player);
            }
            else Debug.LogError("ERROR:: Player not finded (player id)::" + msg.NetId);
        }

        /// <summary>
        /// телепердка в другую зону/ в тутуриал калокат
        /// </summary>
        private void OnTeleportPlayerToAnotherZone(NetworkMessage netMsg)
        {
            var msg = netMsg.ReadMessage<TeleportToAnotherZoneMessage>();

            IPlayer player = null;
            // The player is checked by the netId in the message, but the room player to move is
            // found from the connection.
            _serverManager.Players.TryGetValue(msg.PlayerNetId, out player);

            if (player != null)
            {
                // The GamesRoom is searched for in the scene on every call, and the room does the
                // actual zone change.
                var gamesRoom = FindObjectOfType<GamesRoom>();
                var unetMsfPlayer = gamesRoom.GetPlayer(netMsg.conn);
                Debug.Log(unetMsfPlayer + "  Teleport" + player.Name);
                gamesRoom.TeleportPlayerToAnotherZone(unetMsfPlayer, msg.ZoneName, msg.Postion, msg.WorldId);
            }
            else Debug.LogError("ERROR:: Player not finded (player id)::" + msg.PlayerNetId);
        }

        public void OnCharacterTeleport(NetworkMessage netMsg)
        {
            var msg = netMsg.ReadMessage<CharacterTeleportMessage>();

            INetworkObject netObject;
            // The object comes from the netId in the message, and there is no null check before
            // its use.
            _serverManager.NetObjects.TryGetValue(msg.NetId, out netObject);

                // Bots are teleported to a random spot by their movement controller and return
                // early, so no position is broadcast for them.
                if (msg.IsBot)
                {
                    var bot = netObject as INewBot;
                    bot.BotServerController.MovementController.TeleportRandom();
                    return;
                }

                var character = (netObject as ICharacter);
                character.TeleportTo(msg.Postion);

                // A nonzero IdTeleport also resets the user through the first ResetUserEndTutorial
                // found in the scene; for a character that is not a player, the cast passes null.
                if (msg.IdTeleport != 0)
                {
                    var resets = FindObjectsOfType<ResetUserEndTutorial>();
                    if (resets.Length > 0)
                    {
                        resets[0].ResetUser(character as Game.IPlayer);
                    }
                }
                // The requested position is sent out after the character has been moved.
                _serverTransmitter.SendTeleportPosition(msg.NetId, msg.Postion);
        }
    }
}
