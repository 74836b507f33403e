/*
 * Turns each server message type into calls on client services. Init must run before any message
 * arrives: it caches the services it needs, creates the data message processor and registers one
 * handler per MessageTypes value on NetworkManager.singleton.client. Each handler reads its
 * message, finds the target by net id, either in IClientManager.Characters or in Mirror's
 * NetworkIdentity.spawned table, and passes the data on. Several handlers first call
 * IClientManager.GetCharacters so that characters spawned since the last refresh can be found. The
 * inventory handler raises OnSyncInventory once a player's inventory has been filled.
 */
using System;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;
using EVLAVIK;
using static Game.ClientReceiver;

namespace Game
{
    public class ClientReceiver : MonoBehaviour, IClientReceiver
    {
        IServices _services;
        IClientManager _clientManager;
        IClientChallengeManager _clientChallengeManager;
        IDataMessagesProcessor _dataMessagesProcessor;

        /// <summary>
        /// Read only in OnGetDataInitPlayer, where SkipTutorial forces the tutorial to count as
        /// finished; the field may be left empty.
        /// </summary>
        [SerializeField]
        private ClientSettings _clientSettings;

        IGameAnalytics _gameAnalytics;


        /// <summary>
        /// Raised by OnSyncInventoryPlayer with the player whose inventory was just synced, after
        /// every currency, slot and equipment entry was added.
        /// </summary>
        public event OnSyncInventoryHandler OnSyncInventory;

        /// <summary>
        /// Called by ClientNetworkManager.OnStartClient once IGameAnalytics, IClientManager and
        /// IClientChallengeManager are registered. If it runs more than once, a new data message
        /// processor replaces the old one.
        /// </summary>
        void IClientReceiver.Init(IServices services)
        {
            _services = services;
            _gameAnalytics = _services.GetService<IGameAnalytics>();
            _clientManager = _services.GetService<IClientManager>();
            _clientChallengeManager = _services.GetService<IClientChallengeManager>();
            _dataMessagesProcessor = new ClientDataMessagesProcessor(_services);

            // Each MessageTypes value is cast to int to act as the message id the client
            // dispatches on.
            NetworkManager.singleton.client.RegisterHandler((int)MessageTypes.MoveCharacters, OnMoveCharacters);
            NetworkManager.singleton.client.RegisterHandler((int)MessageTypes.ChangePlayerName, ChangeCharacterName);
            NetworkManager.singleton.client.RegisterHandler((int)MessageTypes.GetOtherPlayerNames, GetOtherCharacterNames);
            NetworkManager.singleton.client.RegisterHandler((int)MessageTypes.SendSmile, OnSendSmileNotification);
            NetworkManager.singleton.client.RegisterHandler((int)MessageTypes.ChangePlayerAvatar, OnSendChangeAvatarNotification);
            NetworkManager.singleton.client.RegisterHandler((int)MessageTypes.SyncInventoryPlayer, OnSyncInventoryPlayer);
            NetworkManager.singleton.client.RegisterHandler((int)MessageTypes.ChallengeMessage, OnChallenge);
            NetworkManager.singleton.client.RegisterHandler((int)MessageTypes.Effect, OnEffect);
            NetworkManager.singleton.client.RegisterHandler((int)MessageTypes.BotData, OnBotData);
            NetworkManager.singleton.client.RegisterHandler((int)MessageTypes.OtherPlayerSkin, OnOtherPlayerSkins);
            NetworkManager.singleton.client.RegisterHandler((int)MessageTypes.AddCurrency, OnAddCurrency);
            NetworkManager.singleton.client.RegisterHandler((int)MessageTypes.ActionObject, OnActionObject);
            NetworkManager.singleton.client.RegisterHandler((int)MessageTypes.TeleportPosition, OnTeleportPosition);
            NetworkManager.singleton.client.RegisterHandler((int)MessageTypes.NetObjectEvent, OnNetObjectEvent);
            NetworkManager.singleton.client.RegisterHandler((int)MessageTypes.SharesData, OnSharesData);
            NetworkManager.singleton.client.RegisterHandler((int)MessageTypes.UpdateNetWorkData, OnUpdateNetworkObject);
            NetworkManager.singleton.client.RegisterHandler((int)MessageTypes.InitDataPlayer, OnGetDataInitPlayer);
            NetworkManager.singleton.client.RegisterHandler((int)MessageTypes.DataMessage, OnReceiveData);
        }

