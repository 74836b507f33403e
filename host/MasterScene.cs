/*
 * Builds the master process's scene objects in one pass. It sets MSF's server socket type and the
 * command spawners run, then makes a GamesSpawner prefab object, one spawner per world, a CUDLR
 * console object, and the master object with its modules. The spawners and the console are handed
 * to GameModule and RestApiModule. The master object is woken before the world spawners.
 */
using System.Collections.Generic;
using System.Linq;
using Barebones.MasterServer;
using Barebones.Networking;
using Game;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The master's scene: the MSF master with its modules (the project's GameModule, PlayerProfilesModule and
    /// RestApiModule among them), the CUDLR console object RestApiModule switches on, and one GamesSpawner per world.
    /// </summary>
    public static class MasterScene
    {
        public const string Name = "Master";

        /// <param name="zoneCommand">What a spawner runs to start a zone server (the MSF arguments follow).</param>
        public static void Build(HostSettings settings, string[] zoneCommand)
        {
            Msf.Advanced.ServerSocketFactory = () => new ServerSocketTelepathy();
            SpawnerBehaviour.ProcessCommand = zoneCommand;

            GameObject spawnerPrefab = Scene.Object("GamesSpawner");
            // The prefab spawner has an empty region and the first world's start port; it is
            // registered under Prefabs/GamesSpawner and given to GameModule as prefabsSpawner.
            GamesSpawner prefab = Spawner(spawnerPrefab, "", settings.ZonePort, settings);
            Resources.Register("Prefabs/GamesSpawner", spawnerPrefab);

            GameObject console = Scene.Object("CUDLR");
            console.AddComponent<CUDLR.Server>().Port = settings.RestPort;

            List<GamesSpawner> spawners = settings.Worlds
                .Select((world, i) => Spawner(Scene.Object(world), world, settings.ZonePort + i * 10, settings)).ToList();

            GameObject master = Scene.Object("MasterServer");
            master.AddComponent<MasterServerBehaviour>().MasterPort = settings.MasterPort;
            master.AddComponent<AuthModule>();
            master.AddComponent<ProfilesModule>();
            master.AddComponent<RoomsModule>();
            master.AddComponent<SpawnersModule>();
            var game = master.AddComponent<GameModule>();
            game.prefabsSpawner = prefab;
            game.spawnersObject = spawners;
            game.ZonesToSpawn = settings.Zones.ToList();
            // The default player data asset is set into the module's _defaultPlayerData field by
            // name.
            Scene.Add<PlayerProfilesModule>(master, ("_defaultPlayerData", Scene.Asset<DefaultPlayerData>("Settings/DefaultPlayerData")));
            master.AddComponent<RestApiModule>().cudlrServer = console;

            Scene.Wake(master);
            Scene.Wake(spawners.Select(s => s.gameObject).ToArray());
        }

        private static GamesSpawner Spawner(GameObject go, string world, int startPort, HostSettings settings)
        {
            var spawner = go.AddComponent<GamesSpawner>();
            spawner.DefaultRegion = world;
            spawner.MachineIp = settings.MachineIp;
            spawner.startPort = startPort;
            return spawner;
        }
    }
}
