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