        /// <summary>
        /// Generic data messages go to the processor along with the sender's connection id, the
        /// message's own id and its payload; this class does not read the payload.
        /// </summary>
        void OnReceiveData(NetworkMessage netMsg)
        {
            var dataMessage = netMsg.ReadMessage<DataMessage>();
            _dataMessagesProcessor.ProcessMessage(netMsg.conn.connectionId, dataMessage.Id, dataMessage.Data);
        }

        /// <summary>
        /// The message body is never read; its arrival only triggers a refresh of the character
        /// list.
        /// </summary>
        void OnUpdateNetworkObject(NetworkMessage netmsg)
        {
            _clientManager.GetCharacters();
        }


        void OnNetObjectEvent(NetworkMessage netMsg)
        {
            var msg = netMsg.ReadMessage<NetObjectEventMessage>();
            INetObjectEventReceiver netObjeceEventReceiver;
            // TryGetValue leaves the receiver null for an unknown net id, so events for objects
            // without a registered receiver are dropped.
            _clientManager.NetObjectEventReceivers.TryGetValue(msg.NetId, out netObjeceEventReceiver);
            if (netObjeceEventReceiver != null)
            {
                netObjeceEventReceiver.ApplyEvent(msg.EventData);
            }
        }

        void OnActionObject(NetworkMessage netMsg)
        {
            var msg = netMsg.ReadMessage<ActionObjectMessage>();
            IClientActionObject actionObject;
            // Action objects are looked up by the message's own id, not by a net id.
            _clientManager.ActionObjects.TryGetValue(msg.Id, out actionObject);
            Debug.Assert(actionObject != null);
            actionObject.ApplyData(msg.Data);

        }
        void OnAddCurrency(NetworkMessage netMsg)
        {
            var msg = netMsg.ReadMessage<AddCurrencyMessage>();

            // The currency type arrives as a number and is cast to CurrencyTypes; the single
            // target net id is wrapped in a one-element array for ShowAddResources.
            var res = new CurrencyResource((CurrencyTypes)msg.CurrencyType, msg.count);
            _clientManager.ShowAddResources(new uint[] {msg.NetId}, res);
        }

        void OnBotData(NetworkMessage netMsg)
        {
            var msg = netMsg.ReadMessage<BotDataMessage>();
            // The bots manager is looked up from the container on every message instead of being
            // cached.
            _services.GetService<IClientBotsManager>().ApplyBotData(msg.BotNetId, msg.Data);            
        }

