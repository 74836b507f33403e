/*
 * Runs a master server with auth and profile modules in the same process as its client, stepping
 * the engine loop by hand while waiting on callbacks. Checks that player profiles persist to
 * profiles.json and that a reset guest is rebuilt from defaults. The constructor gives each test
 * its own data folder and free port and makes the master listen through ServerSocketTelepathy;
 * Dispose disconnects, resets the loop and deletes the folder. FilledZoneProfile acts as a zone
 * server asking the master to fill an empty profile.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Barebones.MasterServer;
using Barebones.Networking;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The master server listening with the project's ServerSocketTelepathy, a client in the same process.</summary>
    public class MasterServerTests : IDisposable
    {
        private readonly string _dataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "msf-tests-" + Guid.NewGuid().ToString("N"));
        private readonly int _port;

        public MasterServerTests()
        {
            EngineLoop.Reset();
            Application.Configure(_dataPath, _dataPath);
            // Set before StartMaster, so the master's listening socket comes from this factory.
            Msf.Advanced.ServerSocketFactory = () => new ServerSocketTelepathy();
            // Binding port 0 lets the system pick a free loopback port, and the listener is
            // stopped at once so the master can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            _port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }

        public void Dispose()
        {
            // Msf.Connection is static, so it is dropped here so the next test's client starts
            // unconnected.
            Msf.Connection.Disconnect();
            EngineLoop.Reset();
            Directory.Delete(_dataPath, true);
        }

        private GameObject StartMaster()
        {
            var master = new GameObject("Master");
            var server = master.AddComponent<MasterServerBehaviour>();
            server.MasterPort = _port;
            master.AddComponent<AuthModule>();
            master.AddComponent<ProfilesModule>();
            // The master's profile factory: new players start from the DefaultPlayerData asset.
            var defaults = ScriptableObject.CreateInstance<DefaultPlayerData>();
            defaults.ItemHead = Item<ItemBodyPartHead>(1);
            defaults.ItemBody = Item<ItemBodyPartBody>(2);
            defaults.ItemLegs = Item<ItemBodyPartLegs>(3);
            defaults.ItemVehicle = Item<ItemBodyPartVehicle>(4);
            var coins = ScriptableObject.CreateInstance<Currency>();
            coins.CurrencyType = CurrencyTypes.Coins;
            defaults.Coins = new[] { new CurrencyDefinition(coins, 100) };
            defaults.CountSlotInventory = 6;
            // PlayerProfilesModule builds new players from its private _defaultPlayerData field,
            // which is set by reflection on the component just added.
            typeof(PlayerProfilesModule).GetField("_defaultPlayerData", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(master.AddComponent<PlayerProfilesModule>(), defaults);
            // The client connects only after the server reports it is running.
            PumpUntil(() => server.IsRunning);
            Msf.Connection.Connect("127.0.0.1", _port);
            PumpUntil(() => Msf.Connection.IsConnected);
            return master;
        }

        private static T Item<T>(int id) where T : ItemBodyPart
        {
            var item = ScriptableObject.CreateInstance<T>();
            item.uniqueId = id;
            return item;
        }

        private static void PumpUntil(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                // Fails the test after 10 seconds instead of looping forever.
                Assert.True(clock.Elapsed < TimeSpan.FromSeconds(10), "timed out");
                EngineLoop.Step(0.02f);
                Thread.Sleep(2);
            }
        }

        /// <summary>
        /// Pumps until the getter returns non-null, then returns a fresh read of it.
        /// </summary>
        private static T Wait<T>(Func<T> result) where T : class
        {
            PumpUntil(() => result() != null);
            return result();
        }

        [Fact]
        public void ProfileChangedOnAZoneServerIsReadBackAfterTheMasterRestarts()
        {
            GameObject master = StartMaster();
            ObservableServerProfile profile = FilledZoneProfile();
            // The 100 coins and head item 1 come from the defaults built in StartMaster.
            Assert.Equal(100, profile.GetProperty<ObservableDictionaryInt>(ProfileKeys.InventoryCurrencyData).GetValue((int)CurrencyTypes.Coins));
            Assert.Equal(1, profile.GetProperty<ObservableDictionaryInt>(ProfileKeys.EquipmentData).GetValue((int)EquipmentType.Head));
            profile.GetProperty<ObservableDictionaryInt>(ProfileKeys.InventoryCurrencyData).SetValue((int)CurrencyTypes.Coins, 250);
            profile.GetProperty<ObservableString>(ProfileKeys.UserName).Set("Ann");
            // Waiting for profiles.json means the edits have been saved before the master is
            // destroyed.
            PumpUntil(() => File.Exists(System.IO.Path.Combine(_dataPath, "profiles.json")));

            // The master object is destroyed and the loop stepped once. A fresh StartMaster then
            // reads profiles back from the same data folder.
            UnityEngine.Object.Destroy(master);
            Msf.Connection.Disconnect();
            EngineLoop.Step(0.02f);
            StartMaster();
            profile = FilledZoneProfile();

            Assert.Equal(250, profile.GetProperty<ObservableDictionaryInt>(ProfileKeys.InventoryCurrencyData).GetValue((int)CurrencyTypes.Coins));
            Assert.Equal("Ann", profile.GetProperty<ObservableString>(ProfileKeys.UserName).Value);
            // Six slots is CountSlotInventory from the defaults, which the edits left unchanged.
            Assert.Equal(6, profile.GetProperty<ObservableInt>(ProfileKeys.SlotInventoryCount).Value);
        }

        [Fact]
        public void AGuestsResetProfileIsBuiltAgainFromPlayerProfilesModulesDefaults()
        {
            StartMaster();
            AccountInfoPacket account = null;
            Msf.Client.Auth.LogInAsGuest((info, e) => account = info);
            string guest = Wait(() => account).Username;
            FilledZoneProfile(guest).GetProperty<ObservableDictionaryInt>(ProfileKeys.InventoryCurrencyData).SetValue((int)CurrencyTypes.Coins, 250);
            PumpUntil(() => File.Exists(System.IO.Path.Combine(_dataPath, "profiles.json")));

            // After ResetPlayer, filling the guest's profile again yields the default 100 coins
            // instead of the saved 250.
            new GameObject("Main").AddComponent<MainScene>().ResetPlayer();

            Assert.Equal(100, FilledZoneProfile(guest).GetProperty<ObservableDictionaryInt>(ProfileKeys.InventoryCurrencyData).GetValue((int)CurrencyTypes.Coins));
        }

        /// <summary>As a zone server does: an empty profile with every property, filled from the master.</summary>
        private static ObservableServerProfile FilledZoneProfile(string username = "player1")
        {
            var profile = PlayerProfilesModule.CreateProfileInServer(username);
            string filled = null;
            // The callback's ok flag and error are joined, so success with no error text reads
            // "True:".
            Msf.Server.Profiles.FillProfileValues(profile, (ok, e) => filled = ok + ":" + e);
            Assert.Equal("True:", Wait(() => filled));
            return profile;
        }
    }
}
