/*
 * Runs the game server on top of Mirror's NetworkManager and wires it to a Barebones master-server
 * room. In Awake, when the MSF holder is active, it subscribes to the room's player joined and
 * left events and registers admin opcode handlers on the master connection; otherwise it starts a
 * standalone server itself. OnStartServer initialises the room and then Init, which pulls every
 * service from the services holder, initialises them in a fixed order and finally raises the
 * static OnInitAllServices event. Players are created, given a linked profile filled from MSF
 * profile values or from DefaultPlayerData, and only then registered in the server manager's
 * player table, which the admin handlers search by name.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Barebones.MasterServer;
using Barebones.Networking;
using MessagePack;
using Mirror;
using UnityEngine;
using UnityEngine.Profiling;
using UnityEngine.SceneManagement;

namespace Game
{
	public class ServerNetworkManager : Mirror.NetworkManager
	{
		/// <summary>
		/// Admin opcodes on the master-server connection; Awake registers each one to its handler
		/// only in MSF mode.
		/// </summary>
		private const short AdminAddCoinsOpCode = 2048;
		private const short AdminAddEmojiOpCode = 2049;
		private const short ServerInfoRequestOpCode = 2050;
		private const short SendClearGCOpCode = 2051;
		private const short TakeSnapshotOpCode = 2052;
		private const short GetOnlineOpCode = 2053;

		[Header("Custom parameters")]
		[Space(5)]
		[SerializeField] private GameObject _servicesHolder;
		/// <summary>
		/// Source of the player prefab path and of the loadable-assets delay and URL.
		/// </summary>
		[SerializeField] private ServerSettings _serverSettings;
		[SerializeField] private UnetGameRoom _gameRoom;
		/// <summary>
		/// Starting coins, skins, slot count and items that DefaultPlayerProfile applies to
		/// standalone guest players.
		/// </summary>
		[SerializeField] private DefaultPlayerData _defaultPlayerData;

		private IServices _services;
		private IServerManager _serverManager;
		private IServerTransmitter _serverTransmitter;
		private IServerReceiver _serverReceiver;
		private ICurrencyManager _currencyManager;

		private int counter = 0;
		
		
		/// <summary>
		/// Static, so subscribers need no reference to the manager; raised once Init has
		/// initialised all services, with the same IServices instance.
		/// </summary>
		public static event OnInitAllServicesHandler OnInitAllServices;
		
		/// <summary>
		/// Returns null until Init has run in OnStartServer.
		/// </summary>
		public IServices GetServices()
		{
			return _services;
		}

		public UnetGameRoom Room
		{
			get { return _gameRoom; }
		}
		
		
        /// <summary>
        /// Reports memory figures in whole megabytes, each byte total divided by 1024*1024 with
        /// integer division, so 1,572,864 bytes reports as 1. The three flags are always true here,
        /// so all three figures are filled. The numbers go into the JSON as quoted strings,
        /// alongside the room name.
        /// </summary>
        public virtual void HandleServerInfoRequest(IIncommingMessage message)
        {
	        bool logReserved = true;
	        bool logAllocated = true;
	        bool logMonoHeap = true;

	        long megaByte = 1024 * 1024;

	        long reservedMemory = 0;
	        var allocatedMemory = 0L;
	        var monoUsedMemory = 0L;


	        if (logReserved)
	        {
		        reservedMemory = Profiler.GetTotalReservedMemoryLong() / megaByte;
	        }

	        if (logAllocated)
	        {
		        allocatedMemory = Profiler.GetTotalAllocatedMemoryLong() / megaByte;
	        }

	        if (logMonoHeap)
	        {
		        monoUsedMemory = System.GC.GetTotalMemory(false) / megaByte;
	        }
	        
	        
	        string json = (string.Format("{{\"name\":\"{0}\",\"memorytotal\":\"{1}\",\"memoryallocated\":\"{2}\",\"memorymonoUsage\":\"{3}\"}}", Room.Name, reservedMemory, allocatedMemory, monoUsedMemory));
	        
	        message.Respond(json,ResponseStatus.Success);
        }

        
        
        /// <summary>
        /// Finds the first connected player whose name equals the message name and adds emojis to
        /// that player's inventory. An existing slot for the same emoji id gets its count raised by
        /// the requested amount; otherwise a new EmojiResource is put into the slot from
        /// GetFreeSlot. The updated inventory is then sent to that player's own connection, which
        /// needs the IPlayer to be a Player. No response is sent back to the requester.
        /// </summary>
        public virtual void HandleAdminAddEmoji(IIncommingMessage message)
        {
	        var addEmojiMessage  = message.Deserialize<AdminAddEmojiMessage>();
	        
	        
	        // Entries with a null player are skipped; the loop stops at the first name match, so
	        // with duplicate names only one player, chosen by dictionary order, is changed.
	        foreach (KeyValuePair<uint, IPlayer> player in _serverManager.Players) 
	        {
		        var player2 = player.Value;

		        if (player2 == null) continue;
		        if (player2.Name == addEmojiMessage.Name)
		        {

			        var profile = _serverManager.GetPlayerProfile(player2.NetId);

			        // The free slot is fetched before knowing whether it is needed; it is only
			        // used when the emoji is not already held.
			        var slot = profile.Inventory.GetFreeSlot();
			        var itemOldSlot = profile.Inventory.GetSlotOnEmojiId(addEmojiMessage.emojiId);
			        if (itemOldSlot != null)
			        {
				        itemOldSlot.Emoji.Count += addEmojiMessage.emojiCount;
			        }
			        else
			        {
				        EmojiResource emoji = new EmojiResource(addEmojiMessage.emojiId, addEmojiMessage.emojiCount);
				        slot.Emoji = emoji;
			        }

			        _serverTransmitter.SyncInvetory(((Player) player2).connectionToClient.connectionId,profile,player2.NetId);

			        return;
		        }
	        };

        }

        /// <summary>
        /// Forces a full garbage collection on the server and sends no reply to the requester.
        /// </summary>
        public virtual void HandleClearGC(IIncommingMessage message)
        {
	        GC.Collect();
        }
        
        /// <summary>
        /// Writes a memory snapshot with managed and native objects into the data folder, named
        /// after the active scene's name up to its first underscore. For a scene named "Arena_01"
        /// the path is "&lt;dataPath&gt;/Arena_snapshot.snap"; a name without an underscore is used
        /// whole. No completion callback is passed and no reply is sent.
        /// </summary>
        public virtual void HandleSnapshot(IIncommingMessage message)
        {
	        
	        
	        var sceneName = SceneManager.GetActiveScene().name.Split('_')[0];
	        
	        string path = string.Format("{0}/{1}_snapshot.snap", Application.dataPath,sceneName);
	        Debug.Log("Path : "+path);
	        // Save a memory snapshot right now.
	        UnityEngine.Profiling.Memory.Experimental.MemoryProfiler.TakeSnapshot(path, null, UnityEngine.Profiling.Memory.Experimental.CaptureFlags.ManagedObjects | UnityEngine.Profiling.Memory.Experimental.CaptureFlags.NativeObjects);
        }
        
        /// <summary>
        /// Counts the non-null entries in the server manager's player table and replies with that
        /// count and the room name as JSON. Players enter that table only at the end of setup, so
        /// ones still being created are not counted.
        /// </summary>
        public void HandleGetOnline(IIncommingMessage message)
        {
	        
	       
	        int online = 0;
	        foreach (KeyValuePair<uint, IPlayer> player in _serverManager.Players)
	        {
		        if (player.Value != null) online++;
	        }
	        
	        string json = string.Format("{{\"name\":\"{0}\",\"online\":\"{1}\"}}", Room.Name, online);
	        message.Respond(json, ResponseStatus.Success);
        }

        /// <summary>
        /// Finds the first connected player with the given name and, for each index i, gives
        /// currency CurrecyId[i] its current count plus CurrecyAmount[i]. For example a current
        /// count of 50 and an amount of 20 produce a CurrencyResource holding 70, passed to
        /// AddResource. The two arrays are read in step, so CurrecyAmount must be at least as long
        /// as CurrecyId. The inventory is then synced to that player's connection.
        /// </summary>
        public virtual void HandleAdminAddCoins(IIncommingMessage message)
        {
	        var addCoinsMessage  = message.Deserialize<AdminAddCoinsMessage>();
	        
	        
	        foreach (KeyValuePair<uint, IPlayer> player in _serverManager.Players) 
	        {
		        var player2 = player.Value;

		        if (player2 == null) continue;
		        if (player2.Name == addCoinsMessage.Name)
		        {

			        var profile = _serverManager.GetPlayerProfile(player2.NetId);

			        for (int i = 0; i < addCoinsMessage.CurrecyId.Length; i++)
			        {
				        profile.Inventory.AddResource(new CurrencyResource((CurrencyTypes) ((byte) addCoinsMessage.CurrecyId[i]),
					        profile.Inventory.GetCurrencyCount(addCoinsMessage.CurrecyId[i]) +
					        addCoinsMessage.CurrecyAmount[i]));
			        }

			        _serverTransmitter.SyncInvetory(((Player) player2).connectionToClient.connectionId,profile,player2.NetId);

			        return;
		        }
	        };
	        
        }

        private void Start()
        {
        }

        #region Start & Stop Callbacks

        /// <summary>
        /// Base server start runs first, then the room is initialised before the services, so the
        /// room is ready before any service or the start event sees it.
        /// </summary>
        public override void OnStartServer()
        {
            base.OnStartServer();
			
            _gameRoom.Init();
            Debug.Log("OnStartServer "+maxConnections);
            Init();
       

        }

        /// <summary>
        /// Order matters: the server manager and transmitter are initialised first, and the bonus
        /// events manager is added to _services before the receiver and the later managers are
        /// initialised, so any of them that looks it up can find it. Loadable assets get Setup only
        /// after their Init. OnServerStart runs after every service is ready, and the static event
        /// is raised last, only when it has subscribers.
        /// </summary>
        public void Init()
        {

	        _services = _servicesHolder.GetComponent<IServices>();
	        _serverManager = _services.GetService<IServerManager>();
	        _serverManager.Init(_services);

	        _serverTransmitter = _services.GetService<IServerTransmitter>();
	        _serverTransmitter.Init(_services);
	        
	        _services.AddService<IBonusEventsManager>(new BonusEventsManager(_services));

	        _serverReceiver = _services.GetService<IServerReceiver>();
	        _serverReceiver.Init(_services);
			

	        _currencyManager = _services.GetService<ICurrencyManager>();
	        _currencyManager.Init(_services);

	        _services.GetService<IEmojiManager>().Init(_services);
	        _services.GetService<IStoreManager>().Init(_services);
	        _services.GetService<IBotAnswerManager>().Init();
	        _services.GetService<IEffectsManager>().Init(_services);
	        _services.GetService<IBotsManager>().Init(_services);
	        _services.GetService<IScheduleManager>().Init(_services);
	        _services.GetService<IQuestManager>().Init(_services);
	        _services.GetService<ISharesManager>().Init(_services);
	        _services.GetService<IBotSettingsPool>().Init(_services);
	        _services.GetService<IGameAnalytics>().Init(_services);
	        _services.GetService<ILoadableAssetsManager>().Init(_services);
	        _services.GetService<IMissionsManager>().Init(_services);
	        _services.GetService<IChatManager>().Init(_services);
	        
	        _services.GetService<ILoadableAssetsManager>().Setup(_serverSettings.LoadableAssetsUpdateDelay, _serverSettings.LoadableAssetsListUrl);
	        
	        

            _serverManager.OnServerStart();

            if (OnInitAllServices != null)
            {
	            Debug.Log("OnInitAllServices");
	            OnInitAllServices.Invoke(_services);
            }
        }

        /// <summary>
        /// Stops the server on quit only in standalone mode, where Awake started it.
        /// </summary>
        private void OnApplicationQuit()
        {
	       if (!_msfHolder.activeSelf)
		       StopServer();
        }

        /// <summary>
        /// Standalone path only: when the MSF holder is inactive, each added player becomes a guest
        /// keyed by this machine's device id. The id is cut to 32 characters and must parse as a
        /// Guid; its 16 bytes give 24 base64 characters, and stripping '/', '+' and '=' then
        /// lowercasing leaves at most 22. That string is stored as IdUserMsf and its hash is the
        /// profile id. The default profile is applied with skins, the name is set empty, the player
        /// is registered, and names are exchanged with clients.
        /// </summary>
        public override void OnServerAddPlayer(NetworkConnection conn, NetworkMessage extraMessageReader)
        {
	        if (!_msfHolder.activeSelf)
	        {
		        if (extraMessageReader != null)
		        {
			        // The extra message is read only to consume it; its content is not used.
			        extraMessageReader.ReadMessage<StringMessage>();
			        
			        var id = SystemInfo.deviceUniqueIdentifier;

			        if (id.Length > 32)
			        {
				        id = id.Substring(0, 32);
			        }
			        
			        var Guid64 = Regex.Replace( Convert.ToBase64String(Guid.Parse(id).ToByteArray()), "[/+=]", "" );
			        Guid64 = Guid64.ToLower();
			        GameObject tmpPlayer = null;
			        var player = CreateDebugGuestPlayer(out tmpPlayer, conn, Guid64.GetHashCode(),null);

			        //SetDefaultProfile Custom
			        var playerProfile = _serverManager.GetPlayerProfile(player.NetId);
			        playerProfile.IdUserMsf = Guid64;
			        DefaultPlayerProfile(playerProfile, _defaultPlayerData,false);

			        var name = "";
			     
			        
			        player.SetName(name);

			        Debug.Log("Server add player::" + player.NetId + ":: name::" + player.Name);
			        // Registration comes after the profile is filled, so handlers searching the
			        // player table never see a half-built profile.
			        _serverManager.AddPlayer(player.NetId, player);
			        // The new connection first learns the names of players already present, then
			        // everyone is told this player's name.
			        _serverTransmitter.SendOtherPlayerNames(conn.connectionId);


			        _serverTransmitter.SendChangePlayerName(player.NetId, name);

		        }
	        }

	        Debug.Log("OnServerAddPlayer");
        }

        /// <summary>
        /// Spawns the player prefab from Resources, hands it to the connection, and links a new
        /// profile with the given id to the player's NetId. AddPlayerForConnection must come first:
        /// Mirror assigns the netId when it spawns the object, and the profile is keyed by that
        /// NetId. The MSF profile is attached only when one is given; the standalone path passes
        /// null.
        /// </summary>
        private IPlayer CreateDebugGuestPlayer(out GameObject instance , NetworkConnection conn, int id , ObservableServerProfile ProfileMsf)
        {
	        instance = Instantiate(Resources.Load<GameObject>(_serverSettings.PlayerPrefabPath));
	        
	        var player = instance.GetComponent<IPlayer>();
	        NetworkServer.AddPlayerForConnection(conn, instance);
			
	        IPlayerProfile profile = new PlayerProfile(id,_services);
	        if (ProfileMsf != null)
	        {
		        profile.ProfileMsf = ProfileMsf;
	        }


	        _serverManager.LinkPlayerProfile(player.NetId, profile);

	        return player;
        }

        /// <summary>
        /// Base removal runs first, then the player is dropped from the server manager by its
        /// netId.
        /// </summary>
        public override void OnServerRemovePlayer(NetworkConnection conn, NetworkIdentity player)
        {
	        base.OnServerRemovePlayer(conn, player);
	        _serverManager.RemovePlayer(player.netId);
	        Debug.Log("Server remove player::" + player.netId);
        }

        /// <summary>
        /// Base disconnect handling runs first; the room is notified only in MSF mode.
        /// </summary>
        public override void OnServerDisconnect(NetworkConnection conn)
        {
            Debug.Log("OnServerDisconnect");

			base.OnServerDisconnect(conn);
			
			if (_msfHolder.activeSelf)
			{
				_gameRoom.ClientDisconnected(conn);
				Debug.Log("_gameRoom.ClientDisconnected");
			}
        }
        #endregion

        #region Room Callbacks
        /// <summary>
        /// Runs when the room has given an MSF player a username. A profile with defaults is built,
        /// then filled from the master server asynchronously; all player creation happens in the
        /// callback. A failed fill is only logged, so setup continues with the default values.
        /// Empty missions or bonus-events strings are replaced by the managers' default profiles,
        /// serialized with MessagePack and stored as base64.
        /// </summary>
        private void OnPlayerJoined(UnetMsfPlayer msfPlayer)
        {
	        Debug.Log("OnPlayerJoinedServer "+msfPlayer.Username);
	        // Adds the "Tutorial" property to the account info with the value "1".
	        msfPlayer.AccountInfo.Properties.Add("Tutorial","1");
	        var defaultProfile = new ObservableServerProfile(msfPlayer.Username)
	        {
		        new ObservableString(ProfileKeys.UserName,""),
		        
		        new ObservableDictionaryInt(ProfileKeys.EquipmentData, new Dictionary<int, int>()),
		        new ObservableDictionaryInt(ProfileKeys.InventoryCurrencyData, new Dictionary<int, int>()),
		        new ObservableDictionaryInt(ProfileKeys.InventoryEmojiData, new Dictionary<int, int>()),
		        new ObservableDictionaryInt(ProfileKeys.InventoryEquipmentData, new Dictionary<int, int>()),
		        
		        new ObservableInt(ProfileKeys.SlotInventoryCount, 0),//SlotInventoryCounter
				new ObservableString(ProfileKeys.MissionsData, ""),
		        new ObservableInt(ProfileKeys.EndTutorial, 0),
		        new ObservableString(ProfileKeys.BonusEvents, ""),
		        new ObservableInt(ProfileKeys.RateMe, 0)
	        };



	        var p = Msf.Server.Profiles;

	        p.FillProfileValues(defaultProfile, (successful, error) =>
	        {
		        if (!successful)
			        Logs.Error("Failed to retrieve profile values: " + error);

		        GameObject tmpPlayer = null;
		       
		        if (defaultProfile.GetProperty<ObservableInt>((short)9) == null)
		        {
			        defaultProfile.GetProperty<ObservableInt>((short)9).Set(0);
		        }
		        
		        if (string.IsNullOrEmpty(defaultProfile.GetProperty<ObservableString>(ProfileKeys.MissionsData).Value))
		        {
			        var missionsManager = _services.GetService<IMissionsManager>();
			        var missionsManaagProfile = missionsManager.GetDefaultMissionsProfile();
			        
			        var b64 = Convert.ToBase64String(MessagePackSerializer.Serialize(missionsManaagProfile));
			        Debug.Log("DEFAULT: "+b64);
			        defaultProfile.GetProperty<ObservableString>(ProfileKeys.MissionsData).Set(b64);


		        }
		        if (string.IsNullOrEmpty(defaultProfile.GetProperty<ObservableString>(ProfileKeys.BonusEvents).Value))
		        {
			        var b64Bonus = Convert.ToBase64String(MessagePackSerializer.Serialize(
				        _services.GetService<IBonusEventsManager>().GetDefaultPlayerBonusEventsProfile));
			        Debug.Log("DEFAULT: " + b64Bonus);
			        defaultProfile.GetProperty<ObservableString>(ProfileKeys.BonusEvents).Set(b64Bonus);
		        }

		        
		        
		        
		        
		        
		        // The username's hash becomes the profile id and the filled profile is attached to
		        // it.
		        var player = CreateDebugGuestPlayer(out tmpPlayer, msfPlayer.Connection, msfPlayer.Username.GetHashCode(),defaultProfile);

		        //SetDefaultProfile Custom
		        var nameProperty = defaultProfile.GetProperty<ObservableString>(ProfileKeys.UserName);
		        var name = nameProperty.Value;
		        
		        
		        player.SetName(name);

		        Debug.Log("Server add player::" + player.NetId + ":: name::" + player.Name);

		        // As in the standalone path: the joining client gets existing names, then its own
		        // name is broadcast.
		        _serverTransmitter.SendOtherPlayerNames(msfPlayer.Connection.connectionId);


		        _serverTransmitter.SendChangePlayerName(player.NetId, name);

		        var playerProfile = _serverManager.GetPlayerProfile(player.NetId);
		        playerProfile.IdUserMsf = msfPlayer.Username;
		        playerProfile.UserMsf = msfPlayer;
		        
		        
		        // Only the exact value 1 marks the tutorial as finished; any other value leaves
		        // the flag as the new profile has it.
		        if (defaultProfile.GetProperty<ObservableInt>(ProfileKeys.EndTutorial).Value == 1)
		        {
			        playerProfile.TutrorialEnd = true;
		        }


		        {
			        Debug.Log("TUTORIL END: "+playerProfile.TutrorialEnd);
		        }

		        var slotInventoryCount = defaultProfile.GetProperty<ObservableInt>((short)5);

		        // One empty inventory slot is created per counted slot.
		        for (var i = 0; i < slotInventoryCount.Value; i++)
			        playerProfile.Inventory.AddResource(new SlotInventoryResource(i, null));

		        // Keys 0 to 3 of this dictionary give the four equipped item ids.
		        var EquipmentInventory = defaultProfile.GetProperty<ObservableDictionaryInt>((short)1);

		        playerProfile.EquipmentHeadId = EquipmentInventory.GetValue(0); //1 Head
		        playerProfile.EquipmentBodyId = EquipmentInventory.GetValue(1); //2 Body
		        playerProfile.EquipmentLegsId = EquipmentInventory.GetValue(2); //3 Legs
		        playerProfile.EquipmentVechiclesId = EquipmentInventory.GetValue(3); //4 Vehicle

		        var EquipmentInventoryTemp = defaultProfile.GetProperty<ObservableDictionaryInt>((short)2);

		        var EmojiList = defaultProfile.GetProperty<ObservableDictionaryInt>((short)3);

		        var slotCount = 0;

		        // Each stored emoji id and count goes into its own slot, numbered from 0 in the
		        // dictionary's enumeration order.
		        foreach (var pair in EmojiList.Pairs)
		        {
			        var itemSlot = new SlotInventoryResource(slotCount,
				        new EmojiResource(pair.Key, pair.Value));

			        playerProfile.Inventory.AddResource(itemSlot);
			        slotCount++;
		        }

		        // Keys are narrowed to a byte before becoming currency types; values are the
		        // amounts.
		        foreach (var pair in EquipmentInventoryTemp.Pairs)
			        playerProfile.Inventory.AddResource(new CurrencyResource((CurrencyTypes) ((byte) pair.Key),
				        pair.Value));

		        // In this dictionary the key is the item id and the value is the equipment type.
		        foreach (var pair in defaultProfile.GetProperty<ObservableDictionaryInt>((short)4).Pairs)
			        playerProfile.Inventory.AddResource(new EquipmentResource((EquipmentTypes) pair.Value, pair.Key));

		        // Registering last means the player is visible to admin handlers and the online
		        // count only once its inventory is loaded.
		        _serverManager.AddPlayer(player.NetId, player);
	        });
        }
        #endregion

        /// <summary>
        /// Fills a profile from DefaultPlayerData: skins unless noSetSkin is true, coins, empty
        /// slots, then items. Equipment items are added as equipment resources, emojis into slot i
        /// with their count, and other types are skipped. With an MSF profile attached, its stored
        /// dictionaries are cleared and rewritten from the defaults, and the four equipped ids are
        /// added to both the inventory and the stored data. Without one, only the four equipped ids
        /// are added to the inventory.
        /// </summary>
        public void DefaultPlayerProfile(IPlayerProfile profile,DefaultPlayerData defaultPlayerData,bool noSetSkin = false)
            {
                //SET SKIN TO PROFILE
                if(!noSetSkin)
                {
                    profile.EquipmentHeadId = defaultPlayerData.ItemHead.Id;
                    profile.EquipmentBodyId = defaultPlayerData.ItemBody.Id;
                    profile.EquipmentLegsId = defaultPlayerData.ItemLegs.Id;
                    profile.EquipmentVechiclesId = defaultPlayerData.ItemVehicle.Id;
                }
                
                //GIVE COINS
                foreach (var item in defaultPlayerData.Coins)
                {
                    profile.Inventory.AddResource(new CurrencyResource(item.Currency.CurrencyType,item.Amount));
                }


                //GIVE INVENTORY
                for (var i = 0; i < defaultPlayerData.CountSlotInventory; i++)
                {
                    profile.Inventory.AddResource(new SlotInventoryResource(i, null));
                }



                for (var i = 0; i < defaultPlayerData.Inventory.Count; i++)
                {
                    // When the default item list is longer than the slot count, no item is added
                    // at all: the first pass logs the error and breaks.
                    if (defaultPlayerData.Inventory.Count > defaultPlayerData.CountSlotInventory)
                    {
                        Debug.LogError("Count Inventory Items > Count Slot Inventory");
                        break;
                    }
                        
                    var itemSlot = defaultPlayerData.Inventory[i];
                    var checkType = itemSlot.item.Result.GameResourceType;
                      

                    switch (checkType)
                    {
                        case GameResourceTypes.Equipment:
					        EquipmentResource item = new EquipmentResource(((ItemBodyPart)itemSlot.item.Result).EquipmentType,
                                ((ItemBodyPart)itemSlot.item.Result).Id);

                             profile.Inventory.AddResource(item);
                            break;
                        case GameResourceTypes.Emoji:


					        SlotInventoryResource resource = new SlotInventoryResource(i,new EmojiResource( ((EmojiItem)itemSlot.item.Result).Id,itemSlot.count));
					        
					        profile.Inventory.AddResource(resource);
                            break;
                        default:
                            continue;
                    }
                }




                if (profile.ProfileMsf != null)
                {
				    if (!string.IsNullOrEmpty(profile.ProfileMsf.GetProperty<ObservableString>(ProfileKeys.MissionsData).Value))
				    {
					    var missionsManager = _services.GetService<IMissionsManager>();
					    var missionsManaagProfile = missionsManager.GetDefaultMissionsProfile();
			        
					    var b64 = Convert.ToBase64String(MessagePackSerializer.Serialize(missionsManaagProfile));
					    profile.ProfileMsf.GetProperty<ObservableString>(ProfileKeys.MissionsData).Set(b64);


				    }
				    
                    // The stored item, emoji, currency and equipment dictionaries are emptied
                    // before being rewritten below.
                    var InventoryProperty = profile.ProfileMsf.GetProperty<ObservableDictionaryInt>((short)4);

                    foreach (var pair in InventoryProperty.Pairs)
                    {
                        InventoryProperty.Remove(pair.Key);
                    }

                    var EmojiProperty = profile.ProfileMsf.GetProperty<ObservableDictionaryInt>((short)3);

                    foreach (var pair in EmojiProperty.Pairs)
                        EmojiProperty.Remove(pair.Key);


                    var CurrencyProperty = profile.ProfileMsf.GetProperty<ObservableDictionaryInt>((short)2);
                    foreach (var pair in CurrencyProperty.Pairs)
                    {
                        CurrencyProperty.Remove(pair.Key);
                    }

                    var EquipmentProperty = profile.ProfileMsf.GetProperty<ObservableDictionaryInt>((short)1);

                    foreach (var pair in EquipmentProperty.Pairs)
                    {
                        EquipmentProperty.Remove(pair.Key);
                    }
                    
                    var Properties = profile.ProfileMsf.GetProperty<ObservableString>((short)0).Value;
                    //DEFAULT PROFILE GIVE COINS
                    foreach (var item in defaultPlayerData.Coins)
                    {
                        // Currency keys are written as the byte value of the currency type,
                        // matching how OnPlayerJoined reads them back.
                        CurrencyProperty.SetValue((byte)item.Currency.CurrencyType,item.Amount);
                    }

                    //DEFAULT PROFILE GIVE ITEMS
                    for (var i = 0; i < defaultPlayerData.Inventory.Count; i++)
                    {
                        var itemSlot = defaultPlayerData.Inventory[i];
                        var checkType = itemSlot.item.Result.GameResourceType;

                        // Stored items use item id as key and equipment type as value, emojis use
                        // id and count. Unlike the first item loop, any other resource type here
                        // throws ArgumentOutOfRangeException.
                        switch (checkType)
                        {
                            case GameResourceTypes.Equipment:
                                InventoryProperty.SetValue(((ItemBodyPart)itemSlot.item.Result).Id,
                                    (int)((ItemBodyPart)itemSlot.item.Result).EquipmentType);
                                break;
                            case GameResourceTypes.Emoji:
                                EmojiProperty.SetValue(((EmojiItem) itemSlot.item.Result).Id, itemSlot.count);
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    }

                    
                    //SET EQUIPMENT INVENTORY
                    var defaultEquipmentSkinsData = new Dictionary<int, int>();
                    // Keys 0 to 3 stand for the four equipment positions; values come from the
                    // defaults, or from the profile when skins were not set.
                    if (!noSetSkin)
                    {
                        defaultEquipmentSkinsData = new Dictionary<int, int>()
                        {
                            {0,defaultPlayerData.ItemHead.Id},
                            {1,defaultPlayerData.ItemBody.Id},
                            {2,defaultPlayerData.ItemLegs.Id},
                            {3,defaultPlayerData.ItemVehicle.Id}
                        };
                    }
                    else
                    {
                        defaultEquipmentSkinsData = new Dictionary<int, int>()
                        {
                            {0,profile.EquipmentHeadId},
                            {1,profile.EquipmentBodyId},
                            {2,profile.EquipmentLegsId},
                            {3,profile.EquipmentVechiclesId}
                        };
                    }
                    

                    foreach (var pair in defaultEquipmentSkinsData)
                    {
                        //DEFAULT PROFILE GIVE EQUIPMENT APPEAR
                        EquipmentProperty.SetValue(pair.Key,pair.Value);


                    }

                    
                    // Each equipped id is added to the inventory with its position key cast to an
                    // equipment type, and recorded in the stored items as id mapped to that key.
                    foreach (var pair in defaultEquipmentSkinsData)
                    {
                      
                        var item = new EquipmentResource((EquipmentTypes)pair.Key,pair.Value);
                        profile.Inventory.AddResource(item);
                        InventoryProperty.SetValue(pair.Value, pair.Key);
                    }
                    
                    //SET SLOT COUNTER
					
                    profile.ProfileMsf.GetProperty<ObservableInt>((short)5).Set(defaultPlayerData.Inventory.Count);
                    Debug.Log("RESET SlotInventoryCount");
                }
                else
                {
                    var defaultEquipmentSkinsData = new Dictionary<int, int>()
                    {
                        {0,profile.EquipmentHeadId},
                        {1,profile.EquipmentBodyId},
                        {2,profile.EquipmentLegsId},
                        {3,profile.EquipmentVechiclesId}
                    };

                    foreach (var pair in defaultEquipmentSkinsData)
                    {
                        var item = new EquipmentResource((EquipmentTypes)pair.Key,pair.Value);
                        profile.Inventory.AddResource(item);
                    }
                    
                }


        }

        /// <summary>
        /// Only logs; no player cleanup happens here.
        /// </summary>
        private void OnPlayerLeft(UnetMsfPlayer player)
        {
	        Debug.Log("OnPlayerLeftServer");
        }
		
        public delegate void OnInitAllServicesHandler(IServices services) ;

        /// <summary>
        /// Set in Awake, so it refers to the most recently awakened manager.
        /// </summary>
        public static ServerNetworkManager Instance;

        /// <summary>
        /// Its active state selects the mode: active means MSF room mode, inactive means standalone
        /// server.
        /// </summary>
        [SerializeField] private GameObject _msfHolder;

        /// <summary>
        /// Activates the MSF holder, stores the instance, and caps the frame rate at 30. A missing
        /// game room logs an error and returns before any event or handler is registered.
        /// </summary>
        private void Awake() 
        {
	        base.Awake();
	        _msfHolder.SetActive(true);
	        Debug.Log("MSF Enabled");
	  
	        
        
	        Instance = this;
	        // Unity ignores targetFrameRate while vSync is on, so vSync is turned off first.
	        QualitySettings.vSyncCount = 0; // VSync must be disabled
	        Application.targetFrameRate = 30;
	        // Must have a game room
			if (_gameRoom == null)
			{
				Debug.LogError("Game Room property is not set on NetworkManager");
				return;
			}

			

			/* This event is invoked when msfPlayer has been given a username,
			 * so you can spawn your player in : */
			if (_msfHolder.activeSelf)
			{
				// In MSF mode players are created from room events instead of Mirror's add-player
				// path.
				_gameRoom.PlayerJoined += OnPlayerJoined;
				_gameRoom.PlayerLeft += OnPlayerLeft;

				// Register the admin message handlers
				Msf.Connection.SetHandler(AdminAddCoinsOpCode, HandleAdminAddCoins);
				Msf.Connection.SetHandler(AdminAddEmojiOpCode, HandleAdminAddEmoji);
				Msf.Connection.SetHandler(ServerInfoRequestOpCode, HandleServerInfoRequest);
				Msf.Connection.SetHandler(SendClearGCOpCode, HandleClearGC);
				Msf.Connection.SetHandler(TakeSnapshotOpCode, HandleSnapshot);
				Msf.Connection.SetHandler(GetOnlineOpCode, HandleGetOnline);
			}
			else
			{
				Debug.Log("StartServer2");
				// Standalone mode allows 100 connections and starts the server directly.
				maxConnections = 100;
				base.StartServer();
			}


            // Find the tutorial reset objects, inactive ones included, and activate the first
            var rootObjs = Resources.FindObjectsOfTypeAll<ResetUserEndTutorial>();
            
            // FindObjectsOfTypeAll also finds inactive objects; only the first one found is
            // activated.
            if(rootObjs.Length > 0)
            {
                rootObjs[0].gameObject.SetActive(true);
            }
        }
    }
}