        /// <summary>
        /// Handles the local player's first data from the server: profile ids, tutorial state,
        /// spawn position and name prompt. It assumes the local player and its profile already
        /// exist, because pp is used without a null check.
        /// </summary>
        void OnGetDataInitPlayer(NetworkMessage netMsg)
        {
            var msg = netMsg.ReadMessage<InitDataUser>();
            IPlayer localPlayer = _services.GetService<IPlayer>();
            IPlayerProfile pp = _clientManager.GetPlayerProfile(localPlayer.NetId);

            // The server's values are written to the profile first; the local SkipTutorial setting
            // below can then override the tutorial flag.
            pp.IdUserMsf = msg.IdMsfUser;
            pp.TutrorialEnd = msg.EndTutorial;

            ICharacter character;
            _clientManager.Characters.TryGetValue(localPlayer.NetId, out character);

            if (_clientSettings != null && _clientSettings.SkipTutorial)
            {
                pp.TutrorialEnd = true;
            }

            // Skipped when the local character is not listed yet.
            character?.SetName(msg.NameUser);

            // When the tutorial is finished, the hall model flags show the mission button, the
            // tutorial manager is ended, and the player is placed from a saved position or a
            // random spawn.
            if (pp.TutrorialEnd)
            {
                
                HallModel hallModel = ModelManager.Instance.GetModel<HallModel>();
                hallModel.ShowButtonMission = true;
                hallModel.ShowActionMission = true;

                
                _services.GetService<ITutorialManager>().EndTutorial();
                PlayerPrefs.SetInt("IS_END_TUTROAIL", 0);

                string enterLevel = SceneManager.GetActiveScene().name.Split('_')[0];

                
                // A saved position is stored under a key equal to the level name, e.g. "Level2".
                // For any level other than "Level1" it is read as a Vector2 and then deleted, so
                // it is used once; on "Level1" the key is left in place and a random spawn point
                // is used.
                if (PlayerPrefs.HasKey(enterLevel))
                {
                    if (enterLevel != "Level1")
                    {
                        var position = PlayerPrefsX.GetVector2(enterLevel);
                        Debug.Log("ZoneName POST: " + position);

                        if (character != null)
                        {
                            character.TeleportTo(position);
                        }

                        PlayerPrefs.DeleteKey(enterLevel);
                    }
                    else
                    {

                        if (character != null)
                        {
                            character.TeleportTo(_clientManager.GetRandowmSpawnPoint);
                        }
                    }
                }
                else
                {
                  
                    if (character != null)
                    {
                        character.TeleportTo(_clientManager.GetRandowmSpawnPoint);
                    }
                }
            }
            else
            {
                // While the tutorial is still running, target indicators are hidden.
                IndicatorViewer.ShowHide(false);
            }

            // A non-empty name marks the name as set; an empty or null name opens the name input
            // box with that empty value and reports the screen to analytics.
            if (!string.IsNullOrEmpty(msg.NameUser))
            {
                PlayerPrefs.SetInt("SET_NAME", 1);
            }
            else
            {
                ModelManager.Instance.GetModel<InputNameBoxModel>().Name = msg.NameUser;
                ViewManager.Instance.ShowView<InputNameBoxModel>();
                _services.GetService<IGameAnalytics>().Screen("set_name_start", null);
            }

            _services.GetService<IGameAnalytics>().Action("on_get_data_init_player", null);

            // The analytics user id comes from the profile, which holds the server's IdMsfUser
            // written above.
            _services.GetService<IGameAnalytics>().UserID = pp.IdUserMsf;
           
            // Scene loading starts last, after the player has been placed and the name prompt
            // decided.
            LoadSceneAsync.Instance.InitStart();
        }

        void OnEffect(NetworkMessage netMsg)
        {
            var msg = netMsg.ReadMessage<EffectMessage>();

            IPlayer localPlayer = _services.GetService<IPlayer>();
            // Only the local player's effects are applied with the third argument true; every
            // other target gets false.
            if (localPlayer != null && localPlayer.NetId == msg.TargetNetId)
            {
                localPlayer.CharacterView.GetEffectsController.ApplyEffect(msg.EffectId, msg.EffectState, true, msg.TargetNetId, msg.SenderNetId);
            }
            else
            {
                ICharacter targetPlayer;
                _clientManager.Characters.TryGetValue(msg.TargetNetId, out targetPlayer);
                if (targetPlayer != null)
                {
                    
                    // A remote target is tried as IPlayer first and then as INewBot; a character
                    // that is neither is logged as not found.
                    var targetPlayerObj = targetPlayer as IPlayer;
                    if(targetPlayerObj != null)
                    {
                        targetPlayerObj.CharacterView.GetEffectsController.ApplyEffect(msg.EffectId, msg.EffectState, false, msg.TargetNetId, msg.SenderNetId);
                    }
                    else
                    {
                        var bot = targetPlayer as INewBot;
                        if(bot != null)
                        {
                            bot.CharacterView.GetEffectsController.ApplyEffect(msg.EffectId, msg.EffectState, false, msg.TargetNetId, msg.SenderNetId);
                        }
                        else
                        {
                            Debug.Log("ERROR:: Player for effect not found, with netId::" + msg.TargetNetId);
                        }
                    }
                    

                }
                else
                {
                    Debug.Log("ERROR:: Player for effect not found, with netId::" + msg.TargetNetId);
                }
            }            
        }

        void OnChallenge(NetworkMessage netMsg)
        {
            var msg = netMsg.ReadMessage<ChallengeMessage>();
            _clientChallengeManager.OnChallenge(msg.ChallengeId, msg.ChallengeState, msg.CompletedPlayer);
        }

