using System.Collections.Generic;
using Game;
using Mirror;
using Prime31;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;

namespace Host
{
    /// <summary>
    /// The prefabs the zone server and the client load by path (ServerSettings, ClientSettings, item and pool assets)
    /// and Mirror spawns by name (NetworkManager.spawnPrefabs): each built with the components its code needs,
    /// inactive, and registered.
    /// </summary>
    public static class Prefabs
    {
        /// <summary>The layer of the spots the input drops emoji on and taps (InputManager's cast layer).</summary>
        public const int CastLayer = 8;

        /// <summary>Registers the player, bot and view prefabs at the settings' paths; returns the spawnable ones.</summary>
        public static List<GameObject> Register(ServerSettings settings, ClientSettings clientSettings = null)
        {
            if (clientSettings != null)
                RegisterClient(clientSettings);
            GameObject player = Scene.Object("Player");
            player.AddComponent<NetworkIdentity>();
            Scene.Add<Player>(player, ("_clientSettings", clientSettings));
            player.AddComponent<Rigidbody2D>();
            player.AddComponent<BoxCollider2D>().size = new Vector2(1f, 0.5f);
            player.AddComponent<CharacterController2D>();
            Resources.Register(settings.PlayerPrefabPath, player);

            GameObject bot = Scene.Object("Bot");
            bot.AddComponent<NetworkIdentity>();
            bot.AddComponent<NewBot>();
            bot.AddComponent<BoxCollider2D>();
            if (clientSettings != null)
                CharacterView(bot);
            Resources.Register(settings.BotPrefabPath, bot);

            Resources.Register(settings.CharacterServerViewPrefabPath, Scene.Object("CharacterServerView"));
            if (clientSettings != null)
                Resources.Register(clientSettings.CharacterViewPrefabPath, CharacterView(null));
            return new List<GameObject> { player, bot };
        }

        /// <summary>The prefabs the client's assets name (vehicles, pooled smiles and resources, effects, sounds), before those assets load.</summary>
        private static void RegisterClient(ClientSettings settings)
        {
            foreach (ItemBodyPartVehicle vehicle in Scene.Asset<ItemsDatabasePartBody>("Items/ItemsDatabase").itemsVehicle)
            {
                GameObject prefab = Scene.Object(vehicle.name);
                prefab.AddComponent<Animator>();
                Resources.Register(vehicle.Prefabs, prefab);
            }

            GameObject smile = Scene.Object("Smile");
            Scene.Add<SendSmileController>(smile, ("_sprite", Child(smile, "Sprite").AddComponent<SpriteRenderer>()), ("_startScale", 0.2f), ("_targetScale", 1f),
                ("_targetScaleDuration", 0.2f), ("_flyDuration", 0.6f), ("_smileFlyEase", Linear()), ("_smileHideEase", Linear()));
            Resources.Register("Prefabs/Smile", smile);

            GameObject add = Scene.Object("AddResource");
            Scene.Add<AddResourceController>(add, ("_startSize", 1f), ("_disableDelay", 1.5f), ("_plusLabel", Label(add, "Plus")), ("_plusBlinkLabel", Label(add, "PlusBlink")),
                ("_countLabel", Label(add, "Count")), ("_countBlinkLabel", Label(add, "CountBlink")), ("_resourceIcon", Child(add, "Icon").AddComponent<SpriteRenderer>()),
                ("_resourceBlinkIcon", Child(add, "IconBlink").AddComponent<SpriteRenderer>()), ("_animator", add.AddComponent<Animator>()));
            Resources.Register("Prefabs/AddResource", add);

            Resources.Register("Prefabs/FxHearts", Scene.Object("FxHearts"));

            GameObject audio2d = Scene.Object("Audio2D");
            audio2d.AddComponent<AudioSource>();
            Resources.Register("Prefabs/Audio2D", audio2d);
        }

