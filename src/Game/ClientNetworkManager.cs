/*
 * Boots the client side of a Mirror network session and builds the shared service container that
 * the rest of the client reads from. Start takes the IServices component and switches Unity
 * logging off. OnStartClient then fills the container: it adds each service from its holder object
 * and runs most Init calls only after every service they may look up is registered.
 * OnClientConnect initialises the two services that wait for a live connection and requests a
 * player object. The disconnect and quit handlers raise OnClientDisconnectEvent and stop the
 * client and host.
 */
using System;
using Mirror;
using EVLAVIK;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.SceneManagement;

namespace Game
{
    /// <summary>
    /// Every holder object must carry a component that implements the interface read from it in
    /// OnStartClient.
    /// </summary>
    public class ClientNetworkManager : NetworkManager
    {

        [Space(5), SerializeField, Header("Custom parameters")]
        private GameObject _servicesHolder;
        
        [SerializeField]
        private GameObject _msfHolder;
        
        [SerializeField]
        private GameObject _clientManagerHolder;

        [SerializeField]
        private GameObject _inputManagerHolder;

        [SerializeField]
        private GameObject _clientReceiverHolder;

        [SerializeField]
        private GameObject _clientTransmitterHolder;

        [SerializeField]
        private GameObject _objectsPoolHolder;

        [SerializeField]
        private GameObject _currencyManagerHolder;

        [SerializeField]
        private GameObject _emojiManagerHolder;

        [SerializeField]
        private GameObject _challengesPoolHolder;

        [SerializeField]
        private GameObject _storesManagerHolder;

        [SerializeField]
        private GameObject _checkinsControllerHolder;

        [SerializeField]
        private GameObject _clientChallengeManagerHolder;

        [SerializeField]
        private GameObject _uiGameplayControllerHolder;

        [SerializeField]
        private GameObject _levelObjectsManagerHolder;

        [SerializeField]
        private GameObject _clientBotsManagerManagerHolder;

        [SerializeField]
        private GameObject _tutorialControllerHolder;

        [SerializeField]
        private GameObject _sharesControllerHolder;

        [SerializeField]
        private GameObject _rewardVideoControllerHolder;

        [SerializeField]
        private GameObject _botSettingsPoolHolder;

        [SerializeField]
        private GameObject _clientMissionsManagerHolder;

        [SerializeField]
        private GameObject _resourceLoaderHolder;

        [SerializeField]
        private GameObject _poolManagerHolder;


        [SerializeField]
        private GameObject _indicatorTargetManager;

        [SerializeField]
        private GameObject _bonusManagerHolder;


        [SerializeField]
        private GameObject _teleportManagerControllerHolder;

        [SerializeField]
        private GameObject _gameAnalitycsHolder;
        

        /// <summary>
        /// Taken from _servicesHolder in Start; null until then, and GetServices returns it as is.
        /// </summary>
        IServices _services;

        public delegate void OnInitAllServicesHandler(IServices services);
        /// <summary>
        /// Static, so subscribers need no reference to the manager; raised once the OnStartClient
        /// pass is done.
        /// </summary>
        public static event OnInitAllServicesHandler OnInitAllServices;

        public delegate void OnClientDisconnectHandler();
        /// <summary>
        /// Raised both on a network disconnect and on application quit, so a subscriber may see it
        /// twice when the game closes.
        /// </summary>
        public static event OnClientDisconnectHandler OnClientDisconnectEvent;
        
        void Start()
        {       
            _services = _servicesHolder.GetComponent<IServices>();

            // With the logger disabled, every Debug.Log in these handlers and in ClientReceiver
            // writes nothing.
            Debug.unityLogger.logEnabled = false;

            _msfHolder.SetActive(true);

            if (!_msfHolder.activeSelf)
            {
                StartClient();
            }
        }

        public override void OnStopClient()
        {

        }

