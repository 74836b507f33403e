/*
 * Acts as the server's composition root: in Unity's Awake it turns off Unity logging, takes the
 * service registry component from one scene object, and registers into it one component fetched by
 * interface from each of the other serialized holder objects. Two services, save/load and chat,
 * are created with new instead of being taken from the scene. Each holder is dereferenced with
 * GetComponent, so every one must be assigned in the Inspector. Unity runs Awake before any Start
 * in the same scene load, so lookups made from Start onward see these services.
 */
using UnityEngine;

namespace Game
{
	public class ServerRoot : MonoBehaviour
    {
        [SerializeField] private GameObject _servicesHolder;
        [SerializeField] private GameObject _serverManagerHolder;
        [SerializeField] private GameObject _serverReceiverHolder;
        [SerializeField] private GameObject _serverTransmitterHolder;
        [SerializeField] private GameObject _currencyManagerHolder;
        [SerializeField] private GameObject _challengeManagerHolder;
        [SerializeField] private GameObject _actionsManagerHolder;
        [SerializeField] private GameObject _challengesPoolHolder;
        [SerializeField] private GameObject _botAnswerManagerHolder;
        [SerializeField] private GameObject _emojiManagerHolder;
        [SerializeField] private GameObject _storesMangerHolder;
        [SerializeField] private GameObject _effectsManagerHolder;
        [SerializeField] private GameObject _botsManagerHolder;
        [SerializeField] private GameObject _scheduleManagerHolder;
        [SerializeField] private GameObject _questManagerHolder;
        [SerializeField] private GameObject _sharesControllerHolder;
        [SerializeField] private GameObject _botSettingsPoolHolder;
        [SerializeField] private GameObject _gameAnalyticsHolder;
        [SerializeField] private GameObject _loadableAssetsManagerHolder;
        [SerializeField] private GameObject _missionsManagerHolder;

        private IServices _services;

        private void Awake()
        {
            // Turning off the global logger silences Debug.Log and its warning and error variants
            // for the whole process, including the Debug.Log calls in the challenge analyzer.
            Debug.unityLogger.logEnabled = false;
            // GetComponent returns null when the holder has no IServices component, and every
            // AddService call below goes through this reference, so this lookup must succeed
            // first.
            _services = _servicesHolder.GetComponent<IServices>();

            // Each service is registered under the interface type inferred from its GetComponent
            // call, so a holder without that component registers null for that type.
            _services.AddService(_sharesControllerHolder.GetComponent<ISharesManager>());
            _services.AddService(_emojiManagerHolder.GetComponent<IEmojiManager>());
            _services.AddService(_storesMangerHolder.GetComponent<IStoreManager>());
            _services.AddService(_serverManagerHolder.GetComponent<IServerManager>());
            _services.AddService(_serverReceiverHolder.GetComponent<IServerReceiver>());
            _services.AddService(_serverTransmitterHolder.GetComponent<IServerTransmitter>());
            _services.AddService(_currencyManagerHolder.GetComponent<ICurrencyManager>());
            _services.AddService(_challengeManagerHolder.GetComponent<IChallengeManager>());
            _services.AddService(_actionsManagerHolder.GetComponent<IPlayerActionsManager>());
            _services.AddService(_challengesPoolHolder.GetComponent<IChallengesPool>());
            _services.AddService(_botAnswerManagerHolder.GetComponent<IBotAnswerManager>());
            _services.AddService(_effectsManagerHolder.GetComponent<IEffectsManager>());
            _services.AddService(_botsManagerHolder.GetComponent<IBotsManager>());
            _services.AddService(_scheduleManagerHolder.GetComponent<IScheduleManager>());
            _services.AddService(_questManagerHolder.GetComponent<IQuestManager>());
            _services.AddService(_botSettingsPoolHolder.GetComponent<IBotSettingsPool>());
            _services.AddService(_gameAnalyticsHolder.GetComponent<IGameAnalytics>());
            // The explicit type argument registers this plain instance under ISaveLoadManager
            // instead of its concrete class; ChatManager at the end is registered the same way
            // under IChatManager.
            _services.AddService<ISaveLoadManager>(new SaveLoadManager());
            _services.AddService(_loadableAssetsManagerHolder.GetComponent<ILoadableAssetsManager>());
            _services.AddService(_missionsManagerHolder.GetComponent<IMissionsManager>());
            _services.AddService<IChatManager>(new ChatManager());
        }
    }
}
