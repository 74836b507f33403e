/*
 * Client-side registry of networked characters, player profiles and action objects, plus the view
 * side of emoji and resource pickups. Init must run first: it fetches services, builds the
 * dictionaries and spawn-point list, starts the resource coroutine and caches the main camera.
 * Emoji calls look up sender and receiver, skip effects too far from the camera, and keep one live
 * smile per receiver or object. Resource gains are queued per character by ShowAddResources and
 * shown in batches by the AddResourcePool coroutine. Update caches the frame delta, and ServerTime
 * returns the last value given to SetServerTime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Mirror;

namespace Game
{
    public class ClientManager : MonoBehaviour, IClientManager
    {

        #region STARTUP

        /// <summary>
        /// Position for the tutorial start; when left unset, GetStartTutorialSpawnPoint falls back
        /// to the world origin.
        /// </summary>
        [SerializeField] private Transform _startTutorialSpawnPoint;
        /// <summary>
        /// Parent whose descendants become the random spawn points; the parent itself is excluded
        /// in Init.
        /// </summary>
        [SerializeField] private Transform _spawnPointsHolder;

        [SerializeField] private ClientSettings _clientSettings;
        [SerializeField] private CommonSettings _commonSettings;

        [SerializeField] private CharacterCustomizeUIController _localDressingRoom;

        private IServices _services;

        #endregion

        #region DATA

        /// <summary>
        /// Net id of this client's player, set from outside, compared against senders and receivers
        /// to decide on notifications and analytics.
        /// </summary>
        private uint _localPlayerNetId;

        /// <summary>
        /// Characters by net id, filled by GetCharacters; null until Init.
        /// </summary>
        private Dictionary<uint, ICharacter> _characters;
        /// <summary>
        /// Built when the object is created, unlike the other dictionaries, so ActionObjects can be
        /// read even before Init.
        /// </summary>
        private readonly Dictionary<int, IClientActionObject> _actionObjects = new Dictionary<int, IClientActionObject>();

        /// <summary>
        /// Latest smile shown per key (receiver net id hash or level object id), so a new smile can
        /// destroy the previous one.
        /// </summary>
        private Dictionary<int, ISendSmileController> _prevSmiles;

        private Dictionary<uint, IPlayerProfile> _playerProfiles;

        /// <summary>
        /// Created in Init and only exposed through NetObjectEventReceivers; nothing in this class
        /// adds entries.
        /// </summary>
        private Dictionary<uint, INetObjectEventReceiver> _netObjectEventReceivers;

        #endregion

        #region CONNECTIONS

        private IObjectsPool _pool;
        private IChallengesPool _challengesPool;
        private ILevelObjectsManager _levelObjectsManager;
        private ISoundManager _soundManager;
        private ICurrencyManager _currencyManager;

        private IPoolManager _poolManager;

        #endregion

        #region SERVICE_DATA

        private Transform _mainCameraTransform;

        private Transform[] _spawnPoints;

        /// <summary>
        /// Queued currency per character net id, filled by ShowAddResources and drained by
        /// AddResourcePool.
        /// </summary>
        private Dictionary<uint, ICurrencySet> _resourcesToAdd;
        private float _deltaTime;
        private double _serverTime;

        #endregion

        #region INITIALIZE

        /// <summary>
        /// Needs an active GameObject for StartCoroutine and a camera tagged MainCamera, since
        /// Camera.main.transform is read at the end.
        /// </summary>
        public void Init(IServices services)
        {
            _services = services;

            _pool = services.GetService<IObjectsPool>();
            _levelObjectsManager = services.GetService<ILevelObjectsManager>();
            _soundManager = services.GetService<ISoundManager>();
            _currencyManager = services.GetService<ICurrencyManager>();
            _poolManager = services.GetService<IPoolManager>();

            _characters = new Dictionary<uint, ICharacter>();
            _prevSmiles = new Dictionary<int, ISendSmileController>();
            _playerProfiles = new Dictionary<uint, IPlayerProfile>();
            _netObjectEventReceivers = new Dictionary<uint, INetObjectEventReceiver>();
            _challengesPool = _services.GetService<IChallengesPool>();
            _challengesPool.Init();

            // GetComponentsInChildren also returns the holder's own Transform, so it is removed
            // below; the HashSet drops any duplicates.
            HashSet<Transform> spawnPoints = new HashSet<Transform>(_spawnPointsHolder.GetComponentsInChildren<Transform>());
            spawnPoints.Remove(_spawnPointsHolder);

            _spawnPoints = spawnPoints.ToArray();

            _resourcesToAdd = new Dictionary<uint, ICurrencySet>();

            // Starts the loop that shows queued resource gains.
            StartCoroutine(AddResourcePool());

            _mainCameraTransform = Camera.main.transform;
        }

        #endregion

        #region CHARACTERS

        public CharacterCustomizeUIController LocalDressingRoom => _localDressingRoom;

        /// <summary>
        /// Needs at least one child spawn point: with an empty array Random.Range(0, 0) returns 0
        /// and the index is out of range. The upper bound is exclusive for ints, so every point can
        /// be picked.
        /// </summary>
        public Vector3 GetRandowmSpawnPoint => _spawnPoints[UnityEngine.Random.Range(0, _spawnPoints.Length)].position;
        
        public Vector3 GetStartTutorialSpawnPoint => _startTutorialSpawnPoint != null ? _startTutorialSpawnPoint.position : Vector3.zero;

        public Dictionary<uint, INetObjectEventReceiver> NetObjectEventReceivers => _netObjectEventReceivers;

        public void LinkPlayerProfile(uint player, IPlayerProfile profile)
        {
            // Dictionary.Add throws if a profile is already linked to this player.
            _playerProfiles.Add(player, profile);
        }

        public IPlayerProfile GetPlayerProfile(uint player)
        {
            // Returns null for an unknown player rather than throwing.
            _playerProfiles.TryGetValue(player, out IPlayerProfile result);

            return result;
        }

        public void RemovePlayerProfile(uint player)
        {
            _playerProfiles.Remove(player);
        }

        public uint LocalPlayerNetId
        {
            get => _localPlayerNetId;
            set => _localPlayerNetId = value;
        }

        public Dictionary<uint, ICharacter> Characters => _characters;

        public Dictionary<int, IClientActionObject> ActionObjects => _actionObjects;

        public float DeltaTime => _deltaTime;

        /// <summary>
        /// Scans Mirror's table of spawned identities and adds only objects that carry an
        /// ICharacter and are not yet known, so each character is initialised once and repeated
        /// calls are harmless. Entries are never removed here.
        /// </summary>
        public void GetCharacters()
        {
            foreach (var kvp in NetworkIdentity.spawned)
            {
                var character = kvp.Value.GetComponent<ICharacter>();
                if (character != null && !_characters.ContainsKey(kvp.Key))
                {
                    _characters.Add(kvp.Key, character);
                    character.Init(_services);
                }
            }
        }

        #endregion

        #region EMOJI

        public void ShowSmileSended(uint sender, uint receiver, int smileId)
        {
            _characters.TryGetValue(sender, out ICharacter senderCharacter);
            _characters.TryGetValue(receiver, out ICharacter receiverСharacter);

            // The sender needs a live transform because the sound is played at its position. The
            // receiver needs a live transform because its position is read just below.
            if (senderCharacter != null && senderCharacter.CharacterTransform != null && receiverСharacter != null && receiverСharacter.CharacterTransform != null)
            {

                // Vector2.Distance drops z, so the range is measured in the x/y plane; e.g.
                // receiver (10, 0, 5) and camera (0, 0, -10) give 10, shown only if
                // InstantiationRange is at least 10.
                if (Vector2.Distance(receiverСharacter.CharacterTransform.position, _mainCameraTransform.position) > _clientSettings.InstantiationRange)
                {
                    return;
                }

                _soundManager.Play2DSound(senderCharacter.CharacterTransform.position, Sounds.like_move, _clientSettings.SendEmojiSfxAudioRange, 0f);

                // Smiles come from the pool manager; an empty reference means nothing is shown,
                // and nothing is recorded in _prevSmiles.
                var smilePool = _poolManager.GetOrInstantiate(PoolObjectTypes.Smile);
                if (smilePool.ObjectRef == null)
                {
                    return;
                }

                var smile = smilePool.ObjectRef.GetComponent<ISendSmileController>();
                smilePool.Activate();
                smile.InitForCharacter(smileId, sender, receiver, _services);
                smile.PlayForCharacter();
                // For a uint, GetHashCode is the same bits as an int, so the key matches the
                // receiver's net id.
                ProcessOldSmiles(receiver.GetHashCode(), smile);

                // Analytics count only emoji received by the local player, while the notification
                // below fires when the local player is either side.
                if (receiver == _localPlayerNetId)
                {
                    _services.GetService<IGameAnalytics>().ContentReceiveEmoji(smileId);
                }
                if (sender == _localPlayerNetId || receiver == _localPlayerNetId)
                {
                    NotificationManager.Instance.ShowSendSmile(senderCharacter.Name, receiverСharacter.Name, smileId);
                }
            }
        }

        /// <summary>
        /// Shows a smile a level object sends to a character, positioned by the object's smile
        /// pivot; the distance check mirrors ShowSmileSended.
        /// </summary>
        public void ShowSmileSendedNonPlayer(int objectId, uint receiver, int smileId)
        {
            _characters.TryGetValue(receiver, out ICharacter receiverСharacter);
            var levelObject = _levelObjectsManager.GetLevelObject(objectId);
            if (receiverСharacter != null && levelObject != null)
            {

                if (Vector2.Distance(levelObject.GetSmilePivot.position, _mainCameraTransform.position) > _clientSettings.InstantiationRange)
                {
                    return;
                }

                var smilePool = _poolManager.GetOrInstantiate(PoolObjectTypes.Smile);
                var smile = smilePool.ObjectRef.GetComponent<ISendSmileController>();
                smilePool.Activate();
                smile.InitForNonCharacter(smileId, receiver, objectId, _services);
                smile.PlayForNonCharacterSender();
                ProcessOldSmiles(objectId, smile);
            }
        }

        /// <summary>
        /// Same argument order as ShowSmileSendedNonPlayer(int, uint, int), which overload
        /// resolution picks from the int object id and uint receiver.
        /// </summary>
        public void SendLocalSmile(int smileId, int objectId, uint receiver)
        {
            ShowSmileSendedNonPlayer(objectId, receiver, smileId);
        }

        /// <summary>
        /// Notifies the level object first, then picks the (uint, int, int) overload that shows a
        /// character sending to an object.
        /// </summary>
        public void SendLocalSmile(int smileId, uint sender, int objectId)
        {
            _levelObjectsManager.GetLevelObject(objectId).ReceiveSmile(smileId);
            ShowSmileSendedNonPlayer(sender, objectId, smileId);
        }

        /// <summary>
        /// Keeps at most one smile per key: an existing one is destroyed and replaced, otherwise
        /// the new one is added.
        /// </summary>
        private void ProcessOldSmiles(int receiver, ISendSmileController smile)
        {
            _prevSmiles.TryGetValue(receiver, out var oldSmile);
            if (oldSmile != null)
            {
                oldSmile.Destroy();
                _prevSmiles[receiver] = smile;
            }
            else
            {
                _prevSmiles.Add(receiver, smile);
            }
        }

        public void ShowSmileSendedNonPlayer(uint sender, int objectId, int smileId)
        {
            ICharacter senderCharacter = null;
            _characters.TryGetValue(sender, out senderCharacter);
            var levelObject = _levelObjectsManager.GetLevelObject(objectId);
            if (senderCharacter != null && levelObject != null)
            {
                // Unlike the other paths this instantiates a copy of the pool's prefab instead of
                // taking a pooled instance.
                var smile = UnityEngine.Object.Instantiate(_pool.GetObject(PoolObjectTypes.Smile)).GetComponent<ISendSmileController>();
                smile.InitForNonCharacter(smileId, sender, objectId, _services);
                smile.PlayForNonCharacter();
                ProcessOldSmiles(objectId, smile);
            }
        }

        #endregion

        #region ADD_RESOURCES

        /// <summary>
        /// Walks the ids from last to first and merges the resource into each character's pending
        /// set, creating the set on first use. Only the local player gets an immediate
        /// notification; the visual effect waits for AddResourcePool.
        /// </summary>
        public void ShowAddResources(uint[] charNetIds, GameResource gameResource)
        {
            int i = charNetIds.Length;
            while(--i > -1)
            {
                _resourcesToAdd.TryGetValue(charNetIds[i], out var currencySet);
                if(currencySet != null)
                {
                    _resourcesToAdd[charNetIds[i]].AddCurrency(gameResource as CurrencyResource);
                }
                else
                {
                    _resourcesToAdd.Add(charNetIds[i], new CurrencySet(new[] { gameResource as CurrencyResource }));
                }
                if(charNetIds[i] == _localPlayerNetId)
                {
                    NotificationManager.Instance.ShowResources(gameResource);
                }
            }
        }

        IEnumerator AddResourcePool()
        {
            // The WaitForSeconds is built once, so a later change to StackResourcesDelay does not
            // affect the running loop.
            var delaySec = new WaitForSeconds(_clientSettings.StackResourcesDelay);
            while(true)
            {
                yield return delaySec;
                foreach(var kvp in _resourcesToAdd)
                {
                    // A pooled effect is shown only when the set yields a resource; it is placed
                    // at the character's top pivot and plays the coin sound with a 4 to 8 range.
                    if(kvp.Value.TryExtractCurrencyResource(out CurrencyResource resource))
                    {
                        var poolObj = _poolManager.GetOrInstantiate(PoolObjectTypes.AddResource);
                        poolObj.Activate();
                        // A net id with no known character still activates the pooled object but
                        // gets no position, setup or sound.
                        if (_characters.TryGetValue(kvp.Key, out var character))
                        {
                            var charView = character.CharacterView;
                            poolObj.ObjectTransform.position = charView.GetTopPivot.position;
                            var addResourceController = poolObj.ObjectRef.GetComponent<IAddResourceController>();
                            addResourceController.Init(_currencyManager);
                            addResourceController.Play(resource, charView.GetTopPivot);
                            _soundManager.Play2DSound(character.CharacterTransform.position, Sounds.coin_add, new Vector2(4, 8));
                        }
                    }
                }
            }
        }
        #endregion

        #region SETTINGS

        public ClientSettings GetClientSettings => _clientSettings;
        public CommonSettings GetCommonSettings => _commonSettings;

        private void Update()
        {
            // Cached each frame so callers without access to Time can read DeltaTime.
            _deltaTime = Time.deltaTime;
        }
        #endregion

        #region SERVER_TIME

        public void SetServerTime(double serverTime)
        {
            _serverTime = serverTime;
        }

        public double ServerTime => _serverTime;

        #endregion
    }
}
