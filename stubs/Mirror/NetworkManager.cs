// Stand-in for Mirror's NetworkManager: starts and stops the NetworkServer (on networkPort) and the
// NetworkClient (to networkAddress:networkPort) and calls the overridable callbacks in Mirror's order.
// Server: OnStartServer, then per client OnServerConnect, OnServerAddPlayer (when the client calls
// ClientScene.AddPlayer) and OnServerDisconnect (whose base destroys the player object). Client:
// OnStartClient, OnClientConnect, OnClientDisconnect (whose base stops the client), OnStopClient.
using System.Collections.Generic;
using UnityEngine;

namespace Mirror
{
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;

        public NetworkClient client;

        public int maxConnections = 4;

        public string networkAddress = "127.0.0.1";

        public int networkPort = 7777;

        /// <summary>The prefabs a client can spawn, found by their name (the asset id).</summary>
        public List<GameObject> spawnPrefabs = new List<GameObject>();

        public virtual void Awake() => singleton = this;

        public bool StartServer()
        {
            if (!NetworkServer.Listen(networkPort, maxConnections))
                return false;
            NetworkServer.onConnect = OnServerConnect;
            NetworkServer.onDisconnect = OnServerDisconnect;
            NetworkServer.onAddPlayer = OnServerAddPlayer;
            OnStartServer();
            NetworkServer.SpawnSceneObjects();
            return true;
        }

        public NetworkClient StartClient()
        {
            foreach (GameObject prefab in spawnPrefabs)
                ClientScene.RegisterPrefab(prefab);
            client = new NetworkClient { onConnect = OnClientConnect, onDisconnect = OnClientDisconnect };
            client.Connect(networkAddress, networkPort);
            OnStartClient(client);
            return client;
        }

        public void StopServer()
        {
            NetworkServer.Shutdown();
        }

        public void StopClient()
        {
            OnStopClient();
            client?.Disconnect();
            client = null;
        }

        public void StopHost()
        {
            StopServer();
            StopClient();
        }

        public virtual void OnStartServer()
        {
        }

        public virtual void OnServerConnect(NetworkConnection conn)
        {
        }

        public virtual void OnServerAddPlayer(NetworkConnection conn, NetworkMessage extraMessage)
        {
        }

        /// <summary>Mirror calls this when a client removes its player; the base destroys the object.</summary>
        public virtual void OnServerRemovePlayer(NetworkConnection conn, NetworkIdentity player)
        {
            if (player.gameObject != null)
                Destroy(player.gameObject);
        }

        public virtual void OnServerDisconnect(NetworkConnection conn)
        {
            NetworkServer.DestroyPlayerForConnection(conn);
        }

        public virtual void OnStartClient(NetworkClient client)
        {
        }

        public virtual void OnClientConnect(NetworkConnection conn)
        {
            ClientScene.AddPlayer(conn, null);
        }

        public virtual void OnClientDisconnect(NetworkConnection conn)
        {
            StopClient();
        }

        public virtual void OnStopClient()
        {
        }
    }
}
