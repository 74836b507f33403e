/*
 * Holds server-side configuration in an asset made from the Custom/ServerSettings menu. It covers
 * prefab paths for players, bots and character server views, movement update rates and range, and
 * the loadable assets list URL and its update delay. It also covers a database send delay, bonus
 * event settings, a loadable server settings id and a data bundle URL. Each value is a private
 * serialized field set in the inspector, and a getter-only property exposes it. Code holding the
 * asset can therefore read these values but not reassign them.
 */
using UnityEngine;

namespace Game
{
    [CreateAssetMenu(menuName = "Custom/ServerSettings", fileName = "ServerSettings_")]
    public class ServerSettings : ScriptableObject
    {
        public string PlayerPrefabPath { get { return _playerPrefabPath; } }
        public float MovementUpdateRate { get { return _movementUpdateRate; } }
        public string CharacterServerViewPrefabPath { get { return _characterServerViewPrefabPath; } }
        public float BotsMovementUpdateRate { get { return _botsMovementUpdateRate; } }
        public string BotPrefabPath { get { return _botPrefabPath; } }
        public float LoadableAssetsUpdateDelay { get { return _loadableAssetsUpdateDelay; } }
        public string LoadableAssetsListUrl { get { return _loadableAssetsListUrl; } }
        public float SendToDataBaseDelay { get { return _sendToDataBaseDelay; } }
        public bool UseLocalScheduleAsset { get { return _useLocalScheduleAsset; } }
        public float MovementUpdateRange { get { return _movementUpdateRange; } }
        public BonusEventsSettings BonusEventsSettings { get { return _bonusEventsSettings; } }
        public int LoadableServerSettingsId { get { return _loadableServerSettingsId; } }
        public string DataBundleUrl { get { return _dataBundleUrl; } }

        /// <summary>
        /// Fields are declared in a different order from the properties above, and the default
        /// inspector lists them in this declaration order.
        /// </summary>
        [SerializeField]
        private string _playerPrefabPath;
        [SerializeField]
        private string _botPrefabPath;
        [SerializeField]
        private float _movementUpdateRate;
        [SerializeField]
        private float _botsMovementUpdateRate;
        [SerializeField]
        private string _characterServerViewPrefabPath;
        [SerializeField]
        private float _loadableAssetsUpdateDelay;
        [SerializeField]
        private string _loadableAssetsListUrl;
        [SerializeField]
        private float _sendToDataBaseDelay;
        [SerializeField]
        private bool _useLocalScheduleAsset;
        [SerializeField]
        private float _movementUpdateRange;
        [SerializeField]
        private BonusEventsSettings _bonusEventsSettings;
        [SerializeField]
        private int _loadableServerSettingsId;
        [SerializeField]
        private string _dataBundleUrl;
    }
}
