using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// A zone server's scenes: the first scene (MainScene, which loads the scene -msfLoadScene names) and the zone's
    /// "&lt;zone&gt;_Server" scene as ServerRoot and ServerNetworkManager expect it. Field values are in
    /// data/Scenes/Zone_Server.json.
    /// </summary>
    public static class ZoneScene
    {
        public const string First = "Main";

        /// <summary>ServerRoot's holder fields, each with the service component its holder carries.</summary>
        private static readonly (string field, Type component)[] Holders =
        {
            ("_servicesHolder", typeof(Services)),
            ("_serverManagerHolder", typeof(ServerManager)),
            ("_serverReceiverHolder", typeof(ServerReceiver)),
            ("_serverTransmitterHolder", typeof(ServerTransmitter)),
            ("_currencyManagerHolder", typeof(CurrencyManager)),
            ("_challengeManagerHolder", typeof(ChallengeManager)),
            ("_actionsManagerHolder", typeof(PlayerActionsManager)),
            ("_challengesPoolHolder", typeof(ChallengesPool)),
            ("_botAnswerManagerHolder", typeof(BotAnswerManager)),
            ("_emojiManagerHolder", typeof(EmojiManager)),
            ("_storesMangerHolder", typeof(StoreManager)),
            ("_effectsManagerHolder", typeof(EffectsManager)),
            ("_botsManagerHolder", typeof(BotsManager)),
            ("_scheduleManagerHolder", typeof(ScheduleManager)),
            ("_questManagerHolder", typeof(QuestManager)),
            ("_sharesControllerHolder", typeof(SharesManager)),
            ("_botSettingsPoolHolder", typeof(BotSettingsPool)),
            ("_gameAnalyticsHolder", typeof(GameAnalytics)),
            ("_loadableAssetsManagerHolder", typeof(LoadableAssetsManager)),
            ("_missionsManagerHolder", typeof(MissionsManager))
        };

        private static readonly string[] Stores = { "SlotStore", "EquipmentStore", "EmojiStore", "GoldStore", "CrystalStore", "RubyStore", "SpinStore", "NameStore", "ObservationStore" };

        public static void Register(HostSettings settings, string zone, string world)
        {
            SceneManager.RegisterScene(First, () => Scene.Wake(Scene.Add<MainScene>(Scene.Object("Main")).gameObject));
            SceneManager.RegisterScene(zone + "_Server", () => Build(settings, zone, world));
            // The collision geometry ServerSceneManager adds: the physics stand-in has nothing to collide with.
            SceneManager.RegisterScene(zone + "_Collisions", () => { });
        }

        private static void Build(HostSettings settings, string zone, string world)
        {
            Scene.Values("Zone_Server");

            GameObject server = Scene.Object("Server");
            var root = Scene.Add<ServerRoot>(server);
            var holders = new Dictionary<Type, GameObject>();
            foreach ((string field, Type component) in Holders)
            {
                GameObject holder = Scene.Object(component.Name, server);
                Scene.Add(holder, component);
                Scene.Set(root, field, holder);
                holders[component] = holder;
            }
            // Switched on by its Init.
            holders[typeof(LoadableAssetsManager)].GetComponent<LoadableAssetsManager>().enabled = false;

            GameObject msf = Scene.Object("Msf");
            var room = Scene.Add<GamesRoom>(msf);
            room.Name = zone;
            room.Region = world;
            room.RoomIp = settings.MachineIp;
            room.MasterIp = settings.MachineIp;
            room.MasterPort = settings.MasterPort;

            GameObject network = Scene.Object("NetworkManager");
            var manager = Scene.Add<ServerNetworkManager>(network, ("_servicesHolder", holders[typeof(Services)]), ("_gameRoom", room), ("_msfHolder", msf));
            manager.maxConnections = settings.MaxConnections;
            manager.networkAddress = settings.MachineIp;
            manager.networkPort = settings.ZonePort;

            GameObject stores = Scene.Object("Stores");
            foreach (string store in Stores)
                Scene.Add<StoreSceneStatic>(Scene.Object(store, stores));

            GameObject quests = Scene.Object("Quests");
            GameObject dj = Scene.Object("Dj", quests, new Vector3(4, 6));
            GameObject speaker = Scene.Object("Speaker", quests, new Vector3(8, 6));
            GameObject smoker = Scene.Object("Smoker", quests, new Vector3(-6, 2));
            var speakerQuest = Scene.Add<SpeakerQuest>(speaker, ("_questIce", Quest(speaker, "SpeakerIceQuest")), ("_questRepair", Quest(speaker, "SpeakerRepairQuest")));
            var djQuest = Scene.Add<DjQuest>(dj, ("_questDj", Quest(dj, "DjQuest")), ("_questDjChangeMusic", Quest(dj, "DjMusicQuest")), ("_speakerQuest", speakerQuest));
            Scene.Set(speakerQuest, "_djQuest", djQuest);
            Scene.Add<SmokerQuest>(smoker, ("_giveQuests", new[] { Quest(smoker, "SmokerCoffeeQuest"), Quest(smoker, "SmokerPizzaQuest") }));
            Scene.Set(holders[typeof(QuestManager)].GetComponent<QuestManager>(), "_questObjectHolders", new[] { dj, speaker, smoker });

            GameObject bots = Scene.Object("Bots");
            Scene.Add<BotSettingsHolder>(Scene.Object("Dancer", bots, new Vector3(-3, -2)));
            Scene.Add<BotSettingsHolder>(Scene.Object("Boss", bots, new Vector3(6, -4)));
            GameObject paths = Scene.Object("Paths");
            GameObject path = Scene.Object("DancePath", paths);
            Scene.Add<Path>(path, ("_nodes", new[] { new Vector3(-3, -2), new Vector3(3, -2), new Vector3(3, 2), new Vector3(-3, 2) }
                .Select((p, i) => Scene.Object("Node" + i, path, p).transform).ToArray()));
            Scene.Set(holders[typeof(BotsManager)].GetComponent<BotsManager>(), "_botsHolder", bots);
            Scene.Set(holders[typeof(BotsManager)].GetComponent<BotsManager>(), "_pathHolders", new List<GameObject> { path });

            GameObject portals = Scene.Object("Portals");
            foreach (string other in settings.Zones.Where(z => z != zone))
            {
                GameObject portal = Scene.Object("PortalTo" + other, portals, new Vector3(-10, 0));
                Scene.Add<BoxCollider2D>(portal).isTrigger = true;
                var portalZone = Scene.Add<PortalZone>(portal);
                portalZone.ZoneId = other;
                portalZone.NewPosition = new Vector3(10, 0);
            }

            // Inactive in the scene: ServerNetworkManager switches the first one on.
            GameObject tutorial = Scene.Object("ResetUserEndTutorial");
            Scene.Add<ResetUserEndTutorial>(tutorial);

            GameObject sceneManager = Scene.Object("ServerSceneManager");
            Scene.Add<ServerSceneManager>(sceneManager, ("CollisionsScene", zone + "_Collisions"));

            Scene.Wake(server, network, stores, quests, bots, paths, portals, sceneManager);
        }

        private static EmojiQuest Quest(GameObject holder, string name) => Scene.Add<EmojiQuest>(Scene.Object(name, holder));
    }
}
