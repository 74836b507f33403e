// Stand-in for the MSF demo's Mirror room scripts (global namespace): UnetGameRoom on the zone server
// (starts Mirror's server, registers the room with the master, gives access tokens, takes a client's
// token over Mirror and has the master confirm it, then raises PlayerJoined), UnetMsfPlayer, and
// UnetRoomConnector on the client (takes the zone access the master holds for it, loads the zone's
// scene and connects Mirror's client to the room with the token).
using System;
using System.Collections;
using System.Collections.Generic;
using Barebones.MasterServer;
using Barebones.Networking;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UnetMsfPlayer
{
    public UnetMsfPlayer(NetworkConnection connection, PeerAccountInfoPacket accountInfo)
    {
        Connection = connection;
        AccountInfo = accountInfo;
    }

    public NetworkConnection Connection { get; }

    public PeerAccountInfoPacket AccountInfo { get; set; }

    public string Username => AccountInfo.Username;

    public override string ToString() => Username;
}

public class UnetGameRoom : NetworkBehaviour
{
    /// <summary>The Mirror message in which a client shows its access token (a StringMessage).</summary>
    internal const short AccessTokenMsgId = 40;

    /// <summary>The room's name; -msfRoomName overrides it.</summary>
    public string Name = "";

    /// <summary>The world the room belongs to; -msfRegion overrides it.</summary>
    public string Region = "";

    /// <summary>The address clients connect to; -msfRoomIp overrides it.</summary>
    public string RoomIp = "127.0.0.1";

    /// <summary>The master's address; -msfMasterIp and -msfMasterPort override them.</summary>
    public string MasterIp = "127.0.0.1";

    public int MasterPort = 5000;

    /// <summary>The players in the room by their Mirror connection id.</summary>
    protected readonly Dictionary<int, UnetMsfPlayer> Players = new Dictionary<int, UnetMsfPlayer>();

    private RoomOptions _options;
    private int _roomId = -1;

    public event Action<UnetMsfPlayer> PlayerJoined;

    public event Action<UnetMsfPlayer> PlayerLeft;

    /// <summary>Starts Mirror's server (on -msfRoomPort when given) unless it runs already; the manager's OnStartServer then calls Init.</summary>
    private void Start()
    {
        if (NetworkServer.active)
            return;
        if (Msf.Args.IsProvided(Msf.Args.Names.RoomPort))
            NetworkManager.singleton.networkPort = Msf.Args.RoomPort;
        NetworkManager.singleton.StartServer();
    }

    /// <summary>Takes the MSF arguments, connects to the master and registers the room there.</summary>
    public void Init()
    {
        MsfArgs args = Msf.Args;
        Name = args.RoomName ?? Name;
        Region = args.Region ?? Region;
        RoomIp = args.RoomIp ?? RoomIp;
        MasterIp = args.MasterIp ?? MasterIp;
        MasterPort = args.IsProvided(args.Names.MasterPort) ? args.MasterPort : MasterPort;

        NetworkServer.RegisterHandler(AccessTokenMsgId, OnAccessToken);
        Msf.Connection.SetHandler(MsfOpCodes.ProvideRoomAccessCheck, OnProvideRoomAccess);
        StartCoroutine(RegisterRoom());
    }

    protected virtual RoomOptions CreateOptions() => new RoomOptions
    {
        Name = Name,
        RoomIp = RoomIp,
        RoomPort = NetworkManager.singleton.networkPort,
        SpawnId = Msf.Args.SpawnId,
        Properties = new Dictionary<string, string> { { MsfDictKeys.Region, Region }, { MsfDictKeys.RoomName, Name } }
    };

    private IEnumerator RegisterRoom()
    {
        IClientSocket connection = Msf.Connection;
        while (!connection.IsConnected)
        {
            connection.Connect(MasterIp, MasterPort);
            yield return new WaitForSeconds(0.5f);
        }
        _options = CreateOptions();
        connection.SendMessage(MsfOpCodes.RegisterRoom, _options, (status, response) =>
        {
            if (status != ResponseStatus.Success)
            {
                Logs.Error("Failed to register the room: " + response.AsString("Unknown error"));
                return;
            }
            _roomId = response.AsInt();
            Logs.Info("Room " + Name + " registered with the master, id " + _roomId);
        });
    }

