/*
 * Mirror network manager that adds the scene named in the inspector field once the server starts.
 * The connect, disconnect and client-start overrides only forward to the base manager.
 */
using System.Collections;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game
{
    public class CustomNetworkManager : NetworkManager
    {
        [SerializeField]
        [Header("Custom parameters")]
        [Space(5)]
        private string _serverScene;

        private void Awake() {}

        public override void OnStartServer()
        {
            base.OnStartServer();
            // The scene is added after the base server start, and additive mode keeps the scenes
            // already loaded instead of replacing them.
            StartCoroutine(LoadServerScene());
        }

        public override void OnServerConnect(NetworkConnection conn) { base.OnServerConnect(conn); }

        public override void OnServerDisconnect(NetworkConnection conn) { base.OnServerDisconnect(conn); }

        public override void OnStartClient(NetworkClient client) { base.OnStartClient(client); }

        private IEnumerator LoadServerScene()
        {
            SceneManager.LoadScene(_serverScene, LoadSceneMode.Additive);
            yield break;
        }

        private IEnumerator LoadClientScene()
        {
            SceneManager.LoadScene(_serverScene, LoadSceneMode.Additive);
            yield break;
        }
    }
}