        /// <summary>
        /// A character's view: labels and pivots, the skin with its parts, the spot emoji are dropped on (off until
        /// the view's Init) and the effects on the skin. Under a parent (a bot, a level bot) it is the parent's child, else a prefab.
        /// </summary>
        public static GameObject CharacterView(GameObject parent)
        {
            GameObject view = parent == null ? Scene.Object("CharacterView") : Child(parent, "CharacterView");
            var animator = view.AddComponent<Animator>();
            GameObject skin = Child(view, "View");
            SpriteRenderer head = Part(skin, "head", out Animator headAnimator), body = Part(skin, "body", out Animator bodyAnimator), legs = Part(skin, "legs", out Animator legsAnimator);
            GameObject cast = Child(view, "CastReceiver", new Vector3(0f, 1.5f));
            cast.layer = CastLayer;
            cast.AddComponent<BoxCollider2D>().size = new Vector2(1.5f, 3f);
            cast.AddComponent<CastReceiver>();
            cast.SetActive(false);
            GameObject depth = Child(view, "Depth");
            Scene.Add<DepthOrderCtrl>(depth, ("_pivot", view.transform));
            GameObject top = Child(view, "TopInfo");
            GameObject progress = Child(top, "Progress");
            GameObject bubble = Child(view, "ChatBubble");
            var characterView = Scene.Add<CharacterView>(view, ("_characterNameLabel", Label(top, "Name")), ("_countLikesLabel", Label(top, "Likes")),
                ("_progressBar", Child(progress, "Bar").transform), ("_depthCtrlHolder", depth), ("_castReceiverHodler", cast),
                ("_smilePivot", Child(view, "SmilePivot", new Vector3(0f, 2.5f)).transform), ("_topPivot", Child(view, "TopPivot", new Vector3(0f, 3.5f)).transform),
                ("_playerSkinView", skin.transform), ("_audio", view.AddComponent<AudioSource>()), ("_animator", animator), ("_topInfo", top.transform),
                ("_animatorBubbleChat", bubble.AddComponent<Animator>()), ("_messageChat", Label(bubble, "Message")),
                ("_radius", Child(view, "Radius").AddComponent<SpriteRenderer>()), ("_topDataObjects", new[] { top }));
            characterView.playerShadow = Child(view, "Shadow").transform;
            characterView.vehicleShadow = Child(view, "VehicleShadow").transform;
            characterView.legsPivot = legs.transform.parent;
            Scene.Add<CharacterCustomizeController>(view, ("_characterView", characterView), ("_itemsDatabase", Scene.Asset<ItemsDatabasePartBody>("Items/ItemsDatabase")),
                ("_itemsHead", Scene.Asset<ItemBodyPartHead>("Items/Head1")), ("_itemsBody", Scene.Asset<ItemBodyPartBody>("Items/Body1")),
                ("_itemsLegs", Scene.Asset<ItemBodyPartLegs>("Items/Legs1")), ("_itemsVehicle", Scene.Asset<ItemBodyPartVehicle>("Items/Vehicle1")),
                ("_headRenderer", head), ("_bodyRenderer", body), ("_legsRenderer", legs), ("_vehicleConteiner", Child(skin, "vechicle").transform), ("_animatorPlayer", animator));
            Scene.Add<OutlineObjectController>(view).outlines = new _2dxFX_Outline[0];
            Scene.Add<EffectsController>(view, ("_effectsCollection", Scene.Asset<EffectsCollection>("Effects/EffectsCollection")),
                ("_headSprite", head), ("_bodySprite", body), ("_legsSprite", legs), ("_headAnimator", headAnimator), ("_bodyAnimator", bodyAnimator), ("_legsAnimator", legsAnimator));
            return view;
        }

        /// <summary>A skin part: its anchor with an animator (whose controller has the part's idle clip) and its sprite ("head0001").</summary>
        private static SpriteRenderer Part(GameObject skin, string name, out Animator animator)
        {
            GameObject part = Child(skin, name);
            animator = part.AddComponent<Animator>();
            animator.runtimeAnimatorController = new RuntimeAnimatorController { name = name, animationClips = new[] { new AnimationClip { name = name + "_idle" } } };
            return Sprite(Child(part, name + "0001"));
        }

        /// <summary>A sprite renderer with the default sprite material, as Unity gives one.</summary>
        public static SpriteRenderer Sprite(GameObject go)
        {
            var renderer = go.AddComponent<SpriteRenderer>();
            renderer.sharedMaterial = Resources.Load<Material>("Materials/Sprites-Default");
            return renderer;
        }

        public static GameObject Child(GameObject parent, string name, Vector3 localPosition = default)
        {
            GameObject child = Scene.Object(name, parent);
            child.transform.localPosition = localPosition;
            return child;
        }

        public static TextMeshPro Label(GameObject parent, string name) => Child(parent, name).AddComponent<TextMeshPro>();

        public static AnimationCurve Linear() => new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));

        /// <summary>The sound mixer with the groups the sound manager routes to.</summary>
        public static AudioMixer Mixer() => new AudioMixer("Master/Sfx", "Master/Music", "Master/Ambient");
    }
}
