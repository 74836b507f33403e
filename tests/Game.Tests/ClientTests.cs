using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using EVLAVIK;
using Game;
using MessagePack;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

namespace Game.Tests
{
    /// <summary>The client's own classes as the first commit's hall, boxes and consent screen use them.</summary>
    public class ClientTests
    {
        public ClientTests() => EngineLoop.Reset();

        /// <summary>A serialized field as the scene sets it.</summary>
        private static T Set<T>(T target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
            return target;
        }

        /// <summary>The hall's screen started with the services its boxes use (bonus settings as the client settings hold them).</summary>
        private static IServices Hall(BonusEventsSettings settings, out ClientManager clientManager)
        {
            var client = new GameObject("client");
            client.SetActive(false);
            IServices services = client.AddComponent<Services>();
            clientManager = Set(client.AddComponent<ClientManager>(), "_clientSettings",
                Set(ScriptableObject.CreateInstance<ClientSettings>(), "_bonusEventsSettings", settings));
            var sound = new GameObject("sound");
            sound.SetActive(false);
            var soundManager = Set(Set(sound.AddComponent<SoundManager>(), "_mixer", new AudioMixer()), "_volumeCurve", new AnimationCurve());
            client.AddComponent<PurchaserIAP>();
            services.AddService<IClientManager>(clientManager);
            services.AddService<ISoundManager>(soundManager);
            services.AddService<IClientBonusEventsManager>(client.AddComponent<ClientBonusEventsManager>());
            services.AddService<IClientMissionsManager>(client.AddComponent<ClientMissionsManager>());
            services.AddService<IClientReceiver>(client.AddComponent<ClientReceiver>());
            services.AddService<IUIGameplayController>(client.AddComponent<UIGameplayController>());
            client.SetActive(true);
            services.GetService<IUIGameplayController>().Init(services);
            return services;
        }

        [Fact]
        public void AChallengesWindowOpensAtItsStartTheHallTogglesItAndItsEndClosesIt()
        {
            var checkin = ScriptableObject.CreateInstance<CheckinDescription>();
            checkin.IconUI = "Checkins/Bar";
            var challenge = ScriptableObject.CreateInstance<ChallengeDescription>();
            challenge.UniqueId = 5;
            challenge.ChallengeType = ChallengeTypes.CheckinSeries;
            challenge.Duration = 60;
            challenge.CheckinDescriptions = new List<CheckinDescription> { checkin };
            challenge.ChallengeReward = new RewardData { Coins = new List<Coins> { new Coins { coins = ScriptableObject.CreateInstance<Currency>(), count = 10 } } };
            IServices services = Hall(ScriptableObject.CreateInstance<BonusEventsSettings>(), out _);
            var pool = Set(new GameObject("pool").AddComponent<ChallengesPool>(), "_challengSet",
                Set(ScriptableObject.CreateInstance<ChallengeSet>(), "_challenges", new List<ChallengeDescription> { challenge }));
            ((IChallengesPool)pool).Init();
            services.AddService<IChallengesPool>(pool);
            IUIGameplayController ui = services.GetService<IUIGameplayController>();
            var hall = ModelManager.Instance.GetModel<HallModel>();
            View window = ViewManager.Instance.GetView<ChallegeCheckinBoxModel>();

            ui.ChallengeInfo(0, 5, 0);
            EngineLoop.Step(1f);
            Assert.True(window.IsShowing() && hall.ShowHideButonChallenge);
            Assert.Equal(10, ModelManager.Instance.GetModel<ChallegeCheckinBoxModel>().CountCoins);
            Assert.Equal("00:59", hall.TimerChallenge);
            ui.UpdateChallengeWindow(challenge, new[] { true });
            Assert.True(ModelManager.Instance.GetModel<ChallegeCheckinBoxModel>().Items.Cast<ChallegeCheckinItemModel>().Single().IsDone);

            hall.ShowHideChallenge();
            Assert.False(window.IsShowing());
            hall.ShowHideChallenge();
            Assert.True(window.IsShowing());
            ui.ChallengeInfo(1, 5, 0);
            Assert.False(window.IsShowing() || hall.ShowHideButonChallenge);
            hall.ShowChallengeMinute("Minute", 10, ScriptableObject.CreateInstance<Currency>(), new[] { "Emoji/1" });
            Assert.True(ViewManager.Instance.GetView<ChallegeMinuteBoxModel>().IsShowing());
        }