        /// <summary>
        /// Runs when Mirror starts the client. The client object exists at this point, which
        /// ClientReceiver.Init needs, because it registers its message handlers on
        /// NetworkManager.singleton.client.
        /// </summary>
        public override void OnStartClient(NetworkClient client)
        {
            base.OnStartClient(client);

            // Keeps the part of the active scene name before the first underscore; for a scene
            // named "Level2_Night" this stores "Level2", and for a name with no underscore it
            // stores the whole name.
            string enterLevel = SceneManager.GetActiveScene().name.Split('_')[0];
            PlayerPrefs.SetString("ENTER_LEVEL", enterLevel);


            // The bonus events manager is registered here but initialised only near the end, after
            // the resource loader.
            _services.AddService<IClientBonusEventsManager>(_bonusManagerHolder.GetComponent<IClientBonusEventsManager>());

            _services.AddService<IClientMissionsManager>(_clientMissionsManagerHolder.GetComponent<IClientMissionsManager>());
            _services.AddService<IPoolManager>(_poolManagerHolder.GetComponent<IPoolManager>());
            _services.GetService<IPoolManager>().Init(_services);

            _services.AddService<ISharesManager>(_sharesControllerHolder.GetComponent<ISharesManager>());
            _services.GetService<ISharesManager>().Init(_services);

            // Analytics is added and initialised only when the container does not hold it yet, so
            // an existing instance is kept and not initialised again.
            if (!_services.HasService<IGameAnalytics>())
            {
                _services.AddService<IGameAnalytics>(_gameAnalitycsHolder.GetComponent<IGameAnalytics>());
                _services.GetService<IGameAnalytics>().Init(_services);
            }

            _services.AddService<IStoreManager>(_storesManagerHolder.GetComponent<IStoreManager>());
            _services.GetService<IStoreManager>().Init(_services);

            _services.AddService<ICurrencyManager>(_currencyManagerHolder.GetComponent<ICurrencyManager>());
            _services.GetService<ICurrencyManager>().Init(_services);

            _services.AddService<IEmojiManager>(_emojiManagerHolder.GetComponent<IEmojiManager>());
            _services.GetService<IEmojiManager>().Init(_services);

            // Everything from here to the teleport and bot settings entries is only registered;
            // the Init calls below start once all of them are in the container, so each Init can
            // fetch the others.
            _services.AddService<IClientManager>(_clientManagerHolder.GetComponent<IClientManager>());
            _services.AddService<IInputManager>(_inputManagerHolder.GetComponent<IInputManager>());
            _services.AddService<IClientReceiver>(_clientReceiverHolder.GetComponent<IClientReceiver>());
            _services.AddService<IClientTransmitter>(_clientTransmitterHolder.GetComponent<IClientTransmitter>());
            _services.AddService<IObjectsPool>(_objectsPoolHolder.GetComponent<IObjectsPool>());
            _services.AddService<IUIGameplayController>(_uiGameplayControllerHolder.GetComponent<IUIGameplayController>());
            _services.AddService<IChallengesPool>(_challengesPoolHolder.GetComponent<IChallengesPool>());
            _services.AddService<ICheckinsController>(_checkinsControllerHolder.GetComponent<ICheckinsController>());
            _services.AddService<IClientChallengeManager>(_clientChallengeManagerHolder.GetComponent<IClientChallengeManager>());
            _services.AddService<ILevelObjectsManager>(_levelObjectsManagerHolder.GetComponent<ILevelObjectsManager>());
            _services.AddService<IClientBotsManager>(_clientBotsManagerManagerHolder.GetComponent<IClientBotsManager>());
            _services.AddService<ITutorialManager>(_tutorialControllerHolder.GetComponent<ITutorialManager>());
            _services.AddService<IRewardVideoManager>(_rewardVideoControllerHolder.GetComponent<IRewardVideoManager>());
            _services.AddService<IIndicatorTargetManager>(_indicatorTargetManager.GetComponent<IIndicatorTargetManager>());

            // The chat manager is constructed directly with the container rather than taken from a
            // scene object.
            _services.AddService<ClientChatManager>(new ClientChatManager(_services));

            _services.AddService<ITeleportManager>(_teleportManagerControllerHolder.GetComponent<ITeleportManager>());

            _services.AddService<IBotSettingsPool>(_botSettingsPoolHolder.GetComponent<IBotSettingsPool>());


            // This Init order matters: ClientReceiver.Init, for example, reads IGameAnalytics,
            // IClientManager and IClientChallengeManager, all registered above.
            _services.GetService<ICheckinsController>().Init(_services);
            _services.GetService<IUIGameplayController>().Init(_services);
            _services.GetService<IClientChallengeManager>().Init(_services);
            _services.GetService<IObjectsPool>().Init();
            _services.GetService<IClientTransmitter>().Init(_services);
            _services.GetService<IClientManager>().Init(_services);
            _services.GetService<IInputManager>().Init(_services);
            _services.GetService<IClientReceiver>().Init(_services);
            _services.GetService<ITutorialManager>().Init(_services);
            _services.GetService<IRewardVideoManager>().Init(_services);
            _services.GetService<IBotSettingsPool>().Init(_services);
            _services.GetService<IClientMissionsManager>().Init(_services);
            _services.GetService<IIndicatorTargetManager>().Init(_services);

            // The resource loader is registered only after the batch above, so the Init calls
            // before this line run while it is not yet in the container.
            _services.AddService<IResourcesLoader>(_resourceLoaderHolder.GetComponent<IResourcesLoader>());
            _services.GetService<IResourcesLoader>().Init(_services);


            _services.GetService<IClientBonusEventsManager>().Init(_services);

            _services.GetService<ITeleportManager>().Init(_services);

            // Fired after every Init in this method, so a subscriber sees all the services that
            // are initialised here.
            OnInitAllServices?.Invoke(_services);

            // The frame rate comes from the client manager's settings, which is why it is set
            // last.
            Application.targetFrameRate = _services.GetService<IClientManager>().GetClientSettings.DefulatFrameRate;
        }


