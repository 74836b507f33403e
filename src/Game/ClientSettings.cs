/*
 * Read-only view over client tuning values kept in an asset created from the Custom menu. These
 * cover movement thresholds and speed, remote sync, audio ranges, challenge and resource delays,
 * drag gestures, camera follow speed, frame rate, instantiation range, a loadable settings address
 * and bonus event settings. Each private serialized field has a matching getter, so other code can
 * read the asset but not change it.
 */
using UnityEngine;

namespace Game
{
    [CreateAssetMenu(menuName = "Custom/ClientSettings", fileName = "ClientSettings_")]
    public class ClientSettings : ScriptableObject
    {
        [SerializeField] private string _characterViewPrefabPath = default;
        [Range(0.0f, 1.0f)] [SerializeField] private float _moveThreshold;
        [SerializeField] private float _minThreshold;
        [SerializeField] private float _remoteSyncSpeed;
        [SerializeField] private float _syncCoef;
        [SerializeField] private Vector2 _clientChallengeManagerAudioRange;
        [SerializeField] private Vector2 _sendEmojiSfxAudioRange;
        [SerializeField] private bool _skipTutorial;
        [SerializeField] private float _challengeWindowDelay;
        [SerializeField] private float _challengeWindowShortDelay;
        [SerializeField] private float _stackResourcesDelay;

        [Header("Local player settings")]
        [SerializeField] private float _moveSpeed;

        /// <summary>
        /// Field initialisers such as this one only seed new assets; values saved in an existing
        /// asset take precedence.
        /// </summary>
        [Header("Inventory drag settings")] [SerializeField]
        private float _minDragDuration = 0.05f;

        [SerializeField] private float _minDragLength = 5f;
        [SerializeField] private float _minAngleDeviation = 5f;

        /// <summary>
        /// CharacterView multiplies this by Time.deltaTime to get its per-frame lerp factor, so 3
        /// closes about 5% of the remaining gap per frame at 60 fps.
        /// </summary>
        [Header("Camera lerp speed")] [SerializeField]
        private float _cameraSpeed = 3f;
        [SerializeField] private int _defulatFrameRate = 30;
        [SerializeField] private float _instantiationRange = 20f;
        
        [SerializeField] private string _loadableSettingsUrl;
        [SerializeField] private BonusEventsSettings _bonusEventsSettings;

        #region API

        public string CharacterViewPrefabPath => _characterViewPrefabPath;
        public float MoveThreshold => _moveThreshold;
        public float MinThreshold => _minThreshold;
        public float RemoteSyncSpeed => _remoteSyncSpeed;
        public float SyncCoef => _syncCoef;
        public float MoveSpeed => _moveSpeed;
        public float CameraSpeed => _cameraSpeed;
        public float ChallengeWindowDelay => _challengeWindowDelay;
        public float ChallengeWindowShortDelay => _challengeWindowShortDelay;
        public float StackResourcesDelay => _stackResourcesDelay;

        public float MinDragDuration => _minDragDuration;
        public float MinDragLength => _minDragLength;
        public float MinAngleDeviation => _minAngleDeviation;

        public Vector2 ClientChallengeManagerAudioRange => _clientChallengeManagerAudioRange;
        public Vector2 SendEmojiSfxAudioRange => _sendEmojiSfxAudioRange;
        public int DefulatFrameRate => _defulatFrameRate;
        public float InstantiationRange => _instantiationRange;

        public string LoadableSettingsUrl => _loadableSettingsUrl;
        public bool SkipTutorial => _skipTutorial;
        public BonusEventsSettings BonusEventsSettings => _bonusEventsSettings;

        #endregion
    }
}
