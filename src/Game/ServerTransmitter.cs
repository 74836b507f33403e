/*
 * Sends server state to connected clients over Mirror: each method wraps its arguments in a
 * message object and either broadcasts it with NetworkServer.SendToAll or delivers it to one
 * connection id with SendToClient. Init resolves the server manager, receiver and challenge
 * manager from the shared service registry and starts a repeating coroutine that flushes the
 * server manager's buffered object movements to all clients at a fixed rate. Several methods read
 * the server manager's NetObjects, Players and profile data, so Init must run before them.
 * SyncInvetory also writes inventory values into the player's master-server profile properties
 * before broadcasting them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Barebones.MasterServer;
using Mirror;
using UnityEngine;
using static Game.PlayerProfile;

namespace Game
{
    public class ServerTransmitter : MonoBehaviour, IServerTransmitter
    {
        /// <summary>
        /// Supplies MovementUpdateRate, the number of seconds between movement broadcasts; it is
        /// read once when the coroutine starts.
        /// </summary>
        [SerializeField] private ServerSettings _settings;

        private IServerManager _serverManager;
        private IServerReceiver _serverReceiver;
        private IChallengeManager _challengeManager;
        
        /// <summary>
        /// Set only at the end of Init, after the coroutine has been started, and exposed through
        /// IsInitialized.
        /// </summary>
        private bool _isInitialized;


        void IServerTransmitter.Init(IServices services)
        {
            _serverManager = services.GetService<IServerManager>();
            _serverReceiver = services.GetService<IServerReceiver>();
            _challengeManager = services.GetService<IChallengeManager>();

            // The coroutine belongs to this MonoBehaviour and keeps running until Unity stops it,
            // for example when the object is destroyed or deactivated.
            StartCoroutine(UpdateMovementOnClients());
            _isInitialized = true;
        }

        bool IServerTransmitter.IsInitialized => _isInitialized;

        /// <summary>
        /// Sent only to the joining connection; the endTutroial argument is copied into EndTutorial
        /// unchanged.
        /// </summary>
        void IServerTransmitter.SendDataInitPlayer(int connId, string idMsfUser, string userName, bool endTutroial)
        {
            var dataMessage = new InitDataUser
            {
                IdMsfUser = idMsfUser,
                EndTutorial = endTutroial,
                NameUser = userName
            };
            NetworkServer.SendToClient(connId, MsgTypes.GetDataInitPlayer, dataMessage);
        }
        private void SendMovementToClients()
        {
            // Keys and values of MovedNetObjects are copied into two parallel arrays, so netIds[i]
            // and positions[i] describe the same object; a tick with no movement still broadcasts
            // a message with empty arrays.
            var messageMove = new MoveMultipleMessage
            {
                netIds = _serverManager.MovedNetObjects.Keys.ToArray(),
                positions = _serverManager.MovedNetObjects.Values.ToArray()
            };

            NetworkServer.SendToAll(MsgTypes.MoveMultiple, messageMove);
            // Clearing after the send makes each broadcast carry only the objects recorded since
            // the previous tick.
            _serverManager.MovedNetObjects.Clear();
        }
        void IServerTransmitter.SendSmileNotification(uint sender, uint receiver, int smileId, int objectId, bool nonPlayer)
        {
            var smileMessage = new SmileMessageNotification
            {
                Id = smileId,
                SenderNetId = sender,
                ReceiverNetId = receiver,
                ObjectId = objectId,
                NonPlayer = nonPlayer
            };
            NetworkServer.SendToAll(MsgTypes.SendSmileNotification, smileMessage);
        }

        //Server->Client
        void IServerTransmitter.SendOtherPlayerNames(int connId)
        {
            // Both lists are filled in the same loop step, so each net id stays at the same index
            // as its name; players and bots are included and every other object type is skipped.
            var netIds = new List<uint>();
            var playerNames = new List<string>();
            foreach (KeyValuePair<uint, INetworkObject> pair in _serverManager.NetObjects)
            {
                if (pair.Value.GetNetworkObjectType == NetworkObjectTypes.Player ||
                    pair.Value.GetNetworkObjectType == NetworkObjectTypes.Bot)
                {
                    netIds.Add(pair.Key);
                    // The name is read through ICharacter, so each Player or Bot net object has to
                    // implement that interface.
                    playerNames.Add((pair.Value as ICharacter).Name);
                }
            }

            var playerNamesMessage = new GetOtherPlayerNamesMessage
            {
                Names = playerNames.ToArray(),
                NetIds = netIds.ToArray()
            };
            NetworkServer.SendToClient(connId, MsgTypes.GetOtherPlayerNames, playerNamesMessage);
        }
        
        private IEnumerator UpdateMovementOnClients()
        {
            // One WaitForSeconds is built and reused on every iteration, so the interval stays at
            // the value MovementUpdateRate had when Init ran.
            var movementUpdateDelay = new WaitForSeconds(_settings.MovementUpdateRate);
            // The loop never ends on its own; the first send happens one full interval after Init,
            // not immediately.
            while (true)
            {
                yield return movementUpdateDelay;
                SendMovementToClients();
            }
        }
        
        /// <summary>
        /// All four equipment ids and the success flag go to every client together with the
        /// sender's net id.
        /// </summary>
        void IServerTransmitter.SendChangeAvatarPlayersNotification(uint sender, int headId, int bodyId, int legsId, int vehicleId, bool success)
        {
            var changeAvatarMessage = new ChangeAvatarMessageNotification
            {
                HeadId = headId, BodyId = bodyId, LegsId = legsId, VehicleId = vehicleId, Success = success, SenderNetId = sender
            };
            NetworkServer.SendToAll(MsgTypes.SendChangeAvatarNotification, changeAvatarMessage);
        }

        void IServerTransmitter.SendChangePlayerName(uint playerNetId, string newName)
        {
            var changePlayerNameMessage = new ChangePlayerNameMessage {PlayerName = newName, NetId = playerNetId};

            NetworkServer.SendToAll(MsgTypes.ChangePlayerName, changePlayerNameMessage);
        }

        //Server->Clients
        void IServerTransmitter.SendChallengeStart(int challengeId)
        {
            // ChallengeState 0 marks a start; the same Challange message type also carries finish
            // (1) and per-player completion (2), told apart only by this field.
            var messages = new ChallengeMessage {ChallengeId = challengeId, ChallengeState = 0};
            NetworkServer.SendToAll(MsgTypes.Challange, messages);
        }

        void IServerTransmitter.SendChallengeFinish(int challengeId)
        {
            var messages = new ChallengeMessage {ChallengeId = challengeId, ChallengeState = 1};
            NetworkServer.SendToAll(MsgTypes.Challange, messages);
        }

        void IServerTransmitter.SendChallengeCompleted(uint playerNetId, int challengeId)
        {
            // State 2 is the only variant that fills CompletedPlayer; for states 0 and 1 it keeps
            // its default value.
            var messages = new ChallengeMessage
                {ChallengeId = challengeId, ChallengeState = 2, CompletedPlayer = playerNetId};
            NetworkServer.SendToAll(MsgTypes.Challange, messages);
        }

        //Server->Client
        private void SyncInventoryPlayerMessage(int connId, int[] currecyId, int[] currecyAmount,
            SyncInventoryPlayeMessage.SlotData[] slots, int[] equipmentId, int[] equipmentType, uint playerNetId)
        {
            // PlayerNetId identifies whose inventory the parallel currency, equipment and slot
            // arrays describe, since the message is broadcast to all clients.
            var dataMessage = new SyncInventoryPlayeMessage
            {
                CurrecyId = currecyId,
                CurrecyAmount = currecyAmount,
                Slots = slots,
                EquipmentId = equipmentId,
                EquipmentType = equipmentType,
                PlayerNetId = playerNetId
            };
            NetworkServer.SendToAll(MsgTypes.SyncInventory, dataMessage);
        }

        void IServerTransmitter.SendEffect(uint targetNetId, uint senderNetId, int effectId, int effectState)
        {
            var messages = new EffectMessage
            {
                TargetNetId = targetNetId,
                EffectId = effectId,
                EffectState = effectState,
                SenderNetId = senderNetId
            };
            NetworkServer.SendToAll(MsgTypes.Effect, messages);
        }

        void IServerTransmitter.SendBotData(int connId, uint botNetId, BotDataMessage.BotData data)
        {
            // Same payload as SendAllBotData, but delivered to one connection instead of
            // broadcast.
            var message = new BotDataMessage {BotNetId = botNetId, Data = data};
            NetworkServer.SendToClient(connId, MsgTypes.BotData, message);
        }

        void IServerTransmitter.SendAllBotData(uint botNetId, BotDataMessage.BotData data)
        {
            var message = new BotDataMessage {BotNetId = botNetId, Data = data};
            NetworkServer.SendToAll(MsgTypes.BotData, message);
        }

        //Server->Client
        void IServerTransmitter.SendOtherPlayerSkins(int connId)
        {
            // Only Player objects are included here, unlike SendOtherPlayerNames, which also takes
            // bots.
            var skins = new List<OtherPlayerSkinsMessage.SkinData>();
            foreach (KeyValuePair<uint, INetworkObject> pair in _serverManager.NetObjects)
            {
                if (pair.Value.GetNetworkObjectType == NetworkObjectTypes.Player)
                {
                    IPlayer player = null;
                    // The IPlayer is looked up in Players by the net object's key, and its NetId
                    // then selects the profile whose head, body, legs and vehicle equipment ids
                    // are sent.
                    _serverManager.Players.TryGetValue(pair.Key, out player);
                    var profile = _serverManager.GetPlayerProfile(player.NetId);
                    skins.Add(new OtherPlayerSkinsMessage.SkinData(pair.Key, profile.EquipmentHeadId,
                        profile.EquipmentBodyId, profile.EquipmentLegsId, profile.EquipmentVechiclesId));
                }
            }

            var message = new OtherPlayerSkinsMessage {Skins = skins.ToArray()};
            NetworkServer.SendToClient(connId, MsgTypes.SendOtherPlayerSkins, message);
        }

        void IServerTransmitter.SendOnAddCurrency(uint netId, CurrencyTypes currencyType, int count)
        {
            // The currency enum is narrowed to a byte for the message, so its values must fit in 0
            // to 255.
            AddCurrencyMessage message = new AddCurrencyMessage {NetId = netId, CurrencyType = (byte) currencyType, count = count};
            NetworkServer.SendToAll(MsgTypes.OnAddCurrency, message);
        }

        void IServerTransmitter.SendActionObject(int id, byte[] data)
        {
            var message = new ActionObjectMessage {Id = id, Data = data};
            NetworkServer.SendToAll(MsgTypes.ActionObjectData, message);
        }

        void IServerTransmitter.SendTeleportPosition(uint netId, Vector2 position)
        {
            var message = new TeleportPositionMessage
            {
                PlayerNetId = netId,
                Postion = position
            };
            NetworkServer.SendToAll(MsgTypes.TeleportPosition, message);
        }

        void IServerTransmitter.SyncInvetory(int connectionIdPlayer, IPlayerProfile _profile, uint playerNetId)
        {
            // Reads three resource kinds from the inventory and, for each, builds parallel lists
            // for the message while mirroring the values into the master-server properties
            // whenever ProfileMsf is not null.
            var currencyResources = _profile.Inventory.GetResources<CurrencyResource>();
            var equipmentResources = _profile.Inventory.GetResources<EquipmentResource>();

            List<int> currencyIds = new List<int>();
            List<int> currencyAmount = new List<int>();
            foreach (var resource in currencyResources)
            {
                // Casting to byte before storing keeps the id equal to the byte key used in the
                // CurrencyCount dictionary below.
                currencyIds.Add((byte) resource.CurrencyType);
                currencyAmount.Add(resource.Count);
                
                if (_profile.ProfileMsf != null)
                {
                    _profile.ProfileMsf.GetProperty<ObservableDictionaryInt>((short)MsfPropertiesTypes.CurrencyCount).SetValue((byte)resource.CurrencyType, resource.Count);
                }
            }

            List<int> equipmentIds = new List<int>();
            List<int> equipmentType = new List<int>();
            foreach (var resource in equipmentResources)
            {
                equipmentIds.Add(resource.ItemId);
                equipmentType.Add((int) resource.EquipmentType);
                
                if (_profile.ProfileMsf != null)
                {
                    // EquipmentCount is keyed by item id and stores the equipment type as the
                    // value.
                    _profile.ProfileMsf.GetProperty<ObservableDictionaryInt>((short)MsfPropertiesTypes.EquipmentCount).SetValue(resource.ItemId, (int) resource.EquipmentType);
                }
            }

            var slotData = new List<SyncInventoryPlayeMessage.SlotData>();
            var slottResources = _profile.Inventory.GetResources<SlotInventoryResource>();
            foreach (var res in slottResources)
            {
                // Empty slots are still sent, as item id 0 and count 0, so the client receives
                // every slot order, but they are not written to EmojiCount. Example: order 0
                // holding emoji 5 with count 3 and order 1 empty give (0,5,3) and (1,0,0), and
                // EmojiCount[5] becomes 3.
                if (res.Emoji == null)
                {
                    slotData.Add(new SyncInventoryPlayeMessage.SlotData(res.Order, 0, 0));
                    continue;
                }

                slotData.Add(new SyncInventoryPlayeMessage.SlotData(res.Order, res.Emoji.ItemId, res.Emoji.Count));
                if (_profile.ProfileMsf != null)
                {
                    _profile.ProfileMsf.GetProperty<ObservableDictionaryInt>((short)MsfPropertiesTypes.EmojiCount).SetValue(res.Emoji.ItemId, res.Emoji.Count);
                }
            }
            
            if (_profile.ProfileMsf != null)
            {
                // SlotCount counts every slot resource, empty ones included, so the example above
                // stores 2.
                _profile.ProfileMsf.GetProperty<ObservableInt>((short)MsfPropertiesTypes.SlotCount).Set(slottResources.Count);
            }

            SyncInventoryPlayerMessage(connectionIdPlayer, currencyIds.ToArray(), currencyAmount.ToArray(), slotData.ToArray(),
                equipmentIds.ToArray(), equipmentType.ToArray(), playerNetId);
        }

        void IServerTransmitter.SendNetObjectEvent(uint netId, byte[] data)
        {
            var messages = new NetObjectEventMessage
            {
                NetId = netId,
                EventData = data
            };
            NetworkServer.SendToAll(MsgTypes.NetObjectEvent, messages);
        }

        /// <summary>
        /// A connId of -1 means broadcast to all clients; any other value targets that single
        /// connection.
        /// </summary>
        void IServerTransmitter.SendDataShares(int connId = -1, SharesDatabaseData data = default)
        {
            var message = new SharesDataMessage
            {
                data = data
            };
            
            if (connId == -1)
                NetworkServer.SendToAll(MsgTypes.SharesData, message);
            else
                NetworkServer.SendToClient(connId, MsgTypes.SharesData, message);
        }
        
        #region ServerSide SendingData
        

        void IServerTransmitter.SendUpdateNetworkObjects()
        {
            // The message has no payload; the message type alone is the signal.
            var message = new EmptyMessage();
            NetworkServer.SendToAll(MsgTypes.UpdateNetworkObjects, message);
        }

        void IServerTransmitter.SendDataToAll(int id, byte[] data)
        {
            // Id travels alongside the opaque bytes; SendDataToClient below uses the same message
            // shape for a single connection.
            var message = new DataMessage {Id = id, Data = data};
            NetworkServer.SendToAll(MsgTypes.DataMessage, message);
        }

        void IServerTransmitter.SendDataToClient(int connId, int id, byte[] data)
        {
            var message = new DataMessage { Id = id, Data = data };
            NetworkServer.SendToClient(connId, MsgTypes.DataMessage, message);
        }
        #endregion
    }
}
