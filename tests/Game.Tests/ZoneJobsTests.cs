/*
 * Runs the real zone scene against a master in a child process shared through the class fixture,
 * with players joining as bare network clients. Each test instance copies the repository's data
 * folder into the master's run folder, rewriting the live-data address to its own port. StartZone
 * loads the scene on that copy, Join logs a client in and records every message it receives,
 * Advance steps the engine clock, and the master's PumpUntil waits for the resulting traffic.
 * Several tests read what the master stored for a player from its profiles.json. Dispose closes
 * the sockets and the network server so the next test can start a zone again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Threading;
using Barebones.MasterServer;
using Barebones.Networking;
using Host;
using MessagePack;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    using Object = UnityEngine.Object;
    using Path = System.IO.Path;

    /// <summary>
    /// The zone server's jobs that run by themselves: the host's zone scene on a copy of data/ in this process,
    /// its clock stepped by the test (a minute in sixty frames), the host's master in a child process, and players that are
    /// bare clients joining through the master. The jobs a player's message drives are in ZonePlayerJobsTests.cs.
    /// </summary>
    public partial class ZoneJobsTests : IClassFixture<MasterProcess>, IDisposable
    {
        private readonly MasterProcess _master;
        private readonly string _data;
        /// <summary>
        /// One free port per test instance, used both in the rewritten data files and by Serve.
        /// </summary>
        private readonly int _webPort = MasterProcess.FreePort();
        private readonly List<IClientSocket> _sockets = new List<IClientSocket>();
        /// <summary>
        /// Null until StartZone finds the scene's server manager.
        /// </summary>
        private IServerManager _server;

        public ZoneJobsTests(MasterProcess master)
        {
            _master = master;
            EngineLoop.Reset();
            // The path assumes the test binary sits five folders below the repository root.
            string repoData = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../data"));
            // A fresh folder per test instance, so tests never share or overwrite each other's
            // data copy.
            _data = Path.Combine(master.Run, "zone-" + Guid.NewGuid().ToString("N"));
            // The live-data address (README: an HTTP server on port 8000) is this test's own port.
            foreach (string file in Directory.GetFiles(repoData, "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(_data, Path.GetRelativePath(repoData, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.WriteAllText(copy, File.ReadAllText(file).Replace("127.0.0.1:8000", "127.0.0.1:" + _webPort));
            }
        }

        public void Dispose()
        {
            foreach (IClientSocket socket in _sockets)
                socket.Disconnect();
            // The Msf connection and Mirror's NetworkServer are static, so they must be closed
            // here or the next test's zone would find them still open.
            Msf.Connection.Disconnect();
            NetworkServer.Shutdown();
            EngineLoop.Reset();
        }

        [Fact]
        public void ChallengesRunTheirCyclePayingOnlyThePlayerWhoMeetsThem()
        {
            StartZone();
            Client ann = Join();
            Client bob = Join();
            var cycles = new List<int>();
            // The pool's challenges come in random order: until each has run.
            while (cycles.Distinct().Count() < 3)
            {
                // The loop ends once three distinct challenges have each run; the cap of 16 fails
                // the test if the pool keeps skipping one.
                Assert.True(cycles.Count < 16, "not every challenge came: " + string.Join(",", cycles));
                // Waits for one more state-0 message than challenges recorded so far, that is, the
                // next start, for up to 100 seconds.
                Advance(() => ann.Of<ChallengeMessage>().Count(m => m.ChallengeState == 0) > cycles.Count, 100, "a challenge started");
                int challenge = ann.Of<ChallengeMessage>().Last().ChallengeId;
                cycles.Add(challenge);
                // What each challenge asks (data/Resources/Challenges): both check-ins; a heart to the DJ and a coffee to the smoker;
                // the reward activity doubles the like's reward (MetaCoins).
                ann.Network.Send(1003, new CheckinMessage { CheckinType = 1601 });
                ann.Network.Send(1003, new CheckinMessage { CheckinType = 1602 });
                // Ann does every task of every challenge, so whichever was drawn she meets it,
                // while bob does nothing.
                SmileAt(ann, 103, 901);
                SmileAt(ann, 104, 903);
                // The like targets the Dancer bot by its net id rather than an action object.
                ann.Network.Send(1001, new SmileMessage { Id = 101, SenderNetId = ann.Player.NetId, ReceiverNetId = Bot("Dancer").NetId });
                // State 1 marks the challenge's end; the wait allows up to 70 seconds.
                Advance(() => ann.Of<ChallengeMessage>().Any(m => m.ChallengeId == challenge && m.ChallengeState == 1), 70, "the challenge finished");

                // An index into the whole message log, so the messages received before it can be
                // searched next.
                var won = ann.Got.FindIndex(m => m is ChallengeMessage c && c.ChallengeId == challenge && c.ChallengeState == 2);
                // Challenge 1203 sends no winner message; its reward shows instead as MetaCoins 2
                // to ann.
                if (challenge == 1203)
                {
                    Assert.Equal(-1, won);
                    Assert.Contains(ann.Of<AddCurrencyMessage>(), m => m.NetId == ann.Player.NetId && m.CurrencyType == (int)CurrencyTypes.MetaCoins && m.count == 2);
                    continue;
                }
                // The index must be above 0 so that Take(won) below has earlier messages to
                // search.
                Assert.True(won > 0, "no winner of challenge " + challenge);
                Assert.Equal(ann.Player.NetId, ((ChallengeMessage)ann.Got[won]).CompletedPlayer);
                // The payment is the last currency message before the winner message: Crystals 10
                // to ann.
                var paid = (AddCurrencyMessage)ann.Got.Take(won).Last(m => m is AddCurrencyMessage);
                Assert.Equal((ann.Player.NetId, (int)CurrencyTypes.Crystals, 10), (paid.NetId, paid.CurrencyType, paid.count));
            }
            // Bob met nothing, so he is neither named as a winner nor paid.
            Assert.DoesNotContain(bob.Of<ChallengeMessage>(), m => m.ChallengeState == 2 && m.CompletedPlayer == bob.Player.NetId);
            Assert.DoesNotContain(bob.Of<AddCurrencyMessage>(), m => m.NetId == bob.Player.NetId);
        }

        [Fact]
        public void BotsSpawnedAtTheStartWalkAnswerAndTakeAFistsDamage()
        {
            StartZone();
            Client ann = Join();
            // Waits up to 2 seconds for at least the scene's two bots.
            Advance(() => _server.NetObjects.Values.OfType<INewBot>().Count() >= 2, 2, "the scene's bots");
            uint dancer = Bot("Dancer").NetId, boss = Bot("Boss").NetId;

            // The dancer counts as walking once its net id has appeared in more than one move
            // batch.
            Advance(() => ann.Of<MoveMultipleMessage>().SelectMany(m => m.netIds).Count(id => id == dancer) > 1, 5, "the dancer walking");
            // Bot data is asked before and after one emoji 108 smile, so the two answers differ by
            // that smile's damage, 2.
            ann.Network.Send(1014, new BotDataMessage { PlayerNetId = ann.Player.NetId, BotNetId = boss });
            ann.Network.Send(1001, new SmileMessage { Id = 108, SenderNetId = ann.Player.NetId, ReceiverNetId = boss });
            ann.Network.Send(1014, new BotDataMessage { PlayerNetId = ann.Player.NetId, BotNetId = boss });
            _master.PumpUntil(() => ann.Of<BotDataMessage>().Count() == 2, "the boss's answers");

            var answers = ann.Of<BotDataMessage>().Select(m => m.Data).ToList();
            Assert.Equal(("Boss", 1002, true), (answers[0].Name, answers[0].SettingsId, answers[0].IsBoss));
            Assert.Equal(answers[0].Health - 2, answers[1].Health);
            // The hit also starts effect 1101 on the boss, in state 0.
            Assert.Contains(ann.Of<EffectMessage>(), m => m.TargetNetId == boss && m.EffectId == 1101 && m.EffectState == 0);

            // Defeated (health at most 15), the boss leaves the zone after its DestroyDelay.
            for (int i = 0; i < 7; i++)
                ann.Network.Send(1001, new SmileMessage { Id = 108, SenderNetId = ann.Player.NetId, ReceiverNetId = boss });
            // Worked: eight smiles in all at 2 each make 16 damage, past a health of at most 15;
            // the removal is awaited for up to 5 seconds.
            Advance(() => !_server.NetObjects.ContainsKey(boss), 5, "the defeated boss gone");
        }

        [Fact]
        public void TheDjAndTheSpeakerTakeTheirEmojiPayTheirFinishersOnceAndTheSpeakerBreaksWhenItsTimeRunsOut()
        {
            StartZone();
            Client ann = Join();
            ann.Network.Send(1019, new ActionObjectMessage { Id = 901, Data = new byte[0] });
            // Six hearts (103) go to the DJ (901), one more than its quest's count of 5.
            for (int i = 0; i < 6; i++)
                SmileAt(ann, 103, 901);
            // Waits until the speaker, 902, has sent its state.
            _master.PumpUntil(() => Quest(ann, 902).Any(), "the speaker's ice quest");
            Assert.Equal((0, 5, 103), (Quest(ann, 901)[0].CurrentQuest, Quest(ann, 901)[0].Count, Quest(ann, 901)[0].EmojiNeedId));
            // The DJ's finisher is paid Coins 30 exactly once; the speaker moves to quest 1,
            // asking 3 of emoji 106.
            Assert.Single(ann.Of<AddCurrencyMessage>(), m => m.CurrencyType == (int)CurrencyTypes.Coins && m.count == 30);
            Assert.Equal((1, 3, 106), (Quest(ann, 902)[0].CurrentQuest, Quest(ann, 902)[0].Count, Quest(ann, 902)[0].EmojiNeedId));

            // Up to 121 stepped seconds for the speaker to reach quest 2, its broken state; the DJ
            // then reports NextTrack -1.
            Advance(() => Quest(ann, 902).Any(q => q.CurrentQuest == 2), 121, "the speaker broken");
            Assert.Equal(-1, Quest(ann, 901).Last().NextTrack);
            // Puts three of emoji 107 into a free slot of ann's server-side profile, then spends
            // them on the speaker.
            _server.GetPlayerProfile(ann.Player.NetId).Inventory.GetFreeSlot().Emoji = new EmojiResource(107, 3);
            for (int i = 0; i < 3; i++)
                SmileAt(ann, 107, 902);
            // The DJ is back at quest 0 with NextTrack 0, and its finisher this time gets Crystals
            // 5.
            _master.PumpUntil(() => Quest(ann, 901).Last() is { CurrentQuest: 0, NextTrack: 0 }, "the DJ playing again");
            Assert.Contains(ann.Of<AddCurrencyMessage>(), m => m.CurrencyType == (int)CurrencyTypes.Crystals && m.count == 5);
            Assert.Equal(5, Quest(ann, 901).Last().Count);
        }

        [Fact]
        public void EffectsExpireTheMissionsAreSavedOnTheirPeriodAndTheHourBonusChainAdvancesFailsAndStartsAgain()
        {
            StartZone();
            Client ann = Join();
            ann.Network.Send(1001, new SmileMessage { Id = 103, SenderNetId = ann.Player.NetId, ReceiverNetId = Bot("Dancer").NetId });
            // Emoji 103 sent to the Dancer starts effect 1103; the next line steps up to 10
            // seconds for its end, state 1.
            _master.PumpUntil(() => ann.Of<EffectMessage>().Any(m => m.EffectId == 1103), "the hearts effect");
            Advance(() => ann.Of<EffectMessage>().Any(m => m.EffectId == 1103 && m.EffectState == 1), 10, "the hearts effect over");

            ann.Network.Send(1003, new CheckinMessage { CheckinType = 1601 });
            // Waits for two data messages with id 10 and for the master to hold a missions
            // property (key 6).
            _master.PumpUntil(() => ann.Of<DataMessage>().Count(m => m.Id == 10) > 1 && Stored(ann, 6) != null, "the mission's progress");
            // The master's copy still shows 0; only after 30 stepped seconds does it show the
            // check-in counted.
            Assert.Equal(0, Missions(ann).MainMissionProgress[0].CurrentCount);
            // An always-false condition with no name steps exactly 30 seconds and waits for
            // nothing.
            Advance(() => false, 30);
            _master.PumpUntil(() => Missions(ann).MainMissionProgress[0].CurrentCount == 1, "the missions saved on the master");

            // Key 8 holds the bonus events profile as Base64 MessagePack; TimeBonuses[0] is read
            // as the hour chain.
            TimeBonus Hour() => MessagePackSerializer.Deserialize<PlayerBonusEventsProfile>(Convert.FromBase64String(Stored(ann, 8))).TimeBonuses[0];
            // The bonus type is sent as its 4-byte int in the machine's byte order.
            ann.Network.Send(1030, new DataMessage { Id = (int)DataMessageTypes.TakeBonus, Data = BitConverter.GetBytes((int)TimeBonusTypes.Hour) });
            _master.PumpUntil(() => Hour().CollectedBonuses[0], "the first hour bonus taken");
            // This dev message adds 3600 seconds to server time: an hour later the chain is at its
            // second link, position 1.
            ann.Network.Send(1030, new DataMessage { Id = (int)DataMessageTypes.DevAddServerTime, Data = BitConverter.GetBytes(3600) });
            _master.PumpUntil(() => Hour().Position == 1, "the chain at its second link");
            // Another hour with the second link not taken fails the chain.
            ann.Network.Send(1030, new DataMessage { Id = (int)DataMessageTypes.DevAddServerTime, Data = BitConverter.GetBytes(3600) });
            _master.PumpUntil(() => Hour().Failed, "the chain failed: its second link was not taken");
            // After 61 stepped seconds a new chain starts at position 0 with all three links
            // uncollected.
            Advance(() => false, 61);
            _master.PumpUntil(() => !Hour().Failed, "a new chain");
            Assert.Equal(0, Hour().Position);
            Assert.Equal(new[] { false, false, false }, Hour().CollectedBonuses);
        }

        [Fact]
        public void TheLoadableAssetsListIsPolledAndAppliedAndAChangedSharesFileIsBroadcast()
        {
            // The served schedule summons the crowd (two bots) next minute; the served settings differ from Resources'.
            while (DateTime.Now.AddMinutes(1).Date != DateTime.Now.Date)
                Thread.Sleep(1000);
            // The loop above waits out the day's last minute, so the scheduled hour and minute
            // fall on today's date.
            DateTime at = DateTime.Now.AddMinutes(1);
            // The served schedule names event 1803 at that hour and minute.
            Write("LoadableAssets/ScheduleData.json", $"{{\"_scheduleEvents\":[{{\"EventDataId\":1803,\"Hours\":{at.Hour},\"Minutes\":{at.Minute}}}]}}");
            using HttpListener web = Serve();
            // The listener runs before the zone starts, so the zone's first requests already find
            // the files.
            StartZone();
            Client ann = Join();
            // At least four bots (the scene's two plus the crowd's two), awaited for up to 120
            // seconds.
            Advance(() => _server.NetObjects.Values.OfType<INewBot>().Count() >= 4, 120, "the scene's bots and the scheduled crowd");

            // Every 1510 in the settings becomes 1511, so a bonus profile with pattern 1511 can
            // only come from the served file.
            Write("LoadableAssets/LoadableServerSettings.json", File.ReadAllText(Path.Combine(_data, "LoadableAssets/LoadableServerSettings.json")).Replace("1510", "1511"));
            Write("LoadableAssets/list.json", "{\"UploadAssetItems\":[{\"ModificationTime\":2,\"AssetId\":1401},{\"ModificationTime\":1,\"AssetId\":1801}],\"DataBundleVersion\":1}");
            // Share id 2 becomes 3, so a share with id 3 can only come from the changed file.
            Write("StreamingAssets/SharesDatabase.json", File.ReadAllText(Path.Combine(_data, "StreamingAssets/SharesDatabase.json")).Replace("\"Id\": 2,", "\"Id\": 3,"));
            // Each of the two waits allows up to 31 stepped seconds.
            Advance(() => ann.Of<SharesDataMessage>().Any(m => m.data.Shares.Any(s => s.Id == 3)), 31, "the new shares broadcast");
            Advance(() => ann.Of<DataMessage>().Where(m => m.Id == 20).Any(m => MessagePackSerializer.Deserialize<PlayerBonusEventsProfile>(m.Data).RndBonuse.BonusPatternId == 1511),
                31, "the bonus profile with the served slot machine pattern");
        }

        [Fact]
        public void TheMastersGameProfileRouteHasTheZoneTakeASnapshot()
        {
            StartZone();
            // A plain GET to the master's route; the zone is expected to write
            // Level1_snapshot.snap into its data folder.
            _master.Get("/mserver/game/profile");
            _master.PumpUntil(() => File.Exists(Path.Combine(_data, "Level1_snapshot.snap")), "the zone's snapshot in its data folder");
        }

        /// <summary>As host -- server does: the data and run folders, the prefabs, the zone's scene; then the room registers with the master.</summary>
        private void StartZone()
        {
            // Counts the registrations printed so far, so the wait at the end needs a new one and
            // rooms from earlier tests do not satisfy it.
            int rooms = _master.Printed("Room registered: Level1");
            // The data folder is this test's copy, and the run folder sits beside it.
            Application.Configure(_data, _data + "-run");
            Prefabs.Register(Host.Scene.Asset<ServerSettings>("Settings/ServerSettings"));
            // The zone gets a fresh free port on each start.
            ZoneScene.Register(new HostSettings { MasterPort = _master.Port, ZonePort = MasterProcess.FreePort(), Zones = new[] { "Level1", "Level2" } }, "Level1", "World1");
            SceneManager.LoadFirstScene("Level1_Server");
            // Once the scene is loaded, the server manager is taken from its Services component.
            _server = ((IServices)Object.FindObjectOfType<Services>()).GetService<IServerManager>();
            _master.PumpUntil(() => _master.Printed("Room registered: Level1") > rooms, "the zone's room registered");
        }

        private Client Join()
        {
            // A player uses two connections: an Msf socket that logs in and asks the master for
            // world access, and a Mirror client to the room port the master returns.
            var joined = new Client { Network = new NetworkClient() };
            IClientSocket msf = Msf.Advanced.ClientSocketFactory();
            _sockets.Add(msf);
            AccountInfoPacket account = _master.LogIn(msf, new MsfAuthClient());
            RoomAccessPacket access = _master.EnterWorld(msf, "Level1,World1,false,1.0");
            // Handlers are registered before Connect, so messages sent right after connecting are
            // recorded too.
            Receive<MoveMultipleMessage>(joined, 501);
            Receive<ChallengeMessage>(joined, 1004);
            Receive<SyncInventoryPlayeMessage>(joined, 1012);
            Receive<EffectMessage>(joined, 1013);
            Receive<BotDataMessage>(joined, 1014);
            Receive<AddCurrencyMessage>(joined, 1016);
            Receive<ActionObjectMessage>(joined, 1019);
            Receive<SharesDataMessage>(joined, 1027);
            Receive<DataMessage>(joined, 1030);
            Receive<ChangePlayerNameMessage>(joined, 1006);
            Receive<SmileMessageNotification>(joined, 1008);
            Receive<ChangeAvatarMessageNotification>(joined, 1009);
            Receive<OtherPlayerSkinsMessage>(joined, 1015);
            Receive<TeleportPositionMessage>(joined, 1021);
            Receive<InitDataUser>(joined, 1029);
            joined.Network.Connect("127.0.0.1", access.RoomPort);
            _master.Join(joined.Network, access, account);
            joined.Username = account.Username;
            joined.Msf = msf;
            // The player is found by the profile's IdUserMsf matching the login username; the
            // assignment inside the lambda keeps it as soon as it appears.
            _master.PumpUntil(() => (joined.Player = _server.Players.Values.FirstOrDefault(p => _server.GetPlayerProfile(p.NetId).IdUserMsf == account.Username)) != null, "the player spawned");
            return joined;
        }

        /// <summary>
        /// Reads each message with this id as the given type and appends it to Got in arrival
        /// order.
        /// </summary>
        private static void Receive<T>(Client client, int id) where T : MessageBase, new() =>
            client.Network.RegisterHandler(id, m => client.Got.Add(m.ReadMessage<T>()));

        /// <summary>
        /// Steps the zone's clock a second a frame, for at most the given seconds or until the condition holds; then waits for
        /// the messages on their way (what names the condition; none: only the clock is stepped).
        /// </summary>
        private void Advance(Func<bool> done, int seconds, string what = null)
        {
            // The condition is checked before each step, so one already true steps nothing;
            // otherwise there is one second per frame for at most the given seconds.
            for (int i = 0; i < seconds && !done(); i++)
            {
                EngineLoop.Step(1f);
                Thread.Sleep(1);
            }
            // With no name there is no wait, which gives a fixed span of stepping.
            if (what != null)
                _master.PumpUntil(done, what);
        }

        /// <summary>
        /// NonPlayer with an ObjectId aims the smile at an action object instead of a player.
        /// </summary>
        private static void SmileAt(Client client, int emoji, int objectId) =>
            client.Network.Send(1001, new SmileMessage { Id = emoji, SenderNetId = client.Player.NetId, ObjectId = objectId, NonPlayer = true });

        /// <summary>
        /// First throws if no bot has that name.
        /// </summary>
        private INewBot Bot(string name) => _server.NetObjects.Values.OfType<INewBot>().First(b => b.Name == name);

        /// <summary>
        /// Decodes each ActionObjectMessage of that object id, oldest first, as a DjDto; the
        /// speaker's messages are read the same way.
        /// </summary>
        private static List<DjQuest.DjDto> Quest(Client client, int id) =>
            client.Of<ActionObjectMessage>().Where(m => m.Id == id).Select(m => MessagePackSerializer.Deserialize<DjQuest.DjDto>(m.Data)).ToList();

        private PlayerMissionsProfile Missions(Client client) =>
            MessagePackSerializer.Deserialize<PlayerMissionsProfile>(Convert.FromBase64String(Stored(client, 6)));

        /// <summary>
        /// Wraps the key in an ObservableString and returns its value, or null while the master
        /// holds none.
        /// </summary>
        private string Stored(Client client, short key) => Stored(client, new ObservableString(key))?.Value;

        /// <summary>A property of the player's profile as the master keeps it (profiles.json); null before the master keeps it.</summary>
        private T Stored<T>(Client client, T property) where T : class, IObservableProperty
        {
            // A profile with just this property added, which FromBytes fills from the stored
            // bytes.
            var profile = new ObservableServerProfile(client.Username) { property };
            string file = Path.Combine(_master.Run, "master", "profiles.json");
            while (true)
            {
                try
                {
                    // profiles.json maps each username to Base64 profile bytes; a user not in it
                    // yet gives null.
                    if (!JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)).TryGetValue(client.Username, out string stored))
                        return null;
                    profile.FromBytes(Convert.FromBase64String(stored));
                    return property;
                }
                catch (Exception e) when (e is IOException || e is JsonException)
                {
                    // The master is writing the file.
                    Thread.Sleep(5);
                }
            }
        }

        /// <summary>Changes a file of the zone's data folder: a minute newer than the copy.</summary>
        private void Write(string file, string text)
        {
            string path = Path.Combine(_data, file);
            File.WriteAllText(path, text);
            // The write time is set ahead of now, so the served Last-Modified is later than the
            // time the zone saw before.
            File.SetLastWriteTimeUtc(path, DateTime.UtcNow.AddMinutes(1));
        }

        /// <summary>Serves the zone's data folder over HTTP with each file's Last-Modified, as the README's python http.server does.</summary>
        private HttpListener Serve()
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + _webPort + "/");
            listener.Start();
            // A background thread answers one request at a time until stopping the listener makes
            // GetContext throw; being a background thread, it does not keep the test process
            // alive.
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext context = listener.GetContext();
                        // The URL path maps straight onto the data folder.
                        string file = Path.Combine(_data, context.Request.Url.AbsolutePath.TrimStart('/'));
                        // "R" gives the RFC 1123 date format that HTTP headers use.
                        context.Response.Headers["Last-Modified"] = File.GetLastWriteTimeUtc(file).ToString("R");
                        context.Response.OutputStream.Write(File.ReadAllBytes(file));
                        context.Response.Close();
                    }
                }
                catch (Exception)
                {
                    // The listener stopped.
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        private sealed class Client
        {
            /// <summary>
            /// Every message received, in arrival order; Of filters them by type.
            /// </summary>
            public readonly List<MessageBase> Got = new List<MessageBase>();
            public NetworkClient Network;
            public IClientSocket Msf;
            public string Username;
            /// <summary>
            /// Set by Join once the server has spawned this player.
            /// </summary>
            public IPlayer Player;

            public IEnumerable<T> Of<T>() => Got.OfType<T>();
        }
    }
}
