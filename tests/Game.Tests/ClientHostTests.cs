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
    /// name box, then each job's typed commands.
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

        /// <summary>The start and the hall: two players see each other, chat, and are told of a smile, which the history lists.</summary>
        [Fact]
        public void TwoClientsComeIntoTheHallSeeEachOtherChatAndAreToldOfASmile()
        {
            StartMaster();
            (Child ann, string annId) = EnterTheHall("Ann");
            (Child bob, string bobId) = EnterTheHall("Bob");

            // Each sees the other's player, named (at once, or when the name comes).
            ann.WaitFor($"[spawn] {bobId} player");
            ann.WaitFor($"[name] {bobId} Bob");
            if (!bob.WaitFor($"[spawn] {annId} player").Contains("\"Ann\""))
                bob.WaitFor($"[name] {annId} Ann");

            ann.Type("call HallModel OnClickShowChat");
            ann.WaitFor("[show] ChatBoxModel");
            ann.Type("chat Hi Bob");
            bob.WaitFor($"[chat] {annId} Hi Bob");
            bob.Type("chat Hi Ann");
            ann.WaitFor($"[chat] {bobId} Hi Ann");
            ann.Type("call ChatBoxModel Close");
            ann.WaitFor("[hide] ChatBoxModel");

            // A heart from Ann, off the spot both arrived on, to Bob, who has not moved: both are told, and Ann's history lists it.
            Walk(ann, -1f, 0f, 1f);
            ann.Type($"drop 103 {bobId}");
            ann.WaitFor(l => l.StartsWith("[notice] Ann ") && l.EndsWith(" Bob"));
            bob.WaitFor(l => l.StartsWith("[notice] Ann ") && l.EndsWith(" Bob"));
            ann.Type("call HallModel ShowHistoryNotification");
            ann.WaitFor("[show] NotificationHistoryBoxModel");
            ann.WaitFor(l => Regex.IsMatch(l, @"Items\[\d+\] HistoryItemModel \{Text=""\d+\. Ann .* Bob""\}"));

            // A Portal from the shelf moves Bob to a spawn point (y -3), and after its fade he walks on from there.
            ann.Type("click EmojiStore/View/Item6");
            ann.Type("call EmojiBuySellModel Buy");
            ann.WaitFor("[notice] +5");
            ann.Type($"drop 109 {bobId}");
            Poll(bob, "players", bobId + "* player", @",-3\)");
            Thread.Sleep(2500);
            Walk(bob, 1f, 0f, 2f);
            Poll(ann, "players", bobId + " player", @"\((\d\d|[6-9])(\.\d)?,-3\)");
        }

        /// <summary>The options in the hall and in the menu, reset progress, logout, and continue after a restart.</summary>
        [Fact]
        public void OptionsResetTheProgressAndAfterALogoutTheMenuContinuesTheGame()
        {
            StartMaster();
            string device = Guid.NewGuid().ToString();
            (Child ann, _) = EnterTheHall("Ann", device);
            ann.Type("call HallModel ShowOptions");
            ann.WaitFor("[show] OptionsBoxModel");
            ann.Type("set OptionsBoxModel SoundVolume 0.3");
            ann.Type("call OptionsBoxModel ShowFps");
            ann.WaitFor("[fps] ");
            for (int i = 0; i < 5; i++)
                ann.Type("call OptionsBoxModel ClickShowFps");
            string options = Poll(ann, "view OptionsBoxModel", "OptionsBoxModel {", @"SoundVolume=0\.3, MusicVolume=0\.7, Version=""Version: 1\.0"", IdUser=""\w+"", DevMenu=True");
            string user = Regex.Match(options, @"IdUser=""(\w+)""").Groups[1].Value;

            // Reset progress: the menu again, and a new game asks for the name the reset profile lost.
            ann.Type("call OptionsBoxModel NewGame");
            ann.WaitFor("[show] DialogBoxModel");
            ann.Type("call DialogBoxModel ConfirmAction");
            ann.WaitFor("[scene] MainMenu");
            ann.WaitFor("[show] MainMenuModel {ShowButtonContinue=False");
            ann.Type("call MainMenuModel NewGame");
            ann.WaitFor("[show] InputNameBoxModel {Name=\"\"");
            ann.Type("set InputNameBoxModel Name Ann");
            ann.Type("call InputNameBoxModel ChangeName");
            ann.WaitFor(l => Regex.IsMatch(l, @"^\[name\] \d+ Ann$"));
            ann.Type("call LogoutBoxModel Logout");
            ann.WaitForExit();

            // Started again: the menu offers to continue, its options show the account's id and the fps counter, and the game goes on named.
            Child again = Start(new[] { "client", "--device", device });
            again.WaitFor("[popup] GDPR/Title");
            again.Type("popup 1");
            again.WaitFor("[show] MainMenuModel {ShowButtonContinue=True");
            Assert.Equal("[login] " + user, again.WaitFor("[login] "));
            again.Type("call MainMenuModel Options");
            again.WaitFor($"[show] MainMenuOptionsModel {{SoundVolume=0.7, MusicVolume=0.7, Version=\"Version: 1.0\", IdUser=\"{user}\"}}");
            for (int i = 0; i < 5; i++)
                again.Type("call MainMenuOptionsModel ClickShowFps");
            again.WaitFor("[fps] ");
            again.Type("call MainMenuOptionsModel Back");
            again.WaitFor("[hide] MainMenuOptionsModel");
            again.Type("call MainMenuModel ContinueGame");
            again.WaitFor("[scene] Level1_Client");
            again.WaitFor(l => Regex.IsMatch(l, @"^\[spawn\] \d+\* player ""Ann""|^\[name\] \d+ Ann$"));
        }

        /// <summary>The coin lists and the offers; crystals bought with rubies and the special offer with crystals, while the billing stand-in refuses the in-app ones.</summary>
        [Fact]
        public void TheStoreListsItsTabsSellsForInGameCurrencyAndTheInAppPurchasesAreRefused()
        {
            StartMaster();
            (Child ann, _) = EnterTheHall("Ann");
            ann.Type("call HallModel ShopGold");
            ann.WaitFor("[show] StoreUIModel");
            foreach (string tab in new[] { "TabCrystalSelect", "TabRubinSelect", "TabOfferSelect" })
                ann.Type($"set StoreUIModel {tab} true");
            Poll(ann, "view StoreUIModel", "StoreUIModel {", @"GoldItems=\[2\], CrystalItems=\[2\], RubinItems=\[1\], OfferItems=\[3\]");

            // 500 coins and the style pack for money: refused, nothing is bought (else the coins would pass 100).
            ann.Type("call StoreUIModel.GoldItems[1] OnClick");
            ann.Type("call StoreUIModel.OfferItems[1] OnBuy");
            // 50 crystals for the 5 rubies, then the special offer (a vehicle and 20 likes) for 150 crystals.
            ann.Type("call StoreUIModel.CrystalItems[0] OnClick");
            Poll(ann, "view HallModel", "HallModel {", "CurrencyGold=100, CurrencyCrystals=150, CurrencyRubins=0");
            ann.Type("call StoreUIModel.OfferItems[2] OnBuy");
            Poll(ann, "view HallModel", "HallModel {", "CurrencyGold=100, CurrencyCrystals=0, CurrencyRubins=0");
            Poll(ann, "view StoreUIModel", "StoreUIModel {", @"OfferItems=\[3\]");
        }

        /// <summary>
        /// A heart dropped on the dancing bot (first seen walking), emoji bought on the shelf (one and a pack), sold (one and all),
        /// a slot bought, edit mode through a sync. The smile on a player is in the first test, on an object in the world's.
        /// </summary>
        [Fact]
        public void EmojiGoToABotAreBoughtAndSoldASlotIsBoughtAndEditModeHoldsThroughASync()
        {
            StartMaster();
            (Child ann, _) = EnterTheHall("Ann");
            string dancer = BotId(ann, "Dancer");
            // Once shown (its data has come).
            Poll(ann, "players", dancer + " bot", " wears ");
            ann.Type($"drop 103 {dancer}");
            ann.WaitFor(l => l.StartsWith("[notice] Ann ") && l.EndsWith(" Dancer"));

            // In edit mode an ice bought on the shelf arrives with its info button; the empty slot has none.
            ann.Type("call InventoryModel StartEditMode");
            ann.Type("click EmojiStore/View/Item3");
            ann.WaitFor("[show] EmojiBuySellModel");
            ann.Type("call EmojiBuySellModel Buy");
            Poll(ann, "view InventoryModel.Items[3]", "InventoryItemModel {", "Id=106, .*Count=10, IsInfinity=False, Interactable=True, IsEdit=True, IsShowButtonInfo=True");
            Poll(ann, "view InventoryModel.Items[4]", "InventoryItemModel {", "IsEmpty=True, .*IsEdit=True, IsShowButtonInfo=False");
            ann.Type("call InventoryModel StopEditMode");
            ann.Type("click EmojiStore/View/Item0");
            ann.Type("call EmojiBuySellModel BuyPack");
            Poll(ann, "view InventoryModel.Items[0]", "InventoryItemModel {", "Id=103, .*Count=59");

            ann.Type("call InventoryModel.Items[1] ShowInfoEmoji");
            ann.Type("call EmojiBuySellModel Sell");
            Poll(ann, "view InventoryModel.Items[1]", "InventoryItemModel {", "Id=104, .*Count=9");
            ann.Type("call EmojiBuySellModel SellPack");
            Poll(ann, "view InventoryModel.Items[1]", "InventoryItemModel {", "IsEmpty=True");
            ann.Type("call InventoryModel ShowBoxBuySlot");
            ann.WaitFor("[show] SlotBuyBoxModel");
            ann.Type("call SlotBuyBoxModel Buy");
            Poll(ann, "view InventoryModel", "InventoryModel {", @"Items=\[7\]");
        }

        /// <summary>A name bought in the booth, parts previewed, one bought and then the rest, the avatar changed as a player coming later sees it.</summary>
        [Fact]
        public void TheWardrobeSellsANameAndThePartsPreviewedAndTheAvatarChanges()
        {
            StartMaster();
            (Child ann, string annId) = EnterTheHall("Ann");
            ann.Type("click EquipmentStore/Ok");
            Settle(ann, annId, "(13.3,-7.2)");
            ann.Type("click EquipmentStore/Panel/buynameButton");
            ann.WaitFor("[show] DialogBoxModel");
            ann.Type("call DialogBoxModel ConfirmAction");
            ann.WaitFor("[show] CustomizationModel");
            ann.Type("set CustomizationModel Name Anna");
            ann.Type("call CustomizationModel ChangeName");
            ann.WaitFor($"[name] {annId} Anna");

            ann.Type("click EquipmentStore/headRight");
            ann.Type("click EquipmentStore/bodyRight");
            Poll(ann, "players", annId + "* player", "wears 202,302,401,501$");
            ann.Type("click EquipmentStore/Ok");
            ann.WaitFor("[show] BuyEquipmentBoxModel");
            ann.Type("call BuyEquipmentBoxModel BuyHead");
            Poll(ann, "view HallModel", "HallModel {", "CurrencyGold=50, CurrencyCrystals=80");
            ann.Type("call BuyEquipmentBoxModel BuyAll");
            ann.WaitFor("[hide] BuyEquipmentBoxModel");
            Poll(ann, "view HallModel", "HallModel {", "CurrencyGold=0");
            ann.Type("click EquipmentStore/Ok");

            // The dressing room counts the parts owned: two heads, two bodies.
            Settle(ann, annId, "(14,-11)");
            ann.Type("call HallModel Logout");
            Poll(ann, "view HallModel", "HallModel {", @"ShowUserEquipment=True, CountHead=""<color=#63FFFF>2</color>/<color=#FF34CE>2</color>"", CountBody=""<color=#63FFFF>2</color>");
            (Child bob, _) = EnterTheHall("Bob");
            Poll(bob, "players", annId + " player", @"""Anna"" .* wears 202,302,401,501$");
        }

        [Fact]
        public void MissionsGiveTheirRewardsAreSkippedShowMoreInfoJoinAQuestAndLevelUp()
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
        public void BonusesAreTakenAndChangedBySpinsFreeAndPaidAndTheSlotMachineGivesARandomOne()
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
        public void TutorialPagesRateMeAndTheRefusedVideoAndFacebookSignIn()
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
            ann.Type("call RateMeBoxModel OnClickStar2");
            ann.Type("call RateMeBoxModel OnClickRate");
            ann.WaitFor("[Amplitude] [action] take_reward rate_value=2");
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
        public void TheWorldsCheckInsObjectsSoundsTeleportsAndBinoculars()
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
        public void TheSdksGetTheEventsAndTheLogsAreWrittenInTheClientsFolder()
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

        /// <summary>Types the command until its answer's line that starts so matches (within 10 s); that line.</summary>
        private static string Poll(Child client, string command, string start, string match)
        {
            for (int i = 0; ; i++)
            {
                client.Type(command);
                string line = client.WaitFor(start);
                if (Regex.IsMatch(line, match))
                    return line;
                Assert.True(i < 20, "not yet: " + line);
                Thread.Sleep(500);
            }
        }

        /// <summary>Waits until the local player stands still at the place (the booth's moves overshoot it first).</summary>
        private static void Settle(Child client, string id, string place)
        {
            string last = null;
            for (int i = 0; ; i++)
            {
                client.Type("players");
                string line = client.WaitFor(id + "* player");
                if (line == last && line.Contains(place))
                    return;
                last = line;
                Assert.True(i < 50, "not yet: " + line);
                Thread.Sleep(100);
            }
        }

        /// <summary>A log the client holds open.</summary>
        private static string Read(string file)
        {
            using var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
            return reader.ReadToEnd();
        }

        /// <summary>A new player through consent, log-in and the menu's new game into the hall, where the name box opens (--name types the name).</summary>
        private (Child, string) EnterTheHall(string name, string device = null)
        {
            Child client = Start(new[] { "client", "--device", device ?? Guid.NewGuid().ToString(), "--name", name });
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

            public void WaitForExit() => Assert.True(_process.WaitForExit(30000), "still running");

            public void Kill()
            {
                _process.Kill(true);
                _process.WaitForExit();
            }
        }
    }
}
