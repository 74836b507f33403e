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
    /// The client's jobs as the README starts them: the master (with -spawnZones, which spawns the zone server) and the
    /// clients, each a child process driven through its console as a player clicks and types.
    /// </summary>
    public class ClientHostTests : IDisposable
    {
        private readonly string _run = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "client-tests-" + Guid.NewGuid().ToString("N"));
        private readonly List<Child> _children = new List<Child>();
        private readonly string[] _settings;

        public ClientHostTests()
        {
            _settings = new[] { "-MasterPort", FreePort().ToString(), "-RestPort", FreePort().ToString(), "-ZonePort", FreePort().ToString(),
                "-Worlds", "World1", "-Zones", "Level1", "-RunFolder", _run };
            Start(new[] { "master", "-spawnZones" }).WaitFor("Room registered: Level1");
        }

        public void Dispose()
        {
            foreach (Child child in _children)
                child.Kill();
            Directory.Delete(_run, true);
        }

        /// <summary>C1 and the hall (C3): two players see each other, chat, and are told of a smile; the hall's boxes open.</summary>
        [Fact]
        public void TwoClientsComeIntoTheHallSeeEachOtherChatAndOpenTheHallsBoxes()
        {
            (Child ann, string annId, _) = EnterTheHall("Ann");
            (Child bob, string bobId, _) = EnterTheHall("Bob");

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
            ann.Type("move -1 0 1");
            Until(ann, "players", $"{annId}* player", l => X(l) < -2f);
            ann.Type($"drop 103 {bobId}");
            ann.WaitFor(l => l.StartsWith("[notice] Ann ") && l.EndsWith(" Bob"));
            bob.WaitFor(l => l.StartsWith("[notice] Ann ") && l.EndsWith(" Bob"));
            ann.Type("call HallModel ShowHistoryNotification");
            ann.WaitFor("[show] NotificationHistoryBoxModel");
            ann.WaitFor(l => Regex.IsMatch(l, @"Items\[\d+\] HistoryItemModel \{Text=""\d+\. Ann .* Bob""\}"));

            foreach ((string click, string box) in new[] { ("OnClickShowRateMe", "RateMeBoxModel"), ("OnClickShowBonusTime", "QuarterBonusBoxModel"),
                         ("OpenDaylie", "MissionsBoxModel"), ("ShowOptions", "OptionsBoxModel") })
            {
                ann.Type("call HallModel " + click);
                ann.WaitFor("[show] " + box);
            }
        }

        /// <summary>C2: the options in the hall and in the menu, reset progress, logout, and continue after a restart.</summary>
        [Fact]
        public void OptionsResetTheProgressAndAfterALogoutTheMenuContinuesTheGame()
        {
            string device = Guid.NewGuid().ToString();
            (Child ann, _, string user) = EnterTheHall("Ann", device);
            ann.Type("call HallModel ShowOptions");
            ann.WaitFor("[show] OptionsBoxModel");
            ann.Type("set OptionsBoxModel SoundVolume 0.3");
            ann.Type("call OptionsBoxModel ShowFps");
            ann.WaitFor("[fps] ");
            for (int i = 0; i < 5; i++)
                ann.Type("call OptionsBoxModel ClickShowFps");
            string options = Ask(ann, "view OptionsBoxModel", "OptionsBoxModel {");
            Assert.Contains($"SoundVolume=0.3, MusicVolume=0.7, Version=\"Version: 1.0\", IdUser=\"{user}\", DevMenu=True", options);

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

            // Started again: the menu offers to continue, its options show the id and the fps counter, and the game goes on named.
            Child again = Start(new[] { "client", "--device", device });
            again.WaitFor("[popup] GDPR/Title");
            again.Type("popup 1");
            again.WaitFor("[show] MainMenuModel {ShowButtonContinue=True");
            again.WaitFor("[login] ");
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

        /// <summary>C4: the coin lists and the offers; crystals bought with rubies and the special offer with crystals, while the billing stand-in refuses the in-app ones.</summary>
        [Fact]
        public void TheStoreListsItsTabsSellsForInGameCurrencyAndTheInAppPurchasesAreRefused()
        {
            (Child ann, _, _) = EnterTheHall("Ann");
            ann.Type("call HallModel ShopGold");
            ann.WaitFor("[show] StoreUIModel");
            foreach (string tab in new[] { "TabCrystalSelect", "TabRubinSelect", "TabOfferSelect" })
                ann.Type($"set StoreUIModel {tab} true");
            string store = Ask(ann, "view StoreUIModel", "StoreUIModel {");
            Assert.Contains("GoldItems=[2], CrystalItems=[2], RubinItems=[1], OfferItems=[3]", store);

            // 500 coins and the style pack for money: refused, nothing is bought (else the coins would pass 100).
            ann.Type("call StoreUIModel.GoldItems[1] OnClick");
            ann.Type("call StoreUIModel.OfferItems[1] OnBuy");
            // 50 crystals for the 5 rubies, then the special offer (a vehicle and 20 likes) for 150 crystals.
            ann.Type("call StoreUIModel.CrystalItems[0] OnClick");
            Until(ann, "view HallModel", "HallModel {", l => l.Contains("CurrencyGold=100, CurrencyCrystals=150, CurrencyRubins=0"));
            ann.Type("call StoreUIModel.OfferItems[2] OnBuy");
            Until(ann, "view HallModel", "HallModel {", l => l.Contains("CurrencyGold=100, CurrencyCrystals=0, CurrencyRubins=0"));
            Assert.Contains("OfferItems=[3]", Ask(ann, "view StoreUIModel", "StoreUIModel {"));
        }

        /// <summary>C5: emoji dropped on a bot and on an object, bought on the shelf (one and a pack), sold (one and all), a slot bought, edit mode.</summary>
        [Fact]
        public void EmojiAreDroppedBoughtAndSoldASlotIsBoughtAndEditModeHoldsThroughASync()
        {
            (Child ann, _, _) = EnterTheHall("Ann");
            // The dancing bot, once shown (its data has come).
            string dancer = Regex.Match(ann.WaitFor(l => Regex.IsMatch(l, @"^\[spawn\] \d+ bot ""Dancer""|^\[name\] \d+ Dancer$")), @"\d+").Value;
            Until(ann, "players", $"{dancer} bot", l => l.Contains(" wears "));
            ann.Type($"drop 103 {dancer}");
            ann.WaitFor(l => l.StartsWith("[notice] Ann ") && l.EndsWith(" Dancer"));
            ann.Type("drop 104 Smoker");
            Until(ann, "view InventoryModel.Items[1]", "InventoryItemModel {", l => l.Contains("Id=104, IsEmpty=False, Icon=\"Emoji/Coffee\", Name=\"Emoji/Coffee\", Count=9"));
            Assert.Contains("Count=9", Ask(ann, "view InventoryModel.Items[0]", "InventoryItemModel {"));

            // In edit mode an ice bought on the shelf arrives with its info button; the empty slot has none.
            ann.Type("call InventoryModel StartEditMode");
            ann.Type("click EmojiStore/View/Item3");
            ann.WaitFor("[show] EmojiBuySellModel");
            ann.Type("call EmojiBuySellModel Buy");
            string ice = Until(ann, "view InventoryModel.Items[3]", "InventoryItemModel {", l => l.Contains("Id=106"));
            Assert.Contains("Count=10, IsInfinity=False, Interactable=True, IsEdit=True, IsShowButtonInfo=True", ice);
            Assert.Contains("IsEdit=True, IsShowButtonInfo=False", Ask(ann, "view InventoryModel.Items[4]", "InventoryItemModel {"));
            ann.Type("call InventoryModel StopEditMode");
            ann.Type("click EmojiStore/View/Item0");
            ann.Type("call EmojiBuySellModel BuyPack");
            Until(ann, "view InventoryModel.Items[0]", "InventoryItemModel {", l => l.Contains("Count=59"));

            ann.Type("call InventoryModel.Items[1] ShowInfoEmoji");
            ann.Type("call EmojiBuySellModel Sell");
            Until(ann, "view InventoryModel.Items[1]", "InventoryItemModel {", l => l.Contains("Count=8"));
            ann.Type("call EmojiBuySellModel SellPack");
            Until(ann, "view InventoryModel.Items[1]", "InventoryItemModel {", l => l.Contains("IsEmpty=True"));
            ann.Type("call InventoryModel ShowBoxBuySlot");
            ann.WaitFor("[show] SlotBuyBoxModel");
            ann.Type("call SlotBuyBoxModel Buy");
            Until(ann, "view InventoryModel", "InventoryModel {", l => l.Contains("Items=[7]"));
        }

        /// <summary>C6: a name bought in the booth, parts previewed, one bought and then the rest, the avatar changed as a player coming later sees it.</summary>
        [Fact]
        public void TheWardrobeSellsANameAndThePartsPreviewedAndTheAvatarChanges()
        {
            (Child ann, string annId, _) = EnterTheHall("Ann");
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
            Until(ann, "players", $"{annId}* player", l => l.EndsWith("wears 202,302,401,501"));
            ann.Type("click EquipmentStore/Ok");
            ann.WaitFor("[show] BuyEquipmentBoxModel");
            ann.Type("call BuyEquipmentBoxModel BuyHead");
            Until(ann, "view HallModel", "HallModel {", l => l.Contains("CurrencyGold=50, CurrencyCrystals=80"));
            ann.Type("call BuyEquipmentBoxModel BuyAll");
            ann.WaitFor("[hide] BuyEquipmentBoxModel");
            Until(ann, "view HallModel", "HallModel {", l => l.Contains("CurrencyGold=0"));
            ann.Type("click EquipmentStore/Ok");

            // The dressing room counts the parts owned: two heads, two bodies.
            Settle(ann, annId, "(14,-11)");
            ann.Type("call HallModel Logout");
            string hall = Until(ann, "view HallModel", "HallModel {", l => l.Contains("ShowUserEquipment=True"));
            Assert.Contains("CountHead=\"<color=#63FFFF>2</color>/<color=#FF34CE>2</color>\", CountBody=\"<color=#63FFFF>2</color>", hall);
            (Child bob, _, _) = EnterTheHall("Bob");
            Until(bob, "players", $"{annId} player", l => l.Contains("\"Anna\"") && l.EndsWith("wears 202,302,401,501"));
        }

        /// <summary>A new player through consent, log-in and the menu's new game into the hall, where the name box opens (--name types the name).</summary>
        private (Child, string, string) EnterTheHall(string name, string device = null)
        {
            Child client = Start(new[] { "client", "--device", device ?? Guid.NewGuid().ToString(), "--name", name });
            client.WaitFor("[popup] GDPR/Title");
            client.Type("popup 1");
            client.WaitFor("[show] MainMenuModel");
            string user = client.WaitFor("[login] ").Substring("[login] ".Length);
            client.Type("call MainMenuModel NewGame");
            client.WaitFor("[scene] Level1_Client");
            string id = Regex.Match(client.WaitFor(l => Regex.IsMatch(l, @"^\[spawn\] \d+\* player")), @"\d+").Value;
            client.WaitFor("[show] HallModel");
            client.WaitFor("[show] InputNameBoxModel {Name=\"\"");
            client.WaitFor($"[name] {id} {name}");
            return (client, id, user);
        }

        /// <summary>A command's answer: its first line that starts so.</summary>
        private static string Ask(Child client, string command, string answer)
        {
            client.Type(command);
            return client.WaitFor(answer);
        }

        /// <summary>Asks again until the answer holds (what the server sends back takes its time), within 30 s.</summary>
        private static string Until(Child client, string command, string answer, Func<string, bool> holds)
        {
            var clock = Stopwatch.StartNew();
            string line;
            while (!holds(line = Ask(client, command, answer)))
            {
                Assert.True(clock.Elapsed < TimeSpan.FromSeconds(30), "not yet: " + line);
                Thread.Sleep(100);
            }
            return line;
        }

        /// <summary>Waits until the local player stands still at the place (the booth's moves overshoot it first).</summary>
        private static void Settle(Child client, string id, string place)
        {
            string last = null;
            Until(client, "players", $"{id}* player", l =>
            {
                bool still = l == last && l.Contains(place);
                last = l;
                return still;
            });
        }

        /// <summary>A character's x in a players line.</summary>
        private static float X(string line) => float.Parse(Regex.Match(line, @"\((-?[\d.]+),").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);

        private Child Start(string[] args)
        {
            var child = new Child(new[] { typeof(Host.Program).Assembly.Location }.Concat(args).Concat(_settings));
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
