/*
 * End-to-end tests that start a master server as a child process with zone spawning for two worlds
 * and one zone, and use this process as a bare client. A test logs in through the master, asks it
 * for a zone's room access, joins that zone with a Mirror client and checks the messages that come
 * back. The constructor resets the engine loop and configures the application before any test body
 * runs. Dispose tears down in reverse order: the Mirror client, the master connection, the child
 * process, then the engine loop. LogIn, EnterWorld, Join, Request and PumpUntil all go through the
 * single MasterProcess field.
 */
using System;
using System.Linq;
using System.Net.Http;
using Barebones.MasterServer;
using Barebones.Networking;
using Mirror;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The programs as the README starts them: the host's master (with -spawnZones, which spawns a zone server per
    /// world) in a child process, this process a bare client that joins through the master.
    /// </summary>
    public class HostTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each fact, so each test gets its own master and a fresh
        /// zone port from FreePort. The worlds and zone listed here are what the tests expect: a
        /// Level1 room for World1 and another for World2.
        /// </summary>
        private readonly MasterProcess _master = new MasterProcess("-spawnZones", "-ZonePort", MasterProcess.FreePort().ToString(), "-Worlds", "World1,World2", "-Zones", "Level1");

        public HostTests()
        {
            // Clears engine loop state before this test configures anything.
            EngineLoop.Reset();
            // Configures the application with the master's run directory and a client subdirectory
            // beneath it.
            Application.Configure(_master.Run, System.IO.Path.Combine(_master.Run, "client"));
        }

        public void Dispose()
        {
            // The null-conditional covers tests that end before Join has created a NetworkManager.
            NetworkManager.singleton?.StopClient();
            Msf.Connection.Disconnect();
            // The child process goes only after this process has dropped its zone and master
            // connections.
            _master.Dispose();
            EngineLoop.Reset();
        }

        [Fact]
        public void TheZoneRegistersItsRoomAndAPlayerJoiningThroughTheMasterIsSpawnedWithItsProfileAndInitData()
        {
            AccountInfoPacket account = LogIn();
            RoomAccessPacket access = EnterWorld("Level1,World1,false,1.0");
            Assert.Equal("Level1_Client", access.SceneName);

            // Each handler registered below fills one of these, and each stays null until its
            // message arrives, which is what the waits below check.
            GetOtherPlayerNamesMessage names = null;
            InitDataUser init = null;
            SharesDataMessage shares = null;
            SyncInventoryPlayeMessage inventory = null;
            NetworkClient client = Join(access, account, c =>
            {
                c.RegisterHandler(1007, m => names = m.ReadMessage<GetOtherPlayerNamesMessage>());
                c.RegisterHandler(1029, m => init = m.ReadMessage<InitDataUser>());
                c.RegisterHandler(1027, m => shares = m.ReadMessage<SharesDataMessage>());
                c.RegisterHandler(1012, m => inventory = m.ReadMessage<SyncInventoryPlayeMessage>());
            });

            // The local player's netId only exists once Mirror has spawned the local player
            // object, so the requests below must wait for it.
            PumpUntil(() => names != null && NetworkIdentity.spawned.Values.Any(i => i.isLocalPlayer), "spawned");
            uint netId = NetworkIdentity.spawned.Values.Single(i => i.isLocalPlayer).netId;
            // Both requests carry that netId, and their replies fill init, shares and inventory.
            client.Send(1029, new GetDataInitPlayerMessage { PlayerNetId = netId });
            client.Send(1018, new GetInventoryPlayerMessage { PlayerNetId = netId });
            PumpUntil(() => init != null && shares != null && inventory != null, "init data");

            // The init data names the player by the guest account's username.
            Assert.Equal(account.Username, init.IdMsfUser);
            Assert.False(init.EndTutorial);
            Assert.Equal(new[] { 1, 2 }, shares.data.Shares.Select(s => s.Id));
            // The profile the master built from PlayerProfilesModule's defaults (data/Resources/Settings/DefaultPlayerData.json).
            Assert.Equal(100, inventory.CurrecyAmount[Array.IndexOf(inventory.CurrecyId, (int)CurrencyTypes.Coins)]);
            Assert.Equal(6, inventory.Slots.Length);
            Assert.Contains(inventory.Slots, s => s.emojiId == 103 && s.emojiCount == 10);
        }

        [Fact]
        public void AFullWorldSendsAPlayerWhoMayBeMovedToAnotherWorldAndRefusesOneWhoChoseIt()
        {
            AccountInfoPacket first = LogIn();
            // Sets World1's limit to zero through the master console, and the console echoes the
            // new limit back.
            Assert.Equal("World:World1 MaxUser:0\n", _master.Command("mserver world maxuser World1 0"));
            // This player lands in World1, which then holds one player over its limit of zero.
            Join(EnterWorld("Level1,World1,True,1.0"), first, c => { });
            PumpUntil(() => NetworkIdentity.spawned.Values.Any(i => i.isLocalPlayer), "spawned");
            // Dropping the master connection and logging in again gives a second guest while the
            // first player stays on the zone.
            Msf.Connection.Disconnect();
            LogIn();

            // IsFlledWorld counts from -1: World1 is full with one player over its limit.
            (ResponseStatus status, IIncommingMessage response) = Request(MessageHelper.Create(101, "Level1,World1,False,1.0"));
            Assert.Equal((ResponseStatus.Error, "World Filled"), (status, response.AsString()));
            // With the flag True the same request is not refused, and the access it returns names
            // World2, the only other world.
            Assert.Equal("World2", EnterWorld("Level1,World1,True,1.0").Properties[MsfDictKeys.Region]);
        }

        [Fact]
        public void AWorldAddedFromTheConsoleIsListedAndReachedByTeleportUntilRemovedThenItsZoneIsUnknown()
        {
            AccountInfoPacket account = LogIn();
            // The console's reply text, spelling included, is matched exactly, and the new world
            // shows the same limit of 200 as the others.
            Assert.Equal("SUCESSS  Add World:World3 MaxUser:200 \n", _master.Command("mserver world add World3"));
            // Exactly three registrations: the two LogIn waited for plus the one spawned for
            // World3.
            PumpUntil(() => _master.Printed("Room registered: Level1") == 3, "World3's zone");
            // Worlds formats each entry as id:count/max.
            Assert.Equal(new[] { "World1:0/200", "World2:0/200", "World3:0/200" }, Worlds());

            // As GamesRoom.TeleportPlayerToAnotherZone asks (100): refused from a player, answered once it registers a room (32006); the client then takes the access (102).
            IMessage teleport = MessageHelper.Create(100, new TeleportRequestPacket { Username = account.Username, WorldId = "World3", ZoneName = "Level1", Position = "1,2,0" });
            Assert.Equal(ResponseStatus.Unauthorized, Request(teleport).Status);
            var room = new RoomOptions { Name = "Test", Properties = { [MsfDictKeys.Region] = "Test", [GameModule.ZoneNameKey] = "Test" } };
            Assert.Equal(ResponseStatus.Success, Request(MessageHelper.Create(32006, room)).Status);
            Assert.Equal(ResponseStatus.Success, Request(teleport).Status);
            RoomAccessPacket access = Request(MessageHelper.Create(102)).Response.Deserialize(new RoomAccessPacket());
            // The access carries the world, the position exactly as the teleport sent it, and the
            // zone's client scene.
            Assert.Equal(("World3", "1,2,0", "Level1_Client"), (access.Properties[MsfDictKeys.Region], access.Properties[GameModule.ZonePosition], access.SceneName));

            // The console's reply is not checked here; the world list below shows the removal.
            _master.Command("mserver world remove World3");
            Assert.Equal(new[] { "World1:0/200", "World2:0/200" }, Worlds());
            // This is polled, unlike the list check above: the world leaves the list at once, but
            // the teleport only reports its zone missing later.
            PumpUntil(() => Request(teleport).Response.AsString() == "Zone was not found", "World3's zone gone");
            // Both refusals name the world and zone that were asked for, whether the world is gone
            // or the zone name is unknown in an existing world.
            Assert.Equal("Zone not found: WorldId: World3 NameZone: Level1", Request(MessageHelper.Create(101, "Level1,World3,False,1.0")).Response.AsString());
            Assert.Equal("Zone not found: WorldId: World1 NameZone: Level9", Request(MessageHelper.Create(101, "Level9,World1,True,1.0")).Response.AsString());
        }

        [Fact]
        public void ConsoleCommandsReachAConnectedPlayersCoinsAndEmojiAndTheZonesAnswers()
        {
            AccountInfoPacket account = LogIn();
            SyncInventoryPlayeMessage inventory = null;
            bool named = false;
            NetworkClient client = Join(EnterWorld("Level1,World1,True,1.0"), account, c =>
            {
                c.RegisterHandler(1012, m => inventory = m.ReadMessage<SyncInventoryPlayeMessage>());
                // named is or-ed, so it stays true once any change to Ann has arrived, whatever
                // names later messages carry.
                c.RegisterHandler(1006, m => named |= m.ReadMessage<ChangePlayerNameMessage>().PlayerName == "Ann");
            });
            PumpUntil(() => NetworkIdentity.spawned.Values.Any(i => i.isLocalPlayer), "spawned");
            // The admin handlers find the player by its character's name.
            client.Send(1006, new ChangePlayerNameMessage { NetId = NetworkIdentity.spawned.Values.Single(i => i.isLocalPlayer).netId, PlayerName = "Ann" });
            PumpUntil(() => named, "named");
            // Get reads the master over HTTP, so the online count is checked through both the
            // console and the HTTP endpoint.
            Assert.Equal(("1\n", "1"), (_master.Command("mserver online"), _master.Get("/mserver/online")));
            Assert.Contains("Room: World:World1 MaxUser:200  Name:Level1 Online:1", _master.Command("mserver room list"));

            // Ann's starting 100 coins plus 50 give the 150 awaited below.
            _master.Command("user coins add Ann 1 50");
            // The null-conditional keeps the check false until the first inventory sync arrives.
            PumpUntil(() => inventory?.CurrecyAmount[Array.IndexOf(inventory.CurrecyId, (int)CurrencyTypes.Coins)] == 150, "coins added");
            // Emoji 103 starts at 10, so adding 5 makes the 15 awaited.
            _master.Command("user emoji add Ann 103 5");
            PumpUntil(() => inventory.Slots.Any(s => s.emojiId == 103 && s.emojiCount == 15), "emoji added");
            _master.Command("mserver server info");
            // The zones answer later, so the console output is polled over HTTP for a Level1 entry
            // carrying memory data.
            PumpUntil(() => _master.Get("/console/out").Contains("{\"name\":\"Level1\",\"memorytotal\""), "the zones' server info");
            // POSTs a body of fps=30 and fails on a non-success status, and the GET after it reads
            // the value back.
            _master.Http.PostAsync("http://127.0.0.1:" + _master.RestPort + "/mserver/fps", new StringContent("fps=30")).Result.EnsureSuccessStatusCode();
            Assert.Equal("30", _master.Get("/mserver/fps"));
        }

        /// <summary>Waits for both worlds' zones, then logs in as a guest.</summary>
        private AccountInfoPacket LogIn()
        {
            // At least two, one per configured world, so a call made after more zones have
            // registered passes at once.
            PumpUntil(() => _master.Printed("Room registered: Level1") >= 2, "the zones' rooms registered");
            // Logs in over the shared master connection with its auth module, and the returned
            // account is what Join later presents to the zone.
            return _master.LogIn(Msf.Connection, Msf.Client.Auth);
        }

        /// <summary>
        /// Sends the comma-separated enter request over the shared connection and returns the room
        /// access the master answers with.
        /// </summary>
        private RoomAccessPacket EnterWorld(string request) => _master.EnterWorld(Msf.Connection, request);

        /// <summary>A bare client: the player prefab is found by name.</summary>
        private NetworkClient Join(RoomAccessPacket access, AccountInfoPacket account, Action<NetworkClient> handlers)
        {
            // The template is kept inactive so it never runs itself, and a NetworkIdentity is all
            // Mirror needs to register it as a spawnable prefab.
            var prefab = new GameObject("Player");
            prefab.SetActive(false);
            prefab.AddComponent<NetworkIdentity>();
            var manager = new GameObject("NetworkManager").AddComponent<NetworkManager>();
            manager.spawnPrefabs.Add(prefab);
            // Uses the zone's port from the access, so the client connects to the zone server
            // rather than the master.
            manager.networkPort = access.RoomPort;
            NetworkClient client = manager.StartClient();
            // Handlers go on before the master-side join, so replies sent as the player is
            // accepted are not missed.
            handlers(client);
            _master.Join(client, access, account);
            return client;
        }

        private (ResponseStatus Status, IIncommingMessage Response) Request(IMessage message) => _master.Request(Msf.Connection, message);

        private string[] Worlds() =>
            Request(MessageHelper.Create(104)).Response.Deserialize<WorldDataMessage>().WorldDatas.Select(w => w.id + ":" + w.count + "/" + w.max).ToArray();

        /// <summary>
        /// Delegates to the master helper, and what labels the event being awaited.
        /// </summary>
        private void PumpUntil(Func<bool> done, string what) => _master.PumpUntil(done, what);
    }
}