        [Fact]
        public void BonusTimeButtonOpensTheHourlyBoxWithTheChainsCards()
        {
            var pattern = ScriptableObject.CreateInstance<RandomBonusPatternDescription>();
            pattern.uniqueId = 7;
            pattern.RewardResourceWeights = new List<RandomBonusPatternDescription.RewardResourceWeight>
            {
                new RandomBonusPatternDescription.RewardResourceWeight { PathPrefabsContent = "coins" },
                new RandomBonusPatternDescription.RewardResourceWeight { PathPrefabsContent = "emoji" }
            };
            var chain = ScriptableObject.CreateInstance<TimeBonusDescription>();
            chain.uniqueId = 3;
            chain.BonusesChain = Enumerable.Range(0, 3).Select(i => new TimeBonusDescription.TimeBonusLink
                { LinkDurationSec = 600, TakeBinusDelaySec = 60, ChangeBonus = i == 2 ? 7 : 0 }).ToArray();
            var settings = ScriptableObject.CreateInstance<BonusEventsSettings>();
            settings.QuarterBonusCollection = ScriptableObject.CreateInstance<TimeBonusCollection>();
            settings.QuarterBonusCollection.BonusDescriptions = new List<TimeBonusDescription> { chain };
            settings.RandomBonusCollection = ScriptableObject.CreateInstance<RandomBonusCollection>();
            settings.RandomBonusCollection.Descriptions.Add(7, pattern);

            IServices services = Hall(settings, out ClientManager clientManager);
            services.GetService<IClientBonusEventsManager>().Init(services);

            // The second hourly card is the one to take now; the third can be changed by a spin.
            double now = TimeSpan.FromTicks(DateTime.UtcNow.Ticks).TotalSeconds;
            clientManager.SetServerTime(now);
            var bonuses = Enumerable.Range(0, 3).Select(i => new RandomBonus { BonusPatternId = 7, BonusIndex = i % 2 }).ToList();
            services.GetService<IClientBonusEventsManager>().ApplyData(MessagePackSerializer.Serialize(new PlayerBonusEventsProfile
            {
                TimeBonuses = new List<TimeBonus> { new TimeBonus { BonusType = (int)TimeBonusTypes.Hour, BonusChainId = 3, Timestamp = now - 1000,
                    Position = 1, Bonuses = bonuses, CollectedBonuses = new[] { true, false, false } } },
                RndBonuse = new RandomBonus { BonusIndex = -1 }
            }));

            ModelManager.Instance.GetModel<HallModel>().OnClickShowBonusTime();

            Assert.True(ViewManager.Instance.GetView<QuarterBonusBoxModel>().IsShowing());
            var cards = ModelManager.Instance.GetModel<QuarterBonusBoxModel>().Items.Cast<UIQuarterRewardItemModel>().ToArray();
            Assert.Equal(new[] { "coins", "emoji", "coins" }, cards.Select(c => c.ContentPathPrefabs));
            Assert.Equal(new[] { true, false, false }, cards.Select(c => c.Complate2));
            Assert.Equal(new[] { false, true, false }, cards.Select(c => c.ShowButtonPick));
            Assert.Equal(new[] { false, false, true }, cards.Select(c => c.ShowSpinButton));
        }

        /// <summary>The repository's data (the game's assets) with a fresh persistent folder.</summary>
        private static void UseGameData() => Application.Configure(
            System.IO.Path.GetFullPath(System.IO.Path.Combine(AppContext.BaseDirectory, "../../../../../data")), System.IO.Directory.CreateTempSubdirectory().FullName);

        [Fact]
        public void MissionsManagerFollowsTheCampaignAndReportsCompletionsAndLevelUps()
        {
            UseGameData();
            var go = new GameObject("missions");
            var missions = go.AddComponent<ClientMissionsManager>();
            Set(missions, "_missionsCollection", Resources.Load<MissionsCollection>("Missions/MissionsCollection"));
            Set(missions, "_campaignDescription", Resources.Load<CampaignDescription>("Missions/Campaign"));
            IClientMissionsManager manager = missions;
            var events = new List<string>();
            manager.OnLevelUp += level => events.Add("level " + level);
            manager.OnCampaignMissionCompleted += (id, newLevel) => events.Add($"campaign {id} {newLevel}");
            manager.OnOtherMissionCompleted += (id, type) => events.Add($"{type} {id}");
            void Apply(int campaign, int level, bool questActive, params int[] waitReward) => manager.ApplyData(MessagePackSerializer.Serialize(new PlayerMissionsProfile
            {
                CampaignMission = campaign, Level = level, CampaignMissionProgress = new List<MissionProgress>(), MainMissionProgress = new List<MissionProgress>(),
                ActiveMissions = questActive ? new List<MissionState> { new MissionState { Id = 1306, MissionType = MissionTypes.Quest } } : new List<MissionState>(),
                WaitRewardMissions = waitReward.ToList()
            }));

            // The first profile raises nothing: SendHearts, first of three nodes, with the coffee quest going on.
            Apply(1301, 1, true);
            Assert.Empty(events);
            Assert.Equal(1301, manager.CampaignMission.uniqueId);
            Assert.Equal(0f, manager.TotalProgress);
            Assert.Equal(1306, manager.ActiveQuestMissions.Single().Item1.uniqueId);

            // Both done: the level comes first, then the campaign mission; the quest waits for its reward.
            Apply(-2084274553, 2, false, 1301, 1306);
            Assert.Equal(new[] { "level 2", "campaign 1301 True", "Quest 1306" }, events);
            Assert.Equal(1f / 3, manager.TotalProgress, 3);
            Assert.Equal(1306, manager.WaitRewardQuestMissions.Single().uniqueId);

            // The campaign's end: its last mission is done and all progress is full.
            events.Clear();
            Apply(0, 3, false);
            Assert.Equal(new[] { "level 3", "campaign -2084274553 True", "campaign 1303 False" }, events);
            Assert.Null(manager.CampaignMission);
            Assert.Equal(1f, manager.LevelProgress);
        }

