/*
 * Runs two zone-server rules on real project components whose serialized fields are filled by
 * reflection. The constructor builds one shared Services root holding a ServerManager, a
 * ServerTransmitter and the recording Actions as the player actions manager. Each test then adds
 * its own manager (bots or quests), calls its Init with those services, drives smiles straight at
 * the spawned bot or quest object, and checks what Actions recorded. One test checks that a bot is
 * hurt only by its damage emoji and credits the player who defeats it. The other checks that a
 * smoker pays the player whose emoji completes a quest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Game.Testing;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Zone-server rules resting on the project's own server classes: a bot taking smiles and a quest object's emoji quests.</summary>
    public class ServerTests
    {
        private readonly GameObject _root;
        private readonly IServices _services;
        private readonly IServerManager _serverManager;
        private readonly Actions _actions = new Actions();

        public ServerTests()
        {
            // Clears the engine loop so frames or objects from an earlier test do not carry into
            // this one.
            EngineLoop.Reset();
            _root = new GameObject("Server");
            _services = _root.AddComponent<Services>();
            var settings = ScriptableObject.CreateInstance<ServerSettings>();
            // Overwrites the settings' private serialized fields by name; the prefab path must
            // match the one the bot test registers in Resources.
            JsonUtility.FromJsonOverwrite("{\"_botPrefabPath\":\"Bots/Bot\",\"_botsMovementUpdateRate\":0.5}", settings);
            // Set returns the component itself, so the settings are injected in the same
            // expression, before Init runs.
            _serverManager = Set(_root.AddComponent<ServerManager>(), "_settings", settings);
            _serverManager.Init(_services);
            _services.AddService(_serverManager);
            _services.AddService<IServerTransmitter>(_root.AddComponent<ServerTransmitter>());
            // Registering the recording Actions means every action and reward the server's rules
            // hand to a player ends up in its two lists.
            _services.AddService<IPlayerActionsManager>(_actions);
        }

        [Fact]
        public void ABotIsHurtOnlyByItsDamageEmojiAndCreditsThePlayerWhoDefeatsIt()
        {
            // Only emoji id 5 is listed as damaging, for 2 points per smile; any other emoji is
            // ignored by the bot.
            var fist = Asset<EmojiItem>(x => x.uniqueId = 5);
            var settings = Asset<BotSettings>(x =>
            {
                x.uniqueId = 9;
                x.DefinedName = "Boss";
                x.HeadItem = new[] { Asset<ItemBodyPartHead>(h => h.uniqueId = 1) };
                x.BodyItem = new[] { Asset<ItemBodyPartBody>(h => h.uniqueId = 2) };
                x.LegsItem = new[] { Asset<ItemBodyPartLegs>(h => h.uniqueId = 3) };
                x.VehicleItem = new[] { Asset<ItemBodyPartVehicle>(h => h.uniqueId = 4) };
                x.ViewSettings = Asset<BotViewSettings>(v => { });
                x.DamageSettings = Asset<BotDamageSettings>(d =>
                {
                    // Both bounds are 3, so the bot starts with exactly 3 health.
                    d.Health = new Vector2Int(3, 3);
                    d.DamageEmojies = new List<BotDamageSettings.DamageEmoji> { new BotDamageSettings.DamageEmoji { Emoji = fist, Damage = 2 } };
                });
            });
            var prefab = new GameObject("Bot");
            prefab.SetActive(false);
            prefab.AddComponent<NewBot>();
            // Registered under the same path the server settings JSON names for the bot prefab.
            Resources.Register("Bots/Bot", prefab);
            var bots = new GameObject("Bots");
            var place = new GameObject("Boss place");
            place.transform.SetParent(bots.transform);
            // This place position (4, 2, 0) comes back as the bot's Vector2 position (4, 2) in the
            // last assert.
            place.transform.position = new Vector3(4, 2, 0);
            Set(place.AddComponent<BotSettingsHolder>(), "_settings", settings);
            // Two nested Set calls inject the bots holder and an empty path list before Init.
            IBotsManager botsManager = Set(Set(_root.AddComponent<BotsManager>(), "_botsHolder", bots), "_pathHolders", new List<GameObject>());
            _services.AddService(botsManager);
            botsManager.Init(_services);

            // Spawning happens over engine frames, so the loop steps up to 2 seconds until exactly
            // one net object exists.
            Assert.True(EngineLoop.RunUntil(() => _serverManager.NetObjects.Count == 1, 2f));
            var bot = (INewBot)_serverManager.NetObjects.Values.Single();
            var ann = new PlayerStub();
            _serverManager.Players.Add(7, ann);
            var smileMod = bot.BotServerController.SmileMod;
            // Emoji 6 is not in the damage list and changes nothing; emoji 5 takes 2 off 3,
            // leaving the 1 asserted below.
            smileMod.ProcessSmile(6, 7);
            smileMod.ProcessSmile(5, 7);
            Assert.Equal(1, bot.GetMessageData.Health);
            Assert.Empty(_actions.Added);
            // The third smile takes health from 1 to -1 and defeats the bot; the fourth must add
            // no second destroy action, as Assert.Single requires.
            smileMod.ProcessSmile(5, 7);
            smileMod.ProcessSmile(5, 7);

            // The destroy action names settings id 9 and the last damaging emoji, 5, and is
            // credited to the stub registered as player 7.
            var (action, player) = Assert.Single(_actions.Added);
            Assert.Same(ann, player);
            Assert.Equal((9, 5), (((PlayerActionDestroyBot)action).BotId, ((PlayerActionDestroyBot)action).LastDamageSmile));
            var data = bot.GetMessageData;
            // HeadId 1 is the head asset's uniqueId; health stays at -1 after the extra smile.
            Assert.Equal(("Boss", 9, -1, 1, new Vector2(4, 2)), (data.Name, data.SettingsId, data.Health, data.HeadId, data.Position));
        }

        [Fact]
        public void ASmokerPaysThePlayerWhoseEmojiCompletesTheQuestAndSleepsAfterThePause()
        {
            var smoker = new GameObject("Smoker");
            // The give quest needs 2 of emoji 5 and pays 10; the sleep quest needs 1 of emoji 6
            // and pays 3.
            var give = Quest(smoker, 5, 2, 10);
            var sleep = Quest(smoker, 6, 1, 3);
            var quest = smoker.AddComponent<SmokerQuest>();
            Set(quest, "_uniqueObject", Asset<UniqueObject>(x => x.uniqueId = 40));
            Set(quest, "_giveQuests", new[] { give, sleep });
            Set(quest, "_countToSleep", 2);
            // A fixed 1-second interval, so the 1.1-second step below is past it.
            Set(quest, "_questsInterval", new Vector2(1, 1));
            IQuestManager questManager = Set(_root.AddComponent<QuestManager>(), "_questObjectHolders", new[] { smoker });
            questManager.Init(_services);
            // The quest manager exposes the smoker under its unique object id, 40.
            var smokerObject = _serverManager.ActionObjects[40];
            var ann = new PlayerStub();
            var bob = new PlayerStub();

            // Progress is shared between players: ann's emoji 6 completes nothing, her emoji 5
            // makes 1 of 2, and bob's emoji 5 makes 2, so bob is paid.
            smokerObject.ReceiveSmile(6, ann);
            smokerObject.ReceiveSmile(5, ann);
            Assert.Empty(_actions.Enrolled);
            smokerObject.ReceiveSmile(5, bob);
            // A further emoji from ann after completion pays nobody, as the single Enrolled entry
            // shows.
            smokerObject.ReceiveSmile(5, ann);
            var (winner, reward) = Assert.Single(_actions.Enrolled);
            Assert.Same(bob, winner);
            // 10 is the coin amount from the give quest's Currency pair.
            Assert.Equal(10, ((CurrencyResource)((ResourceReward)reward).RewardResources[0]).Count);
            Assert.Equal(40, ((PlayerActionQuestWin)Assert.Single(_actions.Added).Item1).QuestId);

            // After the step past the interval, one emoji 6 from ann completes a quest and enrols
            // a second reward, this time for her.
            EngineLoop.Step(1.1f);
            smokerObject.ReceiveSmile(6, ann);
            Assert.Equal(2, _actions.Enrolled.Count);
            Assert.Same(ann, _actions.Enrolled[1].Item1);
        }

        /// <summary>
        /// Builds an EmojiQuest on the holder whose reward has every list empty except one Currency
        /// pair of 1 and the coin amount.
        /// </summary>
        private static EmojiQuest Quest(GameObject holder, int emojiId, int count, int coins)
        {
            var quest = holder.AddComponent<EmojiQuest>();
            Set(quest, "_emojiId", emojiId);
            Set(quest, "_count", count);
            return Set(quest, "_finishReward", new RewardDescription
            {
                Emojis = new Vector2Int[0], HeadSkins = new int[0], BodySkins = new int[0], LegsSkins = new int[0],
                Vehicles = new int[0], Currency = new[] { new Vector2Int(1, coins) }
            });
        }

        /// <summary>
        /// Creates a ScriptableObject and lets the caller fill it inline, so nested asset setups
        /// stay one expression.
        /// </summary>
        private static T Asset<T>(Action<T> setup) where T : ScriptableObject
        {
            var asset = ScriptableObject.CreateInstance<T>();
            setup(asset);
            return asset;
        }

        /// <summary>Sets a serialized field, as the scene or asset would.</summary>
        private static T Set<T>(T target, string field, object value)
        {
            // Walks up the base types because GetField with NonPublic does not return private
            // fields declared on a base class.
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (info != null)
                {
                    info.SetValue(target, value);
                    return target;
                }
            }
            // A misspelled or renamed field throws here instead of silently leaving the default
            // value.
            throw new MissingFieldException(field);
        }

        /// <summary>Records the actions and rewards the server's rules hand to players.</summary>
        private class Actions : IPlayerActionsManager
        {
            public readonly List<(PlayerAction, IPlayer)> Added = new List<(PlayerAction, IPlayer)>();
            public readonly List<(IPlayer, Reward)> Enrolled = new List<(IPlayer, Reward)>();
            public event Action<PlayerAction, IPlayer> OnAddPlayerAction;
            public void AddPlayerAction(PlayerAction playerAction, IPlayer player) => Added.Add((playerAction, player));
            /// <summary>
            /// The playerAction argument is dropped; only the player and reward are kept.
            /// </summary>
            public void EnrolReward(IPlayer player, Reward reward, PlayerAction playerAction = null) => Enrolled.Add((player, reward));
            public void Init(IServices services) { }
            public bool IsInitialized => true;
            public void AddPlayer(IPlayer player) { }
            public void RemovePlayer(IPlayer player) { }
            public List<KeyValuePair<PlayerAction, float>> GetPlayerActions(IPlayer player, float startTime, float endTime) => null;
            public void AddRewardEffector(IPlayer player, long playerActionHash, ResourceRewardEffectorTypes effectorType, float endTime) { }
            public void RemoveRewardEffector(IPlayer player, long playerActionHash) { }
        }
    }
}
