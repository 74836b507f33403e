using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The client's jobs as the README starts them: the master (with -spawnZones, which spawns the zone servers) and
    /// clients, each a child process driven through its console: consent, main menu, log in, enter a world, hall and
    /// name box (C1), then each job's typed commands (C7-C11).
    /// </summary>
    public class ClientHostTests : IDisposable
    {
        private readonly string _run = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "client-tests-" + Guid.NewGuid().ToString("N"));
        private readonly List<Child> _children = new List<Child>();
        private readonly string[] _settings;
        private string _zones = "Level1";

        public ClientHostTests()
        {
            _settings = new[] { "-MasterPort", FreePort().ToString(), "-RestPort", FreePort().ToString(), "-ZonePort", FreePort().ToString(),
                "-Worlds", "World1", "-RunFolder", _run };
        }

        public void Dispose()
        {
            foreach (Child child in _children)
                child.Kill();
            Directory.Delete(_run, true);
        }

        [Fact]
        public void TwoClientsGoThroughConsentAndTheMenuIntoTheHallAndSeeEachOther()
        {
            StartMaster();
            (Child ann, string annId) = EnterTheHall("Ann");
            (Child bob, string bobId) = EnterTheHall("Bob");

            // Each sees the other's player, named (at once, or when the name comes).
            ann.WaitFor($"[spawn] {bobId} player");
            ann.WaitFor($"[name] {bobId} Bob");
            if (!bob.WaitFor($"[spawn] {annId} player").Contains("\"Ann\""))
                bob.WaitFor($"[name] {annId} Ann");
        }

        [Fact]
        public void C7MissionsGiveTheirRewardsAreSkippedShowMoreInfoJoinAQuestAndLevelUp()
        {
            StartMaster();
            (Child ann, _) = EnterTheHall("Ann");
            string boss = BotId(ann, "Boss");

            // Three hearts for the first campaign mission: it is done, and it brings level 2.
            for (int i = 0; i < 3; i++)
            {
                ann.Type($"drop 103 {boss}");
                ann.WaitFor("[notice] Ann ");
            }
            Assert.Contains("LevelUp=True", ann.WaitFor("[show] MissionsCompleteBoxModel {Name=\"Missions/SendHearts\""));
            ann.WaitFor("[AppsFlyer] [mission] level_up level=2");
            ann.Type("call MissionsCompleteBoxModel OnPickUpReward");
            ann.WaitFor("[notice] +20");
            ann.Type("call HallModel OpenDaylie");
            string box = ann.WaitFor("[show] MissionsBoxModel");
            Assert.Contains("LevelUp=True", box);
            ann.WaitFor(l => l.Contains("MissionItems[0] MissionItemModel") && l.Contains("Missions/VisitBar"));
            ann.Type("call MissionsBoxModel HideLevelUpPopUp");

            // The next mission's details, and a skip paid in crystals.
            ann.Type("call MissionsBoxModel.MissionItems[0] OnShowMoreInfo");
            ann.WaitFor("[show] MissionMoreInfoBoxModel");
            ann.Type("call MissionMoreInfoBoxModel OnSkip");
            Assert.Contains("buy=True", ann.WaitFor("[Amplitude] [mission] mission_complete id=-2084274553"));
            ann.WaitFor("[show] MissionsCompleteBoxModel {Name=\"Missions/VisitBar\"");

            // Up to the quest board, whose quest the player joins.
            Walk(ann, -1f, 0f, 1f);
            Walk(ann, 0f, 1f, 2.6f);
            ann.Type("click CoffeeRun");
            ann.WaitFor("[Amplitude] [mission] quest_getting id_npc=");
            ann.Type("set MissionsBoxModel IsShowTabQuest true");
            Poll(ann, "view MissionsBoxModel", "MissionsBoxModel {", @"QuestItems=\[1\]");
            ann.WaitFor(l => l.Contains("QuestItems[0] MissionItemModel") && l.Contains("Missions/CoffeeRun"));
        }

        [Fact]
        public void C8BonusesAreTakenAndChangedBySpinsFreeAndPaidAndTheSlotMachineGivesARandomOne()
        {
            StartMaster();
            (Child ann, _) = EnterTheHall("Ann");

            ann.Type("call HallModel OnClickShowBonusTime");
            Assert.Contains("ShowButtonPick=True", ann.WaitFor(l => l.Contains("Items[0] UIQuarterRewardItemModel")));
            ann.Type("call QuarterBonusBoxModel.Items[0] PickUp");
            ann.WaitFor("[Amplitude] [action] take_reward_hourly_bonus");
            ann.WaitFor("[notice] +");

            // The next card's reward changed by a free spin, then by a paid one.
            ann.Type("call QuarterBonusBoxModel.Items[1] ChnageReward");
            Assert.Contains("PriceSpin=\"FREE\"", ann.WaitFor("[show] SlotMachineBoxModel"));
            ann.Type("call SlotMachineBoxModel OnClickSpin");
            ann.WaitFor("[Amplitude] [action] choose_reward_hourly_bonus");
            ann.Type("view QuarterBonusBoxModel");
            ann.WaitFor(l => l.Contains("Items[1] UIQuarterRewardItemModel") && Regex.IsMatch(l, "Rewards/(Coins50|Crystals10|Coffee5|Nothing)"));
            ann.Type("call SlotMachineBoxModel OnClickSpin");
            ann.WaitFor("[notice] -5");
            ann.WaitFor("[Amplitude] [action] choose_reward_hourly_bonus");

            // The daily card, and the hall's slot machine with its free random bonus.
            ann.Type("call SlotMachineBoxModel Hide");
            ann.Type("call QuarterBonusBoxModel GoToDaily");
            ann.WaitFor("[show] DailyRewardsModel");
            ann.Type("call DailyRewardsModel.Items[0] PickUp");
            ann.WaitFor("[Amplitude] [action] take_reward_daily_bonus");
            ann.Type("call DailyRewardsModel Hide");
            ann.Type("click SlotMachine/Button");
            Assert.Contains("CountFreeSpeen=\"3\"", ann.WaitFor("[show] SlotMachineBoxModel"));
            ann.Type("call SlotMachineBoxModel OnClickSpin");
            ann.WaitFor("[Amplitude] [action] take_reward_slot_machine");
        }

        [Fact]
        public void C9TutorialPagesRateMeAndTheRefusedVideoAndFacebookSignIn()
        {
            StartMaster();
            (Child ann, _) = EnterTheHall("Ann");
            // The SDKs start at consent: no video is loaded.
            ann.WaitFor("[Appodeal] rewarded video failed to load: no ad");

            ann.WaitFor("[show] TutorialBoxModel {Page1Anim=False");
            ann.Type("set TutorialBoxModel Screen 2");
            ann.Type("view TutorialBoxModel");
            string pages = ann.WaitFor("TutorialBoxModel {");
            Assert.Contains("Page1Anim=True", pages);
            Assert.Contains("Page3Anim=False", pages);
            ann.Type("call TutorialBoxModel Hide");
            ann.WaitFor("[hide] TutorialBoxModel");

            ann.Type("call HallModel OnClickShowRateMe");
            ann.WaitFor("[show] RateMeBoxModel");
            ann.Type("call RateMeBoxModel OnClickStar5");
            ann.Type("call RateMeBoxModel OnClickRate");
            ann.WaitFor("[Amplitude] [action] take_reward rate_value=5");
            ann.WaitFor("[hide] RateMeBoxModel");
            ann.WaitFor("[notice] +");

            ann.Type("click VideoStand/Button");
            ann.WaitFor("[show] RewardVideoBoxModel");
            ann.Type("call RewardVideoBoxModel ShowVideo");
            ann.WaitFor("[Appodeal] rewarded video failed to load: no ad");
            ann.WaitFor("[hide] RewardVideoBoxModel");

            ann.Type("click FacebookButton");
            ann.WaitFor("[show] FacebookBindingBoxModel");
            ann.Type("call FacebookBindingBoxModel BindingFacebook");
            ann.WaitFor("[Facebook] login failed: Facebook sign-in is not available");
        }

        [Fact]
        public void C10TheWorldsCheckInsObjectsSoundsTeleportsAndBinoculars()
        {
            _zones = "Level1,Level2";
            StartMaster();
            (Child ann, string id) = EnterTheHall("Ann");

            ann.Type("tap Bar");
            ann.WaitFor("[notice] +5");
            ann.Type("drop 104 Smoker");
            ann.WaitFor("[notice] +1");
            ann.Type("sounds");
            ann.WaitFor("checkin (SoundManager)");

            // Walked to the exit to the other zone, which takes the player there.
            Walk(ann, -1f, 0f, 3.33f);
            Walk(ann, 0f, -1f, 1.67f);
            Poll(ann, "players", id + "* player", @"\(-1[34](\.\d)?,-1[12](\.\d)?\)");
            ann.Type("click TeleportToLevel2/Button");
            ann.WaitFor("[scene] Level2_Client");
            id = Regex.Match(ann.WaitFor(l => Regex.IsMatch(l, @"^\[spawn\] \d+\* player")), @"\d+").Value;

            // Into the local teleport's area there, which takes the player across the hall.
            Walk(ann, -1f, 0f, 2.86f);
            ann.Type("click LocalTeleport/Button");
            Poll(ann, "players", id + "* player", @"\(12,");

            ann.Type("click Binoculars/Button");
            ann.WaitFor("[notice] -15");
            ann.WaitFor("[Amplitude] [action] binoculars_use");
        }

        [Fact]
        public void C11TheSdksGetTheEventsAndTheLogsAreWrittenInTheClientsFolder()
        {
            string device = Guid.NewGuid().ToString();
            Child client = Start(new[] { "client", "--device", device });
            client.WaitFor("[MyTracker] started");
            client.WaitFor("[Amplitude] [screen] gdpr");
            client.Type("popup 1");
            client.WaitFor("[Amplitude] [action] btn_ok_gdpr");
            client.WaitFor("[scene] MainMenu");

            string folder = System.IO.Path.Combine(_run, "client-" + device);
            Assert.Contains("INFO  LoggerProxy - Log started", Read(System.IO.Path.Combine(folder, "TestLog", "log.txt")));
            string log = Read(System.IO.Path.Combine(folder, "MyLogs.txt"));
            Assert.Contains("LoggerProxy - Log started", log);
            Assert.Contains("LoggerInitialization", log);
        }

        private void StartMaster()
        {
            Child master = Start(new[] { "master", "-spawnZones" });
            foreach (string zone in _zones.Split(','))
                master.WaitFor("Room registered: " + zone);
        }

        /// <summary>A bot's netId, from its spawn or naming line.</summary>
        private static string BotId(Child client, string name) =>
            Regex.Match(client.WaitFor(l => Regex.IsMatch(l, $@"^\[(spawn|name)\] \d+ (bot ""{name}""|{name}$)")), @"\d+").Value;

        /// <summary>Holds the joystick for the seconds given and waits until the walk is over.</summary>
        private static void Walk(Child client, float x, float y, float seconds)
        {
            client.Type(FormattableString.Invariant($"move {x} {y} {seconds}"));
            Thread.Sleep(TimeSpan.FromSeconds(seconds + 0.3));
        }

        /// <summary>Types the command until its answer's line that starts so matches (within 10 s).</summary>
        private static void Poll(Child client, string command, string start, string match)
        {
            for (int i = 0; ; i++)
            {
                client.Type(command);
                string line = client.WaitFor(start);
                if (Regex.IsMatch(line, match))
                    return;
                Assert.True(i < 20, "not yet: " + line);
                Thread.Sleep(500);
            }
        }

        /// <summary>A log the client holds open.</summary>
        private static string Read(string file)
        {
            using var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
            return reader.ReadToEnd();
        }

        /// <summary>A new player through consent, log-in and the menu's new game into the hall, where the name box opens (--name types the name).</summary>
        private (Child, string) EnterTheHall(string name)
        {
            Child client = Start(new[] { "client", "--device", Guid.NewGuid().ToString(), "--name", name });
            client.WaitFor("[popup] GDPR/Title");
            client.Type("popup 1");
            client.WaitFor("[show] MainMenuModel");
            client.WaitFor("[login] ");
            client.Type("call MainMenuModel NewGame");
            client.WaitFor("[scene] Level1_Client");
            string id = Regex.Match(client.WaitFor(l => Regex.IsMatch(l, @"^\[spawn\] \d+\* player")), @"\d+").Value;
            client.WaitFor("[show] HallModel");
            client.WaitFor("[show] InputNameBoxModel {Name=\"\"");
            client.WaitFor($"[name] {id} {name}");
            return (client, id);
        }

        private Child Start(string[] args)
        {
            var child = new Child(new[] { typeof(Host.Program).Assembly.Location }.Concat(args).Concat(_settings).Concat(new[] { "-Zones", _zones }));
            _children.Add(child);
            return child;
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>A host program in a child process: its output read line by line, its console typed into.</summary>
        private sealed class Child
        {
            private readonly Process _process;
            private readonly BlockingCollection<string> _lines = new BlockingCollection<string>();
            private readonly List<string> _seen = new List<string>();

            public Child(IEnumerable<string> args)
            {
                var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
                foreach (string arg in args)
                    start.ArgumentList.Add(arg);
                _process = Process.Start(start);
                _process.OutputDataReceived += (sender, e) => { if (e.Data != null) _lines.Add(e.Data); };
                _process.ErrorDataReceived += (sender, e) => { if (e.Data != null) _lines.Add(e.Data); };
                _process.BeginOutputReadLine();
                _process.BeginErrorReadLine();
            }

            public void Type(string command) => _process.StandardInput.WriteLine(command);

            public string WaitFor(string start) => WaitFor(l => l.StartsWith(start));

            /// <summary>The first line not waited for yet that matches, within 30 s.</summary>
            public string WaitFor(Func<string, bool> match)
            {
                var clock = Stopwatch.StartNew();
                while (true)
                {
                    string line = _seen.FirstOrDefault(match);
                    if (line != null)
                    {
                        _seen.Remove(line);
                        return line;
                    }
                    Assert.True(clock.Elapsed < TimeSpan.FromSeconds(30) && !_process.HasExited, "no such line; output:\n" + string.Join("\n", _seen));
                    if (_lines.TryTake(out line, 100))
                        _seen.Add(line);
                }
            }

            public void Kill()
            {
                _process.Kill(true);
                _process.WaitForExit();
            }
        }
    }
}