        [Fact]
        public void BonusManagerTimesTheHourlyChainAndReportsAPaidRewardChangeAndTheRandomBonus()
        {
            UseGameData();
            var client = new GameObject("client");
            client.SetActive(false);
            IServices services = client.AddComponent<Services>();
            var clientManager = Set(client.AddComponent<ClientManager>(), "_clientSettings", Resources.Load<ClientSettings>("Settings/ClientSettings"));
            services.AddService<IClientManager>(clientManager);
            IClientBonusEventsManager manager = client.AddComponent<ClientBonusEventsManager>();
            client.SetActive(true);
            double now = TimeSpan.FromTicks(DateTime.UtcNow.Ticks).TotalSeconds;
            clientManager.SetServerTime(now);
            manager.Init(services);
            var events = new List<string>();
            manager.OnBonusRewardChanged += (type, pattern, index) => events.Add($"changed {type} {pattern} {index}");
            manager.OnRandomBonusReceived += (pattern, index, spins) => events.Add($"random {pattern} {index}");
            manager.OnBonusTaken += (type, pattern, index) => events.Add($"taken {type} {pattern} {index}");
            // The hourly chain (links of an hour; from the second on, a quarter's wait) started 100 s ago.
            void Apply(bool taken, int nextIndex, int randomIndex) => manager.ApplyData(MessagePackSerializer.Serialize(new PlayerBonusEventsProfile
            {
                TimeBonuses = new List<TimeBonus> { new TimeBonus { BonusType = (int)TimeBonusTypes.Hour, BonusChainId = 1521, Timestamp = now - 100,
                    Bonuses = new[] { 0, nextIndex, 0 }.Select(i => new RandomBonus { BonusPatternId = 1511, BonusIndex = i }).ToList(),
                    CollectedBonuses = new[] { taken, false, false } } },
                RndBonuse = new RandomBonus { BonusPatternId = 1510, BonusIndex = randomIndex }
            }));

            Apply(false, 0, -1);
            Assert.Equal(0, manager.TimeToTakeBonus(TimeBonusTypes.Hour));
            Apply(true, 0, -1);
            Assert.InRange(manager.TimeToTakeBonus(TimeBonusTypes.Hour), 3600 - 100 + 900 - 2, 3600 - 100 + 900);

            // A paid spin: the next profile's new reward for the next link is reported.
            manager.ChangeTimeBonusRewardBuy(TimeBonusTypes.Hour);
            Apply(true, 1, -1);
            Apply(true, 1, 3);
            Apply(true, 1, -1);
            Assert.Equal(new[] { "changed Hour 1511 1", "random 1510 3", "taken Random 1510 3" }, events);
        }

        [Fact]
        public void ClosingTheEmojiBoxShowsTheTutorialDragHandHalfASecondLater()
        {
            var client = new GameObject("client");
            IServices services = client.AddComponent<Services>();
            client.AddComponent<PurchaserIAP>();
            var hand = new GameObject("hand");
            hand.SetActive(false);
            var tutorial = Set(client.AddComponent<TutorialManager>(), "_animEmojiDrag", hand);
            services.AddService<ITutorialManager>(tutorial);
            tutorial.Init(services);
            ModelManager.Instance.CreateModel<EmojiBuySellModel>();
            ViewManager.Instance.ShowView<EmojiBuySellModel>();

            ModelManager.Instance.GetModel<EmojiBuySellModel>().Hide();
            EngineLoop.Step(0.4f);
            Assert.False(hand.activeSelf);
            EngineLoop.Step(0.2f);
            Assert.True(hand.activeSelf);
            Assert.Equal(1, tutorial.GetStepTutorial);
        }

        [Fact]
        public void ConsentOkIsReportedToAnalyticsAndOpensTheLoadingScene()
        {
            PlayerPrefs.DeleteAll();
            var loaded = new List<string>();
            UnityEngine.SceneManagement.SceneManager.RegisterScene("LoadingScene", () => loaded.Add("LoadingScene"));
            var services = new GameObject("services").AddComponent<Services>();
            var gdpr = new GameObject("gdpr").AddComponent<GDPRController>();
            Set(gdpr, "_servicesHolder", services.gameObject);
            Set(gdpr, "_gameAnalitycsHolder", new GameObject("analytics").AddComponent<GameAnalytics>().gameObject);
            Set(gdpr, "_soundManager", new GameObject("sound"));
            gdpr.LoadingScene = new Barebones.MasterServer.SceneField("LoadingScene");

            EngineLoop.Step(0f);
            EngineLoop.Step(1.1f);
            MNPopup.Current.Choose(MNPopup.Current.ActionTitles.Single());
            EngineLoop.Step(0f);

            Assert.Equal("[action] btn_ok_gdpr", Amplitude.Instance.LoggedEvents.Last().Key);
            Assert.Equal(1, PlayerPrefs.GetInt("GDPR", 0));
            Assert.Equal(new[] { "LoadingScene" }, loaded);
        }
    }
}
