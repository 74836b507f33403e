using System.Collections.Generic;
using System.Linq;
using Barebones.MasterServer;
using Barebones.Networking;
using UnityEngine;

public class GameModule : ServerModuleBehaviour
{
    public GamesSpawner prefabsSpawner;
    protected AuthModule AuthModule;
    protected SpawnersModule SpawnersModule;
    protected RoomsModule RoomsModule;

    public bool SpawnZonesInEditor;
    public int DefaultMaxUserInWorld = 200;
    public List<GamesSpawner> spawnersObject = new List<GamesSpawner>();

    public HelpBox _header = new HelpBox()
    {
        Text = "This component is a custom server module, which will be added to master server",
    };

    public List<string> ZonesToSpawn = new List<string>();
    public const string ZoneNameKey = "ZoneName";
    public const string ZonePosition = "ZonePos";

    public string idTest = "World1";

    private void Awake()
    {
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 25;

        if (DestroyIfExists())
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);

        AddDependency<AuthModule>();
        AddDependency<SpawnersModule>();
    }

    public void AddWorld(string id)
    {
        var cout = SpawnersModule.GetSpawners().Count;
        var obj = Instantiate(prefabsSpawner);
        var spawner = obj.GetComponent<GamesSpawner>();
        spawnersObject.Add(spawner);
        Debug.Log("AddWorld");
        spawner.DefaultRegion = id;
        spawner.startPort += cout * 10;
        spawner.gameObject.SetActive(true);
    }

    public void DeleteWorld(string id)
    {
        GamesSpawner spawnert =spawnersObject.Where(s => s.DefaultRegion == id).FirstOrDefault();
        
        spawnersObject.Remove(spawnert);
        if (spawnert != null)
        {
            spawnert.Kill();
            Destroy(spawnert.gameObject);
        }
    }

    private void UpdateSettings(MasterServerConfig config)
    {
    }

    private void OnEnable()
    {
    }

    // this function is called for all modules before the server is started
    public override void Initialize(IServer server)
    {
        AuthModule = server.GetModule<AuthModule>();
        RoomsModule = server.GetModule<RoomsModule>();
        SpawnersModule = server.GetModule<SpawnersModule>();

        // Register the game request handlers
        server.SetHandler((short) 100, HandleTeleportRequest);
        server.SetHandler((short) 101, HandleEnterWorldRequest);
        server.SetHandler((short) 102, HandleGetZoneAccess);
        server.SetHandler((short) 104, HandleGetWorldsData);

        // Let us listen to spawner registerations
        // We can spawn servers when spawner registers
        SpawnersModule.SpawnerRegistered += (registeredSpawner) => SpawnZoneServers(registeredSpawner);
    }

    private void HandleGetWorldsData(IIncommingMessage message)
    {
        var reply = new WorldDataMessage();
        var worldData = new List<WorldDataMessage.WorldData>();
        var spawners = SpawnersModule.GetSpawners();
        var usersOnline = 0;
        foreach (var spawner in spawners)
        {
            usersOnline = 0;
            foreach (var room in RoomsModule.GetAllRooms().Where(s =>
                s.Options.Properties[MsfDictKeys.Region] == spawner.Options.Region))
            {
                usersOnline += room.OnlineCount;
            }

            var maxUsers = int.Parse(spawner.Options.Properties[MsfDictKeys.MaxPlayers]);
            worldData.Add(new WorldDataMessage.WorldData(spawner.Options.Region, usersOnline, maxUsers));
        }

        reply.WorldDatas = worldData.ToArray();

        message.Respond(reply, ResponseStatus.Default);
    }

    private bool IsFlledWorld(string idWorld)
    {
        int count = -1;
        var zones = RoomsModule.GetAllRooms().Where(s => s.Options.Properties[MsfDictKeys.Region] == idWorld);
        var worldSpawner = SpawnersModule.GetSpawners()
            .Where(s => s.Options.Region == idWorld)
            .FirstOrDefault();
        if (worldSpawner == null)
        {
            return false;
        }
        var MaxCountOfWorld =int.Parse(worldSpawner.Options.Properties[MsfDictKeys.MaxPlayers]);
        foreach (var zoneserver in zones)
        {
            count += zoneserver.OnlineCount;
        }

        if (count >= MaxCountOfWorld)
        {
            return true;
        }

        return false;
    }

    private int GetCountUserInWorld(string idWorld)
    {
        int count = -1;
        var zones = RoomsModule.GetAllRooms().Where(s => s.Options.Properties[MsfDictKeys.Region] == idWorld);
        foreach (var zoneserver in zones)
        {
            count += zoneserver.OnlineCount;
        }

        return count;
    }

    private string GetBlankIdWorld()
    {
        var spawners = SpawnersModule.GetSpawners();
        var cout = 0;

        foreach (var spawner in spawners)
        {
            cout = 0;
            var zones = RoomsModule.GetAllRooms().Where(s =>
                s.Options.Properties[MsfDictKeys.Region] == spawner.Options.Region);
            var maxCout = int.Parse(spawner.Options.Properties[MsfDictKeys.MaxPlayers]);
            foreach (var zone in zones)
            {
                cout += zone.OnlineCount;
            }

            if (cout < maxCout)
            {
                return spawner.Options.Region;
            }
        }

        return "";
    }

    /// <summary>
    /// Let's spawn few zone servers
    /// </summary>
    public virtual void SpawnZoneServers(RegisteredSpawner spawner)
    {
        Logs.Warn("Spawning zones");
        spawner.Options.Properties.Add(MsfDictKeys.MaxPlayers, DefaultMaxUserInWorld.ToString());
        // Check is current application is launched with -spawnZones param
        var launchArgs = System.Environment.GetCommandLineArgs();
        if (!launchArgs.Contains("-spawnZones"))
            return;

        foreach (var sceneName in ZonesToSpawn)
        {
            // We create a copy 'scope copy' to make sure sceneName will not be overwtitten
            // Local function variables work like closure copies
            var scopedCopyOfScene = sceneName;
            SpawnersModule.Spawn(GenerateZoneSpawnInfo(scopedCopyOfScene, spawner.Options.Region), spawner.Options.Region)
                .WhenDone(
                task => { Logs.Info(scopedCopyOfScene + " zone spawn status: " + task.Status); });
        }
    }

    public Dictionary<string, string> GenerateZoneSpawnInfo(string sceneName, string region)
    {
        Dictionary<string, string> options = new Dictionary<string, string>()
        {
            // Scene names for our server build
            {MsfDictKeys.SceneName, sceneName + "_Server"},

            // This makes it so our zone can't be joined via matchmaking directly
            {MsfDictKeys.IsPublic, "false"},

            // Lets give zone a name, so it can be joined by it's name
            {MsfDictKeys.RoomName, sceneName},

            // This custom property tells client standalone software which scene to load
            {"SceneClient", sceneName + "_Client"},
            {MsfDictKeys.Region, region}
        };
        return options;
    }

    private void Update()
    {
    }

    public virtual void HandleGetZoneAccess(IIncommingMessage message)
    {
        var access = message.Peer.GetProperty(101) as RoomAccessPacket;
        Debug.Log(message.Peer.Id+ "HandleGetZoneAccess" );
        Debug.Log(message.Peer.Id+ "RoomAccessPacket" + access );

        if (access == null)
        {
            message.Respond("No access found", ResponseStatus.Failed);
            return;
        }

        message.Respond(access, ResponseStatus.Success);
        // reset the value
        message.Peer.SetProperty(101, null);
    }

    /// <summary>
    /// This method handles the zone change
    /// </summary>
    public virtual void HandleTeleportRequest(IIncommingMessage message)
    {
        // Only a zone server teleports its player.
        if (!RoomsModule.GetAllRooms().Any(r => r.Peer == message.Peer))
        {
            message.Respond("Only a zone may teleport a player", ResponseStatus.Unauthorized);
            return;
        }

        var request = message.Deserialize(new TeleportRequestPacket());
        var user = AuthModule.GetLoggedInUser(request.Username);
        var peer = user.Peer;


        // From a list of all rooms, get a zone server by zone name
        var zoneServer =
            RoomsModule.GetAllRooms().Where(s =>
                    s.Options.Properties[MsfDictKeys.Region] == request.WorldId)
                .FirstOrDefault(s => s.Options.Properties[ZoneNameKey] == request.ZoneName);

        if (zoneServer == null)
        {
            message.Respond("Zone was not found", ResponseStatus.Failed);
            return;
        }

        var properties = new Dictionary<string, string>()
        {
            {ZonePosition, request.Position},
        };
        
        // This simple method allows us to invoke RoomController method in our new zone server!
        // So we are requesting a special access for this user into server
        // On new server, new RoomController script will invoke a 'RoomAccepptPlayer' method with peer
        // we've passed in this GetAccess method

        zoneServer.GetAccess(peer, properties, (access, error) =>
        {
            if (access == null)
            {
                message.Respond("Failed to get access to the zone: " + error, ResponseStatus.Failed);
                return;
            }

            var sceneName = access.Properties[ZoneNameKey] + "_Client";
            access.SceneName = sceneName;

            // Store into ez accessible property
            peer.SetProperty(101, access);
            message.Respond(ResponseStatus.Success);
            // Once the client receives access, he connects to a given zone and sends RoomJoinRequest with
            // accessToken
        });
    }

    /// <summary>
    /// This method handles entering a world
    /// </summary>
    public virtual void HandleEnterWorldRequest(IIncommingMessage message)
    {
        var user = message.Peer.GetExtension<IUserExtension>();

        if (user == null)
        {
            message.Respond("Not logged in", ResponseStatus.Unauthorized);
            return;
        }

        // The request data is comma separated: zone name, world id, force enter flag and one more value
        var data = message.AsString().Split(',');
        if (data.Length != 4)
        {
            message.Respond(string.Format("Zone not found: WorldId: {0} NameZone: {1}",
                data.Length > 1 ? data[1] : "", data[0]), ResponseStatus.Failed);
            return;
        }

        var zoneName = data[0];
        var idWorld = data[1];
        var isForceEnter = bool.Parse(data[2]);

        if (IsFlledWorld(idWorld))
        {
            if (!isForceEnter)
            {
                message.Respond("World Filled", ResponseStatus.Error);
                return;
            }

            idWorld = GetBlankIdWorld();
        }
        // From a list of all rooms, get a zone server by zone name
        var zoneServer =
            RoomsModule.GetAllRooms().Where(s =>
                    s.Options.Properties[MsfDictKeys.Region] == idWorld)
                .FirstOrDefault(s => s.Options.Properties[ZoneNameKey] == zoneName);

        if (zoneServer == null)
        {
            message.Respond(string.Format("Zone not found: WorldId: {0} NameZone: {1}", idWorld, zoneName), ResponseStatus.Failed);
            return;
        }

        Debug.Log("gameServer "+ zoneServer.Options.Name);
        // This simple method allows us to invoke RoomController method in our new zone server!
        // So we are requesting a special access for this user into server
        // On new server, new RoomController script will invoke a 'RoomAccepptPlayer' method with peer
        // we've passed in this GetAccess method

        zoneServer.GetAccess(user.Peer, (access, error) =>
        {
            if (access == null)
            {
                message.Respond("Failed to get access to the zone: " + error, ResponseStatus.Failed);
                return;
            }

            var sceneName = access.Properties[ZoneNameKey] + "_Client";
            access.SceneName = sceneName;
            
            Debug.Log(message.Peer.Id+ "ZoneAccess: " +access );
            message.Peer.SetProperty(101, access);
            message.Respond(access, ResponseStatus.Success);
            // Once the client receives access, he connects to a given zone and sends RoomJoinRequest with
            // accessToken
        });
    }

    public class WorldPropCodes
    {
        public const int ZoneAccess = 101;
    }
}
