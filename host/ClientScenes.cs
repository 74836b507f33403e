/*
 * Builds the client's scenes from code: Register maps each scene name to a builder, and gives each
 * zone one builder for its client scene and an empty one for its collisions scene. Each builder
 * creates GameObjects through Scene and Prefabs, adds the game's components, sets their fields by
 * name, and only then calls Scene.Wake on the root objects. Basics gives the consent, menu and
 * transition scenes a camera and a services registry holding the emoji manager. Zone makes its own
 * camera, the network manager with one holder per Holders entry, the HUD and the level. The
 * helpers below build the pieces the level repeats.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Barebones.MasterServer;
using EVLAVIK;
using Game;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// The client's scenes as the code expects them: the consent scene (GDPRController, whose LoadingScene is the
    /// main menu), the main menu (MainScene logging in and UIMainMenuController; its LoadingScene is the
    /// transition), the transition between zones (UnetRoomConnector takes the zone access and
    /// loads the zone's scene) and each zone's "&lt;zone&gt;_Client" scene: ClientNetworkManager with its holders,
    /// the hall's UI controller and the level objects. Every scene has a main camera and a Services object (the
    /// sound manager joins them). Field values are in data/Scenes/Client.json.
    /// </summary>
    public static class ClientScenes
    {
        /// <summary>
        /// The names Register maps to the consent, menu and transition builders; zone scenes are
        /// named from HostSettings.Zones instead.
        /// </summary>
        public const string First = "GDPR";
        public const string MainMenu = "MainMenu";
        public const string Transition = "TransitionBtZones";

        /// <summary>ClientNetworkManager's holder fields, each with the component its holder carries.</summary>
        private static readonly (string field, Type component)[] Holders =
        {
            ("_servicesHolder", typeof(Services)),
            ("_clientManagerHolder", typeof(ClientManager)),
            ("_inputManagerHolder", typeof(InputManager)),
            ("_clientReceiverHolder", typeof(ClientReceiver)),
            ("_clientTransmitterHolder", typeof(ClientTransmitter)),
            ("_objectsPoolHolder", typeof(ObjectsPool)),
            ("_currencyManagerHolder", typeof(CurrencyManager)),
            ("_emojiManagerHolder", typeof(EmojiManager)),
            ("_challengesPoolHolder", typeof(ChallengesPool)),
            ("_storesManagerHolder", typeof(StoreManager)),
            ("_checkinsControllerHolder", typeof(CheckinsController)),
            ("_clientChallengeManagerHolder", typeof(ClientChallengeManager)),
            ("_uiGameplayControllerHolder", typeof(UIGameplayController)),
            ("_levelObjectsManagerHolder", typeof(LevelObjectsManager)),
            ("_clientBotsManagerManagerHolder", typeof(ClientBotsManager)),
            ("_tutorialControllerHolder", typeof(TutorialManager)),
            ("_sharesControllerHolder", typeof(SharesManager)),
            ("_rewardVideoControllerHolder", typeof(RewardVideoManager)),
            ("_botSettingsPoolHolder", typeof(BotSettingsPool)),
            ("_clientMissionsManagerHolder", typeof(ClientMissionsManager)),
            ("_resourceLoaderHolder", typeof(ResourcesLoader)),
            ("_poolManagerHolder", typeof(PoolManager)),
            ("_indicatorTargetManager", typeof(IndicatorTargetManager)),
            ("_bonusManagerHolder", typeof(ClientBonusEventsManager)),
            ("_teleportManagerControllerHolder", typeof(TeleportManager)),
            ("_gameAnalitycsHolder", typeof(GameAnalytics))
        };

        /// <summary>The stores of the zone (the server's StoreSceneStatic objects, here with isServer false).</summary>
        private static readonly string[] Stores = { "SlotStore", "GoldStore", "CrystalStore", "RubyStore", "SpinStore", "NameStore" };

        /// <summary>A wardrobe booth's buttons and the pivots of its lock and speed badges (CharacterCustomizeUIController's fields).</summary>
        private static readonly string[] BoothButtons = { "_Ok", "_headLeft", "_headRight", "_bodyLeft", "_bodyRight", "_legsLeft", "_legsRight", "_vehicleLeft", "_vehicleRight", "_resetButton", "_buynameButton" };
        /// <summary>
        /// Each badge field gets a pivot object named like the field without its underscore,
        /// holding an inactive "Badge" child with a label. The field is given the pivot's
        /// transform.
        /// </summary>
        private static readonly string[] BoothBadges = { "_lockIconHeadPivote", "_lockIconBodyPivote", "_lockIconLegsPivote", "_lockIconVehiclePivote", "_speedIconHeadPivote", "_speedIconBodyPivote", "_speedIconLegsPivote", "_speedIconVehiclePivote" };

        public static void Register(HostSettings settings, List<GameObject> spawnPrefabs)
        {
            SceneManager.RegisterScene(First, Consent);
            SceneManager.RegisterScene(MainMenu, Menu);
            // The transition scene needs only the basics and a room connector, woken as soon as it
            // is added.
            SceneManager.RegisterScene(Transition, () =>
            {
                Basics();
                Scene.Wake(Scene.Add<UnetRoomConnector>(Scene.Object("RoomConnector")).gameObject);
            });
            // The lambda captures the foreach variable, and C# gives each iteration its own copy,
            // so each registered entry builds its own zone.
            foreach (string zone in settings.Zones)
            {
                SceneManager.RegisterScene(zone + "_Client", () => Zone(settings, zone, spawnPrefabs));
                // The collision geometry LoadSceneAsync adds: the physics stand-in has nothing to collide with.
                SceneManager.RegisterScene(zone + "_Collisions", () => { });
            }
        }

        /// <summary>The camera and the services registry every scene has (the sound manager looks for both when a scene loads),
        /// the registry holding the emoji manager that GameAnalytics.Init asks for.</summary>
        private static GameObject Basics()
        {
            // Comes first here and in Zone, before any object is made.
            Scene.Values("Client");
            // The camera sits at z -10 facing the z = 0 plane. The tag lets Camera.main find it,
            // and the console's ScreenPoint relies on Camera.main.
            GameObject camera = Scene.Object("Main Camera", null, new Vector3(0f, 0f, -10f));
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            GameObject services = Scene.Object("Services");
            IServices registry = services.AddComponent<Services>();
            IEmojiManager emoji = Scene.Add<EmojiManager>(Scene.Object("EmojiManager", services));
            // The emoji manager is put in the registry before its Init receives that registry.
            registry.AddService(emoji);
            emoji.Init(registry);
            // Only the camera and the registry are woken here; the builders that call Basics
            // create and wake their own objects afterwards.
            Scene.Wake(camera, services);
            return services;
        }

        private static void Consent()
        {
            // The returned Services object is what the consent controller gets as _servicesHolder.
            GameObject services = Basics();
            GameObject analytics = Scene.Object("GameAnalytics");
            Scene.Add<GameAnalytics>(analytics);
            // Switched on by the consent controller; it stays across scenes.
            GameObject sound = Scene.Object("SoundManager");
            // The sound manager gets a mixer, a 2D audio prefab from Resources, an AudioSource on
            // its own object for effects, and a linear volume curve.
            Scene.Add<SoundManager>(sound, ("_mixer", Prefabs.Mixer()), ("_audio2d", Resources.Load<GameObject>("Prefabs/Audio2D")),
                ("_audioSfx", sound.AddComponent<AudioSource>()), ("_volumeCurve", Prefabs.Linear()));
            // The log: Debug's messages also to a file, and log4net's to a file and Debug.
            GameObject log = Scene.Object("Log");
            Scene.Add<LogInit>(log);
            Scene.Add<LoggerInitialization>(log);
            GameObject gdpr = Scene.Object("GDPR");
            Scene.Add<GDPRController>(gdpr, ("_servicesHolder", services), ("_gameAnalitycsHolder", analytics), ("_soundManager", sound));
            // Starts the SDKs (analytics, ads, sign-in); AppsFlyer calls back the object of this name.
            GameObject sdk = Scene.Object("SDKManager");
            Scene.Add<SDKManager>(sdk);
            // The sound object is not in the list; the consent controller reaches it through
            // _soundManager.
            Scene.Wake(log, analytics, gdpr, sdk);
        }

        private static void Menu()
        {
            Basics();
            GameObject analytics = Scene.Object("GameAnalytics");
            Scene.Add<GameAnalytics>(analytics);
            GameObject menu = Scene.Object("MainMenu");
            Scene.Add<MainScene>(menu);
            // Starts inactive, so the Fps component prints only when the menu controller switches
            // its fpsHolder on.
            GameObject fps = Scene.Object("Fps", menu);
            fps.SetActive(false);
            fps.AddComponent<ClientConsole.Fps>();
            Scene.Add<UIMainMenuController>(menu, ("_gameAnalitycsHolder", analytics)).fpsHolder = fps;
            // The camera and the services were already woken inside Basics.
            Scene.Wake(analytics, menu);
        }

        private static void Zone(HostSettings settings, string zone, List<GameObject> spawnPrefabs)
        {
            // Zone does not call Basics. Its Services object is the first holder under Client,
            // which is where the console's chat and drop commands find it with FindObjectOfType.
            Scene.Values("Client");
            GameObject camera = Scene.Object("Main Camera", null, new Vector3(0f, 0f, -10f));
            camera.tag = "MainCamera";
            var mainCamera = camera.AddComponent<Camera>();

            GameObject client = Scene.Object("Client");
            var holders = new Dictionary<Type, GameObject>();
            // One child of Client per Holders entry, named after its component type and carrying
            // that component. The map by type lets later lines fetch a holder, and lets the second
            // loop give each holder to the network manager's matching field.
            foreach ((string field, Type component) in Holders)
            {
                GameObject holder = Scene.Object(component.Name, client);
                Scene.Add(holder, component);
                holders[component] = holder;
            }
            // Switched on by its Init.
            holders[typeof(InputManager)].SetActive(false);
            GameObject ui = holders[typeof(UIGameplayController)];
            // The gameplay UI's canvas uses the zone camera.
            ui.AddComponent<Canvas>().worldCamera = mainCamera;
            GameObject fps = Scene.Object("Fps", ui);
            fps.SetActive(false);
            fps.AddComponent<ClientConsole.Fps>();
            // Wired like the menu's fps holder: inactive until the UI controller switches it on.
            Scene.Set(ui.GetComponent<UIGameplayController>(), "_fpsHolder", fps);
            // The challenge music plays from an AudioSource on the challenge manager's own holder.
            Scene.Set(holders[typeof(ClientChallengeManager)].GetComponent<ClientChallengeManager>(), "_challengeMusic", holders[typeof(ClientChallengeManager)].AddComponent<AudioSource>());
            GameObject tutorial = holders[typeof(TutorialManager)];
            // The emoji-drag animation object is handed over inactive.
            Scene.Set(tutorial.GetComponent<TutorialManager>(), "_animEmojiDrag", Inactive(Scene.Object("AnimEmojiDrag", tutorial)));
            // The hall's Facebook button opens the binding box; the tutorial hides it once bound.
            GameObject facebook = Scene.Object("FacebookButton", tutorial);
            facebook.AddComponent<Button>().onClick.AddListener(() => ViewManager.Instance.ShowView<FacebookBindingBoxModel>());
            Scene.Set(tutorial.GetComponent<TutorialManager>(), "_facebookButton", facebook);

            GameObject msf = Scene.Object("Msf");
            // The room connector on this object is what the network manager receives as
            // _msfHolder.
            Scene.Add<UnetRoomConnector>(msf);
            GameObject network = Scene.Object("NetworkManager");
            var manager = Scene.Add<ClientNetworkManager>(network, ("_msfHolder", msf));
            // Runs only after every holder exists, so each field is given a built object.
            foreach ((string field, Type component) in Holders)
                Scene.Set(manager, field, holders[component]);
            // The spawnable prefabs come from the caller of Register.
            manager.spawnPrefabs = spawnPrefabs;

            GameObject hud = Scene.Object("Hud");
            Scene.Add<PurchaserIAP>(Scene.Object("PurchaserIAP", hud));
            Scene.Add<NotificationManager>(Scene.Object("Notifications", hud));
            Scene.Add<IndicatorViewer>(Scene.Object("Indicators", hud));
            GameObject loadingScreen = Scene.Object("LoadingScreen", hud);
            // The loader is given this zone's collisions scene, which has the empty builder
            // registered in Register, and the loading screen as the object to hide.
            Scene.Add<LoadSceneAsync>(Scene.Object("Loading", hud), ("CollisionsScene", zone + "_Collisions")).hideObjects = new[] { loadingScreen };

            GameObject level = Scene.Object("Level");
            GameObject spawnPoints = Scene.Object("SpawnPoints", level);
            // Three spawn points at y -3, spaced 2 units apart around x 0.
            foreach (float x in new[] { -2f, 0f, 2f })
                Scene.Object("SpawnPoint", spawnPoints, new Vector3(x, -3f));
            var clientManager = holders[typeof(ClientManager)].GetComponent<ClientManager>();
            Scene.Set(clientManager, "_spawnPointsHolder", spawnPoints.transform);
            // The tutorial start is a separate point below the spawn row, at (0, -5).
            Scene.Set(clientManager, "_startTutorialSpawnPoint", Scene.Object("TutorialSpawnPoint", level, new Vector3(0f, -5f)).transform);

            // The quest objects at the server's places (ZoneScene), the quest board, the check-in points.
            GameObject dj = LevelObject<DjCtrl>(level, "Dj", new Vector3(4f, 6f));
            // The DJ gets a speech bubble, an animator and two music tracks, each an AudioSource
            // on the DJ's own object.
            Scene.Set(dj.GetComponent<DjCtrl>(), "_djBubbleHolder", Bubble(dj));
            Scene.Set(dj.GetComponent<DjCtrl>(), "_animator", dj.AddComponent<Animator>());
            Scene.Set(dj.GetComponent<DjCtrl>(), "_musicTrack1", dj.AddComponent<AudioSource>());
            Scene.Set(dj.GetComponent<DjCtrl>(), "_musicTrack2", dj.AddComponent<AudioSource>());
            GameObject speaker = LevelObject<SpeakerCtrl>(level, "Speaker", new Vector3(8f, 6f));
            Scene.Set(speaker.GetComponent<SpeakerCtrl>(), "_speakerBubbleHolder", Bubble(speaker));
            Scene.Set(speaker.GetComponent<SpeakerCtrl>(), "_animator", speaker.AddComponent<Animator>());
            GameObject smoker = LevelObject<SmokerCtrl>(level, "Smoker", new Vector3(-6f, 2f));
            Scene.Set(smoker.GetComponent<SmokerCtrl>(), "_smokerBubbleHolder", Bubble(smoker));
            Scene.Set(smoker.GetComponent<SmokerCtrl>(), "_animator", smoker.AddComponent<Animator>());
            GameObject board = LevelObject<QuestMissionsView>(level, "QuestBoard", new Vector3(-4f, 6f), false);
            // A 4 × 3 trigger area around the board, plus one quest button whose icon renderer
            // sits on a child.
            Trigger(board, new Vector2(4f, 3f));
            SpriteButton quest = Button(board, "CoffeeRun", new Vector3(0f, 1f));
            quest.iconSpriteRenderer = Prefabs.Sprite(Scene.Object("Icon", quest.gameObject));
            Scene.Set(board.GetComponent<QuestMissionsView>(), "_buttons", new List<SpriteButton> { quest });
            GameObject bar = Checkin(level, "Bar", new Vector3(10f, -2f));
            GameObject danceFloor = Checkin(level, "DanceFloor", new Vector3(0f, 9f));
            // The check-in controller gets both points; they are not level objects.
            Scene.Set(holders[typeof(CheckinsController)].GetComponent<CheckinsController>(), "_checkinsObjects", new[] { bar, danceFloor });
            // A level bot: it walks the dance path, sends smiles to the players near it and takes damage emoji.
            GameObject localBot = Scene.Object("LocalBot", level, new Vector3(-3f, 2f));
            localBot.AddComponent<Rigidbody2D>();
            Prefabs.CharacterView(localBot);
            Scene.Add<LocalBot>(localBot, ("_smilePivot", Scene.Object("SmilePivot", localBot, new Vector3(-3f, 4f)).transform));
            // The three quest objects, the board and the bot go to the level objects manager; the
            // check-ins were given to their own controller above.
            Scene.Set(holders[typeof(LevelObjectsManager)].GetComponent<LevelObjectsManager>(), "_levelObjects", new[] { dj, speaker, smoker, board, localBot });

            // The stores (the server's, with their data), the emoji shelf with its view, binoculars, slot machine, bonus.
            GameObject stores = Scene.Object("Stores", level);
            // Each name becomes a child of Stores carrying a StoreSceneStatic.
            foreach (string store in Stores)
                Scene.Add<StoreSceneStatic>(Scene.Object(store, stores));
            EmojiShelf(stores, new Vector3(-8f, -4f));
            Booth(stores, "EquipmentStore", new Vector3(14f, -8f), true);
            // The store booth sells parts; the dressing room is built inactive and given to the
            // client manager.
            Scene.Set(clientManager, "_localDressingRoom", Booth(level, "DressingRoom", new Vector3(20f, -8f), false));
            GameObject binoculars = Scene.Object("Binoculars", stores, new Vector3(12f, 4f));
            Scene.Add<StoreSceneStatic>(binoculars);
            var observation = Scene.Add<ObservationController>(binoculars, ("_labelPrice", Prefabs.Label(binoculars, "Price")));
            // Binds Open at build time; the observation controller's price label is a child label.
            Click(Button(binoculars, "Button", default), observation.Open);
            // The video stand offers a reward for watching a video.
            GameObject video = Scene.Object("VideoStand", level, new Vector3(-8f, 8f));
            var videos = holders[typeof(RewardVideoManager)].GetComponent<RewardVideoManager>();
            // The video description is loaded on each click, not when the scene is built.
            Click(Button(video, "Button", default), () => videos.ShowVideo(Scene.Asset<RewardVideoDescription>("Video/Rewarded")));
            GameObject slotMachine = Scene.Object("SlotMachine", level, new Vector3(-10f, 4f));
            Click(Button(slotMachine, "Button", default), Scene.Add<SlotmachineSceneController>(slotMachine).Open);
            GameObject bonus = Scene.Object("BonusButton", level, new Vector3(10f, 6f));
            var bonusButton = Scene.Add<BonusButtonInScene>(bonus);
            // The bonus button starts unlocked on screen: the unlock icon is active and the lock
            // icon inactive.
            bonusButton.timer = Prefabs.Label(bonus, "Timer");
            bonusButton.UnlockIcon = Scene.Object("Unlock", bonus);
            bonusButton.lockIcon = Inactive(Scene.Object("Lock", bonus));
            Click(Button(bonus, "Button", default), bonusButton.Open);

            // A local teleport between two spots, and a teleport to each other zone.
            GameObject teleport = Scene.Object("LocalTeleport", level, new Vector3(-12f, -6f));
            Trigger(teleport, new Vector2(4f, 4f));
            // Teleports between two points on the right side of the level.
            var local = Scene.Add<TeleportLocalController>(teleport, ("_points", new[] { Scene.Object("PointA", level, new Vector3(12f, -6f)).transform, Scene.Object("PointB", level, new Vector3(12f, 0f)).transform }));
            // The three events are created empty, so invoking them does not meet null.
            local.OnTeleport = new UnityEvent();
            local.EndTeleport = new UnityEvent();
            local.onUnlock = new UnityEvent();
            Click(Button(teleport, "Button", default), local.Teleport);
            // Steps down by 2 before each exit is placed, so the first exit is at (-14, -12) and
            // the second at (-14, -14).
            float y = -10f;
            foreach (string other in settings.Zones.Where(z => z != zone))
            {
                // The server's portal (ZoneScene) is in the client's scene too; only the server acts on it.
                GameObject portal = Scene.Object("PortalTo" + other, level, new Vector3(-10f, 0f));
                Trigger(portal, Vector2.one);
                Scene.Add<PortalZone>(portal).ZoneId = other;
                var effect = Resources.Load<EffectDescription>("Effects/TeleportTo" + other);
                // A zone with no Effects/TeleportTo resource gets only its portal, with no exit
                // teleport.
                if (effect == null)
                    continue;
                GameObject exit = Scene.Object("TeleportTo" + other, level, new Vector3(-14f, y -= 2f));
                Trigger(exit, new Vector2(2f, 2f));
                var toZone = Scene.Add<TeleportToAnotherZoneController>(exit);
                toZone.isStartOpen = true;
                toZone.onUnlock = new UnityEvent();
                toZone.effectPlayer = effect;
                // The exit point is 3 units to the right of the teleport.
                toZone.exitPosition = Scene.Object("Exit", exit, exit.transform.position + Vector3.right * 3f).transform;
                Click(Button(exit, "Button", default), toZone.Teleport);
            }

            // The bots' walk, as on the server.
            GameObject paths = Scene.Object("Paths", level);
            GameObject path = Scene.Object("DancePath", paths);
            // A square of four node children, (-3,-2), (3,-2), (3,2) and (-3,2), given to the path
            // in that order.
            Scene.Add<Path>(path, ("_nodes", new[] { new Vector3(-3, -2), new Vector3(3, -2), new Vector3(3, 2), new Vector3(-3, 2) }
                .Select((p, i) => Scene.Object("Node" + i, path, p).transform).ToArray()));
            // The bots manager gets the dance path as its only path holder.
            Scene.Set(holders[typeof(ClientBotsManager)].GetComponent<ClientBotsManager>(), "_pathHolders", new List<GameObject> { path });
            GameObject plant = Scene.Object("Plant", level, new Vector3(6f, -6f));
            Prefabs.Sprite(plant);
            plant.AddComponent<WavySpriteComponent>();

            // Every root is woken once, after all fields are set.
            Scene.Wake(camera, network, client, hud, level);
        }

        /// <summary>A level object with its smile pivot and the spot that takes dropped emoji.</summary>
        private static GameObject LevelObject<T>(GameObject level, string name, Vector3 position, bool takesEmoji = true) where T : DefaultLevelObject
        {
            // Without emoji, the object gets only a smile pivot at position plus (0, 2) and an
            // AudioSource. With emoji, it also gets a receiver child at position plus (0, 1): on
            // the cast layer, with a 2 × 3 box collider, a CastReceiver and a
            // NonPlayerSmileReceiver. That child is handed over as _smileReceiverHolder, and its
            // box centre is where the console's drop command aims.
            GameObject go = Scene.Object(name, level, position);
            if (!takesEmoji)
            {
                Scene.Add<T>(go, ("_smilePivot", Scene.Object("SmilePivot", go, position + new Vector3(0f, 2f)).transform), ("_audio", go.AddComponent<AudioSource>()));
                return go;
            }
            GameObject receiver = Scene.Object(name + "Receiver", go, position + new Vector3(0f, 1f));
            receiver.layer = Prefabs.CastLayer;
            receiver.AddComponent<BoxCollider2D>().size = new Vector2(2f, 3f);
            receiver.AddComponent<CastReceiver>();
            Scene.Add<NonPlayerSmileReceiver>(receiver);
            Scene.Add<T>(go, ("_smilePivot", Scene.Object("SmilePivot", go, position + new Vector3(0f, 2f)).transform), ("_smileReceiverHolder", receiver),
                ("_audio", go.AddComponent<AudioSource>()));
            return go;
        }

        private static GameObject Bubble(GameObject parent)
        {
            // The bubble starts inactive, 3 units above its parent, and shows or hides over 0.3
            // seconds.
            GameObject bubble = Inactive(Scene.Object("Bubble", parent, parent.transform.position + new Vector3(0f, 3f)));
            Scene.Add<BubbleWithText>(bubble, ("_label", Prefabs.Label(bubble, "Label")), ("_spriteRenderer", bubble.AddComponent<SpriteRenderer>()), ("_showHideDuration", 0.3f));
            return bubble;
        }

        /// <summary>A check-in point: the spot the player taps, with its flagged and ready sprites.</summary>
        private static GameObject Checkin(GameObject level, string name, Vector3 position)
        {
            // The check-in carries its own 2 × 2 collider and CastReceiver on the cast layer, so
            // the console's tap command aims at its middle. The Active sprite starts hidden and
            // the Ready sprite shown.
            GameObject go = Scene.Object(name, level, position);
            go.layer = Prefabs.CastLayer;
            go.AddComponent<BoxCollider2D>().size = new Vector2(2f, 2f);
            go.AddComponent<CastReceiver>();
            Scene.Add<CheckinCtrl>(go, ("_spriteActive", Inactive(Scene.Object("Active", go, position))), ("_spriteReady", Scene.Object("Ready", go, position)));
            return go;
        }

        /// <summary>
        /// A wardrobe booth: enter and leave, previous and next part, reset and buy-a-name buttons, the badges, labels
        /// and backdrop. The store's booth sells parts; the dressing room (off until entered) shows the owned ones.
        /// </summary>
        private static CharacterCustomizeUIController Booth(GameObject parent, string name, Vector3 position, bool store)
        {
            // The store booth carries a StoreSceneStatic and stays active; the dressing room
            // starts inactive.
            GameObject go = Scene.Object(name, parent, position);
            if (store)
                Scene.Add<StoreSceneStatic>(go);
            else
                go.SetActive(false);
            // The panel shown inside the booth holds the buy-a-name button (a name bought hides the panel).
            GameObject panel = Inactive(Scene.Object("Panel", go));
            // Each button becomes a SpriteButton child named like its field without the
            // underscore, with the buy-name button under the panel. Each entry is cast to object,
            // so buttons, transforms, labels, the sprite and the backdrop share one tuple type for
            // Scene.Add.
            var fields = BoothButtons.Select(f => (f, (object)Button(f == "_buynameButton" ? panel : go, f.TrimStart('_'), default)))
                .Concat(BoothBadges.Select(f =>
                {
                    GameObject badge = Inactive(Scene.Object("Badge", Scene.Object(f.TrimStart('_'), go)));
                    Prefabs.Label(badge, "Label");
                    return (f, (object)badge.transform.parent);
                }))
                .Append(("_lableEntryPrice", Prefabs.Label(go, "EntryPrice"))).Append(("_labelButtonName", Prefabs.Label(go, "NamePrice")))
                .Append(("_iconLock", Resources.Load<Sprite>("Textures/UI/lock"))).Append(("background", Inactive(Scene.Object("Background", go))));
            var booth = Scene.Add<CharacterCustomizeUIController>(go, fields.ToArray());
            // Looks up the child by its trimmed name "Ok"; its SpriteRenderer is where the enter,
            // buy and exit icons are shown.
            SpriteButton ok = go.transform.Find("Ok").GetComponent<SpriteButton>();
            booth.buttonEnterExit = ok.GetComponent<SpriteRenderer>();
            booth.icoBtnEnter = Resources.Load<Sprite>("Textures/UI/wardrobe_enter");
            booth.icoBtnBuy = Resources.Load<Sprite>("Textures/UI/wardrobe_buy");
            booth.icoBtnExit = Resources.Load<Sprite>("Textures/UI/wardrobe_exit");
            booth.showEnterObjets = new[] { panel };
            booth.cameraPosition = Scene.Object("CameraPosition", go, position + new Vector3(0f, 1f)).transform;
            booth.exitPlayerPosition = Scene.Object("ExitPosition", go, position + new Vector3(0f, -3f)).transform;
            // The store's Ok button calls Enter; the dressing room's calls LocalEnter.
            Click(ok, store ? booth.Enter : booth.LocalEnter);
            return booth;
        }

        /// <summary>The emoji store's shelf: its view opens when the player walks up; each item a button that opens the buy box.</summary>
        private static void EmojiShelf(GameObject stores, Vector3 position)
        {
            GameObject shelf = Scene.Object("EmojiStore", stores, position);
            var store = Scene.Add<StoreSceneStatic>(shelf);
            GameObject viewObject = Scene.Object("View", shelf, position);
            Trigger(viewObject, new Vector2(4f, 3f));
            var view = Scene.Add<StoreView>(viewObject, ("_defaultMaterial", Resources.Load<Material>("Materials/Default")), ("_glareMaterial", Resources.Load<Material>("Materials/Glare")),
                ("_onEnterSound", Sounds.none), ("_onStaySound", Sounds.none), ("_onExitSound", Sounds.none));
            // One holder per item in the store's data, placed at local x = i - 1, y = 1 under the
            // view: item 0 at -1, item 1 at 0, and so on. Each holder carries count and price
            // labels, a coin icon and a grayscale icon.
            view.holderItems = store.Data.ItemsConteiner.Select((item, i) =>
            {
                GameObject holder = Button(viewObject, "Item" + i, new Vector3(i - 1f, 1f)).gameObject;
                GameObject lockBubble = Inactive(Scene.Object("Lock", holder));
                Prefabs.Label(lockBubble, "Count");
                foreach (string label in new[] { "LabelCount", "LablePrice" })
                    Prefabs.Label(holder, label);
                Scene.Object("IconCoins", holder).AddComponent<SpriteRenderer>();
                GameObject icon = Scene.Object("Icon", holder);
                icon.AddComponent<SpriteRenderer>();
                icon.AddComponent<_2dxFX_GrayScale>();
                return holder.transform;
            }).ToArray();
        }

        /// <summary>A world button (a sprite with a collider the pointer hits).</summary>
        private static SpriteButton Button(GameObject parent, string name, Vector3 localPosition)
        {
            // The object is placed at localPosition under the parent, with a renderer and a
            // collider added before the SpriteButton.
            GameObject go = Prefabs.Child(parent, name, localPosition);
            go.AddComponent<SpriteRenderer>();
            go.AddComponent<BoxCollider2D>();
            return go.AddComponent<SpriteButton>();
        }

        /// <summary>What the scene wires to a button's click (a persistent listener).</summary>
        private static void Click(SpriteButton button, Action action) => button.m_OnClick.AddListener(_ => action());

        /// <summary>The area whose trigger messages tell the object the player came up or left.</summary>
        private static void Trigger(GameObject go, Vector2 size)
        {
            // A trigger collider reports overlaps instead of blocking movement; the console's
            // objects command lists these as "area".
            var area = go.AddComponent<BoxCollider2D>();
            area.size = size;
            area.isTrigger = true;
        }

        private static GameObject Inactive(GameObject go)
        {
            // Returns the same object, so a call can switch it off inline where it is created.
            go.SetActive(false);
            return go;
        }
    }
}