    /// <summary>The master asks for a player's access: a new token, the room's address and its properties with the request's.</summary>
    private void OnProvideRoomAccess(IIncommingMessage message)
    {
        var request = message.Deserialize(new PeerAccountInfoPacket());
        var properties = new Dictionary<string, string>(_options.Properties);
        foreach (KeyValuePair<string, string> pair in request.Properties)
            properties[pair.Key] = pair.Value;
        message.Respond(new RoomAccessPacket
        {
            RoomId = _roomId,
            Token = Guid.NewGuid().ToString("N"),
            RoomIp = _options.RoomIp,
            RoomPort = _options.RoomPort,
            SceneName = SceneManager.GetActiveScene().name,
            Properties = properties
        }, ResponseStatus.Success);
    }

    /// <summary>A client shows its token: the master confirms it and names the player, or the client is sent away.</summary>
    private void OnAccessToken(NetworkMessage netMsg)
    {
        NetworkConnection connection = netMsg.conn;
        var request = new RoomPlayerPacket { RoomId = _roomId, Token = netMsg.ReadMessage<StringMessage>().value };
        Msf.Connection.SendMessage(MsfOpCodes.ValidateRoomAccess, request, (status, response) =>
        {
            if (status != ResponseStatus.Success)
            {
                Logs.Warn("Room access refused: " + response.AsString("Unknown error"));
                connection.Disconnect();
                return;
            }
            var player = new UnetMsfPlayer(connection, response.Deserialize(new PeerAccountInfoPacket()));
            if (!NetworkServer.connections.ContainsKey(connection.connectionId))
            {
                SendPlayerLeft(player);
                return;
            }
            Players[connection.connectionId] = player;
            PlayerJoined?.Invoke(player);
        });
    }

    public void ClientDisconnected(NetworkConnection connection)
    {
        if (!Players.Remove(connection.connectionId, out UnetMsfPlayer player))
            return;
        SendPlayerLeft(player);
        PlayerLeft?.Invoke(player);
    }

    private void SendPlayerLeft(UnetMsfPlayer player)
    {
        Msf.Connection.SendMessage(MessageHelper.Create(MsfOpCodes.PlayerLeftRoom, new RoomPlayerPacket { RoomId = _roomId, PeerId = player.AccountInfo.PeerId }));
    }
}

public class UnetRoomConnector : MonoBehaviour
{
    /// <summary>Set before leaving a zone on purpose, so the disconnect is not taken for a move to another zone.</summary>
    public static bool EXIT_TO_MENU;

    /// <summary>The master's op code that hands over the zone access it holds for this client (GameModule.HandleGetZoneAccess).</summary>
    private const short GetZoneAccessOpCode = 102;

    /// <summary>Access taken in one scene for the zone scene it loads.</summary>
    private static RoomAccessPacket _pendingAccess;

    /// <summary>The client of the zone joined last: a scene loaded while still in a zone (a reset) leaves it connected until the next zone is joined.</summary>
    private static NetworkClient _client;

    private void Start()
    {
        if (_pendingAccess != null && _pendingAccess.SceneName == SceneManager.GetActiveScene().name)
            Connect(_pendingAccess);
        else
            RequestAccess(this);
    }

    /// <summary>Takes the access from the master; the connector connects at once when the zone is its own scene, else the zone's scene is loaded first.</summary>
    private static void RequestAccess(UnetRoomConnector connector)
    {
        Msf.Connection.SendMessage(MessageHelper.Create(GetZoneAccessOpCode), (status, response) =>
        {
            if (status != ResponseStatus.Success)
            {
                Logs.Error("No zone access: " + response.AsString("Unknown error"));
                return;
            }
            var access = response.Deserialize(new RoomAccessPacket());
            _pendingAccess = access;
            if (connector != null && access.SceneName == SceneManager.GetActiveScene().name)
                connector.Connect(access);
            else
                SceneManager.LoadScene(access.SceneName);
        });
    }

    private void Connect(RoomAccessPacket access)
    {
        _pendingAccess = null;
        EXIT_TO_MENU = false;
        NetworkManager manager = NetworkManager.singleton;
        manager.networkAddress = access.RoomIp;
        manager.networkPort = access.RoomPort;
        _client?.Disconnect();
        _client = manager.StartClient();
        StartCoroutine(ShowToken(_client, access.Token));
    }

    /// <summary>Shows the token once connected; after a disconnect that was not a way out, asks the master for the next zone (a teleport).</summary>
    private IEnumerator ShowToken(NetworkClient client, string token)
    {
        while (!client.isConnected)
        {
            if (NetworkManager.singleton == null || NetworkManager.singleton.client != client)
            {
                Logs.Error("Could not connect to the zone");
                yield break;
            }
            yield return null;
        }
        client.Send(UnetGameRoom.AccessTokenMsgId, new StringMessage(token));
        while (client.isConnected)
            yield return null;
        if (!EXIT_TO_MENU)
            RequestAccess(null);
    }
}
