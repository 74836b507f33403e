/*
 * Drives the client's gameplay managers and boxes on a hand-stepped engine loop. Each test builds
 * GameObjects, fills private serialized fields through reflection, and registers components with a
 * services container. It then feeds UI calls or MessagePack-serialized profiles and checks models,
 * views and raised events. Hall wires the services that UIGameplayController.Init reads, while the
 * missions and bonus tests load the repository's assets through UseGameData.
 */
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
    /// <summary>The client's own classes as the first commit's hall and boxes use them.</summary>
    public class ClientTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this reset runs before every test and
        /// keeps loop time and pending steps from an earlier test out of the next.
        /// </summary>
        public ClientTests() => EngineLoop.Reset();

        /// <summary>A serialized field as the scene sets it.</summary>
        private static T Set<T>(T target, string field, object value)
        {
            // Looks the field up on the runtime type, public or not, and returns the same target
            // so calls can be nested, as Hall does when it puts the bonus settings into a
            // ClientSettings and that into a ClientManager. GetField returns null for a name it
            // cannot find, so a misspelt field fails here with a NullReferenceException.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
            return target;
        }

        /// <summary>The hall's screen started with the services its boxes use (bonus settings as the client settings hold them).</summary>
        private static IServices Hall(BonusEventsSettings settings, out ClientManager clientManager)
        {
            var client = new GameObject("client");
            // The object stays inactive while components are added and fields set, so any
            // activation callbacks run only once it is set active below, with settings and
            // services already in place.
            client.SetActive(false);
            IServices services = client.AddComponent<Services>();
            clientManager = Set(client.AddComponent<ClientManager>(), "_clientSettings",
                Set(ScriptableObject.CreateInstance<ClientSettings>(), "_bonusEventsSettings", settings));
            var sound = new GameObject("sound");
            // The sound object is never activated; its manager is only registered as
            // ISoundManager.
            sound.SetActive(false);
            // Two nested Set calls give the SoundManager a mixer and an empty volume curve.
            var soundManager = Set(Set(sound.AddComponent<SoundManager>(), "_mixer", new AudioMixer()), "_volumeCurve", new AnimationCurve());
            client.AddComponent<PurchaserIAP>();
            services.AddService<IClientManager>(clientManager);
            services.AddService<ISoundManager>(soundManager);
            services.AddService<IClientBonusEventsManager>(client.AddComponent<ClientBonusEventsManager>());
            services.AddService<IClientMissionsManager>(client.AddComponent<ClientMissionsManager>());
            services.AddService<IClientReceiver>(client.AddComponent<ClientReceiver>());
            services.AddService<IUIGameplayController>(client.AddComponent<UIGameplayController>());
            // Activation comes after every service is registered, and Init gets the container
            // last, so the controller can look up each service it reads.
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
            // The id 5 is the one ChallengeInfo names below.
            challenge.UniqueId = 5;
            challenge.ChallengeType = ChallengeTypes.CheckinSeries;
            // A 60-second duration, after one stepped second, gives the hall timer "00:59".
            challenge.Duration = 60;
            challenge.CheckinDescriptions = new List<CheckinDescription> { checkin };
            // These 10 coins are what the checkin box model reports as CountCoins.
            challenge.ChallengeReward = new RewardData { Coins = new List<Coins> { new Coins { coins = ScriptableObject.CreateInstance<Currency>(), count = 10 } } };
            IServices services = Hall(ScriptableObject.CreateInstance<BonusEventsSettings>(), out _);
            // The pool reads its challenges from a ChallengeSet put into its _challengSet field,
            // and Init runs before the pool is registered.
            var pool = Set(new GameObject("pool").AddComponent<ChallengesPool>(), "_challengSet",
                Set(ScriptableObject.CreateInstance<ChallengeSet>(), "_challenges", new List<ChallengeDescription> { challenge }));
            ((IChallengesPool)pool).Init();
            services.AddService<IChallengesPool>(pool);
            IUIGameplayController ui = services.GetService<IUIGameplayController>();
            var hall = ModelManager.Instance.GetModel<HallModel>();
            // The view is fetched once, so the same View's IsShowing can be checked through every
            // toggle that follows.
            View window = ViewManager.Instance.GetView<ChallegeCheckinBoxModel>();

            // A first argument of 0 opens challenge 5, and the one-second step lets the window
            // show and the timer count down from 60.
            ui.ChallengeInfo(0, 5, 0);
            EngineLoop.Step(1f);
            Assert.True(window.IsShowing() && hall.ShowHideButonChallenge);
            Assert.Equal(10, ModelManager.Instance.GetModel<ChallegeCheckinBoxModel>().CountCoins);
            Assert.Equal("00:59", hall.TimerChallenge);
            // One flag for the single checkin marks its only item done.
            ui.UpdateChallengeWindow(challenge, new[] { true });
            Assert.True(ModelManager.Instance.GetModel<ChallegeCheckinBoxModel>().Items.Cast<ChallegeCheckinItemModel>().Single().IsDone);

            // Each ShowHideChallenge flips the window: hidden first, then shown again.
            hall.ShowHideChallenge();
            Assert.False(window.IsShowing());
            hall.ShowHideChallenge();
            Assert.True(window.IsShowing());
            // A first argument of 1 ends challenge 5, closing the window and hiding the hall's
            // challenge button.
            ui.ChallengeInfo(1, 5, 0);
            Assert.False(window.IsShowing() || hall.ShowHideButonChallenge);
            // The minute box opens from the hall on its own, after the challenge has ended.
            hall.ShowChallengeMinute("Minute", 10, ScriptableObject.CreateInstance<Currency>(), new[] { "Emoji/1" });
            Assert.True(ViewManager.Instance.GetView<ChallegeMinuteBoxModel>().IsShowing());
        }

        /// <summary>The repository's data (the game's assets) with a fresh persistent folder.</summary>
        private static void UseGameData() => Application.Configure(
            System.IO.Path.GetFullPath(System.IO.Path.Combine(AppContext.BaseDirectory, "../../../../../data")), System.IO.Directory.CreateTempSubdirectory().FullName);

        [Fact]
        public void MissionsManagerFollowsTheCampaignAndReportsCompletionsAndLevelUps()
        {
            // Loads the game's real missions assets with an empty persistent folder, so saved
            // state from other runs plays no part.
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
            // Each call serializes a whole PlayerMissionsProfile, so it replaces the previous
            // state. Quest 1306 is active only when questActive is set, and waitReward lists the
            // missions awaiting their reward.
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
            // The manager raises the level-up before the campaign completion; the second value
            // printed is the handler's newLevel flag.
            Assert.Equal(new[] { "level 2", "campaign 1301 True", "Quest 1306" }, events);
            // One of three campaign nodes done gives 1/3, compared to three decimal places.
            Assert.Equal(1f / 3, manager.TotalProgress, 3);
            Assert.Equal(1306, manager.WaitRewardQuestMissions.Single().uniqueId);
            Assert.Equal(1301, manager.WaitRewardCampaignMissions.Single().uniqueId);

            // The campaign's end: its last mission is done and all progress is full.
            events.Clear();
            Apply(0, 3, false);
            // Moving past the campaign reports the mission that was current, -2084274553, with
            // True, and 1303 with False.
            Assert.Equal(new[] { "level 3", "campaign -2084274553 True", "campaign 1303 False" }, events);
            // No campaign mission remains, so CampaignMission is null and LevelProgress is full at
            // 1.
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
            // Seconds since DateTime's zero ticks. The same value becomes the server time and the
            // base of the chain's timestamp.
            double now = TimeSpan.FromTicks(DateTime.UtcNow.Ticks).TotalSeconds;
            // The server time is set before Init, so the bonus manager's timing starts from it.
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
            // With the first link not yet collected, the bonus can be taken now: a wait of 0.
            Assert.Equal(0, manager.TimeToTakeBonus(TimeBonusTypes.Hour));
            Apply(true, 0, -1);
            // Once the first link is collected, the wait is the hour's remainder plus the quarter:
            // 3600 - 100 + 900 = 4400 s. The range allows 2 s of drift since now was read.
            Assert.InRange(manager.TimeToTakeBonus(TimeBonusTypes.Hour), 3600 - 100 + 900 - 2, 3600 - 100 + 900);

            // A paid spin: the next profile's new reward for the next link is reported.
            manager.ChangeTimeBonusRewardBuy(TimeBonusTypes.Hour);
            // The three profiles raise one event each: the changed index 1 after the paid spin,
            // then random bonus 3, then its taking once the next profile clears it to -1.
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
            // The hand starts inactive, so activeSelf shows when the tutorial turns it on.
            hand.SetActive(false);
            var tutorial = Set(client.AddComponent<TutorialManager>(), "_animEmojiDrag", hand);
            services.AddService<ITutorialManager>(tutorial);
            tutorial.Init(services);
            ModelManager.Instance.CreateModel<EmojiBuySellModel>();
            ViewManager.Instance.ShowView<EmojiBuySellModel>();

            // Hiding the box starts the tutorial's half-second delay. At 0.4 s the hand is still
            // off; at 0.6 s in total it is on, and the tutorial is at step 1.
            ModelManager.Instance.GetModel<EmojiBuySellModel>().Hide();
            EngineLoop.Step(0.4f);
            Assert.False(hand.activeSelf);
            EngineLoop.Step(0.2f);
            Assert.True(hand.activeSelf);
            Assert.Equal(1, tutorial.GetStepTutorial);
        }
    }
}