        void OnMoveCharacters(NetworkMessage netMsg)
        {
            var msg = netMsg.ReadMessage<MoveMultipleMessage>();
            // netIds and positions are parallel arrays, so positions[i] belongs to netIds[i].
            for (int i = 0; i < msg.netIds.Length; i++)
            {
                // The local player is skipped, so this message never moves it.
                if(msg.netIds[i] != _clientManager.LocalPlayerNetId)
                {
                    ICharacter player;
                    _clientManager.Characters.TryGetValue(msg.netIds[i], out player);
                    if (player != null)
                    {
                        player.MoveTo(msg.positions[i]);
                    }
                    else
                    {
                        // A net id that is spawned but not yet listed is added to Characters and
                        // initialised (a bot then asks for its data), but it does not move until
                        // the next message.
                        NetworkIdentity character;
                        NetworkIdentity.spawned.TryGetValue(msg.netIds[i], out character);
                        if (character != null)
                        {
                            _clientManager.GetCharacters();
                        }
                    }
                }                
            }
        }

        void ChangeCharacterName(NetworkMessage netMsg)
        {
            var msg = netMsg.ReadMessage<ChangePlayerNameMessage>();

            NetworkIdentity character;
            // The name goes to the ICharacter component on any spawned object with this net id,
            // whether or not it is in Characters yet.
            NetworkIdentity.spawned.TryGetValue(msg.NetId, out character);
            if (character != null)
            {
                character.GetComponent<ICharacter>().SetName(msg.PlayerName);
            }
            else
            {
                Debug.Log("ERROR:: Player not found (player id)::" + msg.NetId);
            }
        }

        void GetOtherCharacterNames(NetworkMessage netMsg)
        {
            var msg = netMsg.ReadMessage<GetOtherPlayerNamesMessage>();

            // The list is refreshed first, so players who spawned just before this message get
            // their names.
            _clientManager.GetCharacters();

            // NetIds and Names are parallel arrays; the local player's own entry is skipped.
            for (int i = 0; i < msg.NetIds.Length; i++)
            {
                if (msg.NetIds[i] != _clientManager.LocalPlayerNetId)
                {
                    ICharacter player;
                    _clientManager.Characters.TryGetValue(msg.NetIds[i], out player);
                    if (player != null)
                    {
                        player.SetName(msg.Names[i]);
                    }
                }
            }
        }

        void OnSendSmileNotification(NetworkMessage netMsg)
        {
            var msg = netMsg.ReadMessage<SmileMessageNotification>();

            // NonPlayer selects the version that targets an object id instead of a receiving
            // player.
            if (msg.NonPlayer)
            {
                _clientManager.ShowSmileSendedNonPlayer(msg.SenderNetId, msg.ObjectId, msg.Id);
            }
            else
            {
                _clientManager.ShowSmileSended(msg.SenderNetId, msg.ReceiverNetId, msg.Id);
            }

        }

        void OnSendChangeAvatarNotification(NetworkMessage netMsg)
        {
            var msg = netMsg.ReadMessage<ChangeAvatarMessageNotification>();

            NetworkIdentity character = null;
            NetworkIdentity.spawned.TryGetValue(msg.SenderNetId, out character);
            if (character != null)
            {
                IPlayerProfile pp = _clientManager.GetPlayerProfile(character.GetComponent<IPlayer>().NetId);
                

                // The profile and the skin analytics are updated only when a profile exists, but
                // the four equipment slots on the view are set either way.
                if(pp != null)
                {
                    pp.EquipmentHeadId = msg.HeadId;
                    pp.EquipmentBodyId = msg.BodyId;
                    pp.EquipmentLegsId = msg.LegsId;
                    pp.EquipmentVechiclesId = msg.VehicleId;
                    _gameAnalytics.SetUserSkinProperty(pp);
                }

                character.GetComponent<IPlayer>().CharacterView.GetCustomizeController().SetHead(msg.HeadId);
                character.GetComponent<IPlayer>().CharacterView.GetCustomizeController().SetBody(msg.BodyId);
                character.GetComponent<IPlayer>().CharacterView.GetCustomizeController().SetLegs(msg.LegsId);
                character.GetComponent<IPlayer>().CharacterView.GetCustomizeController().SetVehicle(msg.VehicleId);
                
            }
            else
            {
                Debug.Log("ERROR:: Player not found (player id)::" + msg.SenderNetId);
            }
        }

