using System;
using System.Linq;
using Barebones.MasterServer;
using Barebones.Networking;
using Mirror;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The programs as the README starts them: the host's master (with -spawnZones, which spawns the zone server)
    /// in a child process, this process a bare client that joins through the master.
    /// </summary>
    public class HostTests : IDisposable
    {
        private readonly MasterProcess _master = new MasterProcess("-spawnZones", "-ZonePort", MasterProcess.FreePort().ToString());

        public HostTests()
        {
            EngineLoop.Reset();
            Application.Configure(_master.Run, System.IO.Path.Combine(_master.Run, "client"));
        }

        public void Dispose()
        {
            NetworkManager.singleton?.StopClient();
            Msf.Connection.Disconnect();
            _master.Dispose();
            EngineLoop.Reset();
        }

        [Fact]
        public void TheZoneRegistersItsRoomAndAPlayerJoiningThroughTheMasterIsSpawnedWithItsProfileAndInitData()
        {
            _master.PumpUntil(() => _master.Printed("Room registered: Level1") > 0, "the zone's room registered");

            GetOtherPlayerNamesMessage names = null;
            InitDataUser init = null;
            SharesDataMessage shares = null;
            SyncInventoryPlayeMessage inventory = null;
            var (account, access, client) = _master.Join(Msf.Connection, Msf.Client.Auth, port =>
            {
                // A bare client: the player prefab is found by name.
                var prefab = new GameObject("Player");
                prefab.SetActive(false);
                prefab.AddComponent<NetworkIdentity>();
                var manager = new GameObject("NetworkManager").AddComponent<NetworkManager>();
                manager.spawnPrefabs.Add(prefab);
                manager.networkPort = port;
                NetworkClient started = manager.StartClient();
                started.RegisterHandler(1007, m => names = m.ReadMessage<GetOtherPlayerNamesMessage>());
                started.RegisterHandler(1029, m => init = m.ReadMessage<InitDataUser>());
                started.RegisterHandler(1027, m => shares = m.ReadMessage<SharesDataMessage>());
                started.RegisterHandler(1012, m => inventory = m.ReadMessage<SyncInventoryPlayeMessage>());
                return started;
            });
            Assert.Equal("Level1_Client", access.SceneName);

            _master.PumpUntil(() => names != null && NetworkIdentity.spawned.Values.Any(i => i.isLocalPlayer), "spawned");
            uint netId = NetworkIdentity.spawned.Values.Single(i => i.isLocalPlayer).netId;
            client.Send(1029, new GetDataInitPlayerMessage { PlayerNetId = netId });
            client.Send(1018, new GetInventoryPlayerMessage { PlayerNetId = netId });
            _master.PumpUntil(() => init != null && shares != null && inventory != null, "init data");

            Assert.Equal(account.Username, init.IdMsfUser);
            Assert.False(init.EndTutorial);
            Assert.Equal(new[] { 1, 2 }, shares.data.Shares.Select(s => s.Id));
            // The profile the master built from PlayerProfilesModule's defaults (data/Resources/Settings/DefaultPlayerData.json).
            Assert.Equal(100, inventory.CurrecyAmount[Array.IndexOf(inventory.CurrecyId, (int)CurrencyTypes.Coins)]);
            Assert.Equal(6, inventory.Slots.Length);
            Assert.Contains(inventory.Slots, s => s.emojiId == 103 && s.emojiCount == 10);
        }
    }
}
