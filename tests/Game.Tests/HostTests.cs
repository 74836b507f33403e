using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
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
        private readonly string _run = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "host-tests-" + Guid.NewGuid().ToString("N"));
        private readonly ConcurrentQueue<string> _masterOutput = new ConcurrentQueue<string>();
        private readonly Process _master;
        private readonly int _masterPort = FreePort();

        public HostTests()
        {
            EngineLoop.Reset();
            Application.Configure(_run, System.IO.Path.Combine(_run, "client"));
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (string arg in new[] { typeof(Host.Program).Assembly.Location, "master", "-spawnZones", "-MasterPort", _masterPort.ToString(),
                         "-RestPort", FreePort().ToString(), "-ZonePort", FreePort().ToString(), "-Worlds", "World1", "-Zones", "Level1", "-RunFolder", _run })
                start.ArgumentList.Add(arg);
            _master = Process.Start(start);
            _master.OutputDataReceived += (sender, e) => _masterOutput.Enqueue(e.Data);
            _master.ErrorDataReceived += (sender, e) => _masterOutput.Enqueue(e.Data);
            _master.BeginOutputReadLine();
            _master.BeginErrorReadLine();
        }

        public void Dispose()
        {
            NetworkManager.singleton?.StopClient();
            Msf.Connection.Disconnect();
            _master.Kill(true);
            _master.WaitForExit();
            EngineLoop.Reset();
            Directory.Delete(_run, true);
        }

        [Fact]
        public void TheZoneRegistersItsRoomAndAPlayerJoiningThroughTheMasterIsSpawnedWithItsProfileAndInitData()
        {
            PumpUntil(() => _masterOutput.Any(l => l != null && l.StartsWith("Room registered: Level1")), "the zone's room registered");

            Msf.Connection.Connect("127.0.0.1", _masterPort);
            PumpUntil(() => Msf.Connection.IsConnected, "connected to the master");
            AccountInfoPacket account = null;
            Msf.Client.Auth.LogInAsGuest((info, error) => account = info);
            PumpUntil(() => account != null, "logged in");
            ResponseStatus entered = ResponseStatus.Default;
            Msf.Connection.SendMessage(101, "Level1,World1,false,1.0", (status, response) => entered = status);
            PumpUntil(() => entered != ResponseStatus.Default, "world entered");
            Assert.Equal(ResponseStatus.Success, entered);
            RoomAccessPacket access = null;
            Msf.Connection.SendMessage(MessageHelper.Create(102), (status, response) => access = response.Deserialize(new RoomAccessPacket()));
            PumpUntil(() => access != null, "zone access");
            Assert.Equal("Level1_Client", access.SceneName);

            // A bare client: the player prefab is found by name; the access token is UnetGameRoom's message 40.
            var prefab = new GameObject("Player");
            prefab.SetActive(false);
            prefab.AddComponent<NetworkIdentity>();
            var manager = new GameObject("NetworkManager").AddComponent<NetworkManager>();
            manager.spawnPrefabs.Add(prefab);
            manager.networkPort = access.RoomPort;
            NetworkClient client = manager.StartClient();
            GetOtherPlayerNamesMessage names = null;
            InitDataUser init = null;
            SharesDataMessage shares = null;
            SyncInventoryPlayeMessage inventory = null;
            client.RegisterHandler(1007, m => names = m.ReadMessage<GetOtherPlayerNamesMessage>());
            client.RegisterHandler(1029, m => init = m.ReadMessage<InitDataUser>());
            client.RegisterHandler(1027, m => shares = m.ReadMessage<SharesDataMessage>());
            client.RegisterHandler(1012, m => inventory = m.ReadMessage<SyncInventoryPlayeMessage>());
            PumpUntil(() => client.isConnected, "connected to the zone");
            client.Send(40, new StringMessage(access.Token));
            ClientScene.AddPlayer(client.connection, new StringMessage(account.Username));

            PumpUntil(() => names != null && NetworkIdentity.spawned.Values.Any(i => i.isLocalPlayer), "spawned");
            uint netId = NetworkIdentity.spawned.Values.Single(i => i.isLocalPlayer).netId;
            client.Send(1029, new GetDataInitPlayerMessage { PlayerNetId = netId });
            client.Send(1018, new GetInventoryPlayerMessage { PlayerNetId = netId });
            PumpUntil(() => init != null && shares != null && inventory != null, "init data");

            Assert.Equal(account.Username, init.IdMsfUser);
            Assert.False(init.EndTutorial);
            Assert.Equal(new[] { 1, 2 }, shares.data.Shares.Select(s => s.Id));
            // The profile the master built from PlayerProfilesModule's defaults (data/Resources/Settings/DefaultPlayerData.json).
            Assert.Equal(100, inventory.CurrecyAmount[Array.IndexOf(inventory.CurrecyId, (int)CurrencyTypes.Coins)]);
            Assert.Equal(6, inventory.Slots.Length);
            Assert.Contains(inventory.Slots, s => s.emojiId == 103 && s.emojiCount == 10);
        }

        private void PumpUntil(Func<bool> done, string what)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.False(clock.Elapsed > TimeSpan.FromSeconds(30) || _master.HasExited, "no " + what + "; master:\n" + string.Join("\n", _masterOutput));
                EngineLoop.Step(0.02f);
                Thread.Sleep(5);
            }
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