        void OnSyncInventoryPlayer(NetworkMessage netMsg)
        {
            var msg = netMsg.ReadMessage<SyncInventoryPlayeMessage>();

            NetworkIdentity character;
            NetworkIdentity.spawned.TryGetValue(msg.PlayerNetId, out character);
            if (character != null)
            {
                IPlayerProfile pp = _clientManager.GetPlayerProfile(character.GetComponent<IPlayer>().NetId);

                if (pp != null)
                {
                    // CurrecyId and CurrecyAmount are parallel arrays; each pair becomes one
                    // currency resource, and analytics is told about each one.
                    for (int i = 0; i < msg.CurrecyId.Length; i++)
                    {
                        var res = new CurrencyResource((CurrencyTypes)msg.CurrecyId[i], msg.CurrecyAmount[i]);
                        pp.Inventory.AddResource(res);
                        
                            _gameAnalytics.SetUserCoinsProperty(res);
                        
                    }
                   
                        _gameAnalytics.SetUserAmountInventorySlotsProperty(msg.Slots.Length);
                    
                    foreach (var slot in msg.Slots)
                    {
                        // An emojiId of 0 marks an empty slot, added with null content but still
                        // keeping its order.
                        if(slot.emojiId == 0)
                        {
                            pp.Inventory.AddResource(new SlotInventoryResource(slot.order, null));
                        }
                        else
                        {
                            pp.Inventory.AddResource(new SlotInventoryResource(slot.order, new EmojiResource(slot.emojiId, slot.emojiCount) ));
                        }
                    }

                    int totalSkins = 0;
                    int totalTransport = 0;


                    // Hover equipment counts as transport and every other type as a skin; three
                    // items with one Hover give 2 skins and 1 transport for analytics.
                    for (int i = 0; i < msg.EquipmentId.Length; i++)
                    {
                        var res = new EquipmentResource((EquipmentTypes)msg.EquipmentType[i], msg.EquipmentId[i]);
                        if (res.EquipmentType == EquipmentTypes.Hover)
                        {
                            totalTransport++;
                        }
                        else
                        {
                            totalSkins++;
                        }

                        pp.Inventory.AddResource(res);
                    }


                        _gameAnalytics.SetUserAmountBuySkinProperty(totalSkins);
                        _gameAnalytics.SetUserAmountBuyTransportProperty(totalTransport);

                    OnSyncInventory?.Invoke(character.GetComponent<IPlayer>());
                }
            }
            else
            {
                Debug.Log("ERROR:: Player not found (player id)::" + msg.PlayerNetId);
            }
        }

        void OnOtherPlayerSkins(NetworkMessage netMsg)
        {
            var msg = netMsg.ReadMessage<OtherPlayerSkinsMessage>();

            // As for the names: players who just spawned are listed first, so they get their skins.
            _clientManager.GetCharacters();

            for (int i = 0; i < msg.Skins.Length; i++)
            {
                ICharacter player;
                _clientManager.Characters.TryGetValue(msg.Skins[i].netIds, out player);
                if (player != null)
                {
                    Debug.Log("OnOtherPlayerSkins " + player.Name + "  " + msg.Skins[i].netIds);

                    // Players without a view yet are skipped, so their skins are not applied from
                    // this message.
                    if(player.CharacterView != null)
                    {
                        player.CharacterView.GetCustomizeController().SetHead(msg.Skins[i].headId);
                        player.CharacterView.GetCustomizeController().SetBody(msg.Skins[i].bodyId);
                        player.CharacterView.GetCustomizeController().SetLegs(msg.Skins[i].legsId);
                        player.CharacterView.GetCustomizeController().SetVehicle(msg.Skins[i].vehicleId);
                    }
                }
            }
        }

        void OnTeleportPosition(NetworkMessage netMsg)
        {
            var msg = netMsg.ReadMessage<TeleportPositionMessage>();
            ICharacter player;
            // A teleport for a net id not in Characters is ignored.
            _clientManager.Characters.TryGetValue(msg.PlayerNetId, out player);
            if(player != null)
            {
                player.TeleportTo(msg.Postion);
            }
        }

        void OnSharesData(NetworkMessage netMsg)
        {
            var msg = netMsg.ReadMessage<SharesDataMessage>();
            // The shares payload is handed straight to the shares manager, fetched from the
            // container on each message.
            _services.GetService<ISharesManager>().UpdateDatabaseClient(msg.data);
        }
    }
}