        /// <summary>
        /// The bots manager and level objects manager are initialised here rather than in
        /// OnStartClient, so they start only once a connection exists.
        /// </summary>
        public override void OnClientConnect(NetworkConnection conn)
        {
            _services.GetService<IClientBotsManager>().Init(_services);
             _services.GetService<ILevelObjectsManager>().Init(_services);

            // The device identifier goes with the add-player request as its extra message.
            var characterMessage = new StringMessage(SystemInfo.deviceUniqueIdentifier);
            ClientScene.AddPlayer(conn, characterMessage);
            Debug.Log("add player::" + conn.connectionId);
        }

        public IServices GetServices()
        {
            return _services; 
        }
        /// <summary>
        /// The base handler runs before subscribers are told; then both client and host are
        /// stopped.
        /// </summary>
        public override void OnClientDisconnect(NetworkConnection conn)
        {
            Debug.Log("OnClientDisconnect");
            base.OnClientDisconnect(conn);
            OnClientDisconnectEvent?.Invoke();

            StopClient();
            StopHost();
        }


        /// <summary>
        /// Saves ENTER_LEVEL again from the current scene with the same underscore rule, so the
        /// stored value reflects the scene the game closed in.
        /// </summary>
        private void OnApplicationQuit()
        {
            string enterLevel = SceneManager.GetActiveScene().name.Split('_')[0];  
            PlayerPrefs.SetString("ENTER_LEVEL", enterLevel);

            Debug.Log("OnApplicationQuit");
            OnClientDisconnectEvent?.Invoke();

            // Disconnect is called only when a client object exists; StopClient and StopHost run
            // either way.
            if (client != null)
                client.Disconnect();
            StopClient();
            StopHost();
        }
    }
}
