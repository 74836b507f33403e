using System.Collections.Generic;
using Game;
using Mirror;
using Prime31;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The prefabs the zone server and the client load by path (ServerSettings) and Mirror spawns by name
    /// (NetworkManager.spawnPrefabs): each built with the components its code needs, inactive, and registered.
    /// </summary>
    public static class Prefabs
    {
        /// <summary>Registers the player, bot and server-view prefabs at the settings' paths; returns the spawnable ones.</summary>
        public static List<GameObject> Register(ServerSettings settings, ClientSettings clientSettings = null)
        {
            GameObject player = Scene.Object("Player");
            player.AddComponent<NetworkIdentity>();
            Scene.Add<Player>(player, ("_clientSettings", clientSettings));
            player.AddComponent<Rigidbody2D>();
            player.AddComponent<BoxCollider2D>();
            player.AddComponent<CharacterController2D>();
            Resources.Register(settings.PlayerPrefabPath, player);

            GameObject bot = Scene.Object("Bot");
            bot.AddComponent<NetworkIdentity>();
            bot.AddComponent<NewBot>();
            bot.AddComponent<BoxCollider2D>();
            Resources.Register(settings.BotPrefabPath, bot);

            Resources.Register(settings.CharacterServerViewPrefabPath, Scene.Object("CharacterServerView"));
            return new List<GameObject> { player, bot };
        }
    }
}
