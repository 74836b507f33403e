using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Game
{
    /// <summary>
    /// Networked bot, the component of the bot prefab. BotsManager sets it up on the server, where
    /// it walks one of the bots manager's paths, takes damage from the emoji of its damage
    /// settings and credits the player whose emoji defeats it. A client sets it up from the data
    /// the server sends and follows the positions the server broadcasts.
    /// </summary>
    public class NewBot : Character, INewBot, IBotServerController, IBotClientController, IBotDamageMod,
        IBotMovementController
    {
        private const float MinDistanceToNode = 0.5f;

        private BotSettings _botSettings;
        private bool _isPrepared;
        private int _likes;
        private int _health;
        private bool _isDefeated;
        private int _headId;
        private int _bodyId;
        private int _legsId;
        private int _vehicleId;
        private Dictionary<int, int> _damageSmiles;
        private IServerManager _serverManager;
        private IPath _path;
        private int _currentNode;
        private float _walkTimer;
        private float _nextWaitDelay;
        private float _waitTimer;

        public event Action<int> OnLikesCountChange;
        public event Action<int> OnHealthChange;
        public event Action OnSetup;
        public event Action OnDie;

        public NewBot() : base(NetworkObjectTypes.Bot)
        {
        }

        /// <summary>
        /// On a client this is called by ClientManager once the bot is spawned there; the bots
        /// manager then asks the server for the bot's data.
        /// </summary>
        public override void Init(IServices services)
        {
            base.Init(services);
            if (isClient)
            {
                services.GetService<IClientBotsManager>().AddBot(this, netId);
            }
        }

        public IBotServerController BotServerController => isServer ? this : null;

        public IBotClientController BotClientController => isClient ? this : null;

        IBotDamageMod IBotServerController.SmileMod => this;

        IBotMovementController IBotServerController.MovementController => this;

        public bool IsPrepared => _isPrepared;

        public BotSettings GetBotSettings => _botSettings;

        public int Likes
        {
            get => _likes;
            set
            {
                _likes = value;
                OnLikesCountChange?.Invoke(_likes);
            }
        }

        public int Health => _health;

        public int BodyId { get => _bodyId; set => _bodyId = value; }
        public int HeadId { get => _headId; set => _headId = value; }
        public int LegsId { get => _legsId; set => _legsId = value; }
        public int VehicleId { get => _vehicleId; set => _vehicleId = value; }

        Vector3 INewBot.TargetPosition => _targetPosition;

        event Action<int> IBotDamageMod.OnHealthChanged
        {
            add => OnHealthChange += value;
            remove => OnHealthChange -= value;
        }

        public void Setup(BotSettings botSettings, bool isServer)
        {
            _botSettings = botSettings;
            if (isServer)
            {
                SetupServer();
            }
            else
            {
                ExtractCharacterView();
            }
            _isPrepared = true;
            OnSetup?.Invoke();
        }

        /// <summary>
        /// Picks the bot's items, health and path from its settings, as LocalBot does for level
        /// bots; each item list needs at least one entry.
        /// </summary>
        private void SetupServer()
        {
            _serverManager = Services.GetService<IServerManager>();
            SetName(_botSettings.DefinedName);
            _headId = _botSettings.HeadItem[Random.Range(0, _botSettings.HeadItem.Length)].uniqueId;
            _bodyId = _botSettings.BodyItem[Random.Range(0, _botSettings.BodyItem.Length)].uniqueId;
            _legsId = _botSettings.LegsItem[Random.Range(0, _botSettings.LegsItem.Length)].uniqueId;
            _vehicleId = _botSettings.VehicleItem[Random.Range(0, _botSettings.VehicleItem.Length)].uniqueId;

            var damageSettings = _botSettings.DamageSettings;
            if (damageSettings != null)
            {
                // ToDictionary throws if two damage entries share an emoji.
                _damageSmiles = damageSettings.DamageEmojies.ToDictionary(x => x.Emoji.Id, x => x.Damage);
                _health = Random.Range(damageSettings.Health.x, damageSettings.Health.y);
            }

            var movementSettings = _botSettings.MovementSettings;
            if (movementSettings != null)
            {
                Speed = Random.Range(movementSettings.Speed.x, movementSettings.Speed.y);
                var pathId = movementSettings.Path[Random.Range(0, movementSettings.Path.Length)];
                _path = Services.GetService<IBotsManager>().GetPath(pathId);
                _currentNode = _path.GetNearestNode(transform.position);
                transform.position = _path.GetNodePosition(_currentNode);
                _nextWaitDelay = Random.Range(movementSettings.WalkDuration.x, movementSettings.WalkDuration.y);
                StartCoroutine(ReportPosition());
            }
        }

        /// <summary>
        /// Takes the view from the prefab's children and shows the bot on it.
        /// </summary>
        public void ExtractCharacterView()
        {
            _characterView = GetComponentInChildren<ICharacterView>();
            if (_characterView == null)
            {
                return;
            }
            _characterView.Init(Services, this);
            _characterView.SetName(_name);
            _characterView.SetLikes(_likes);
            var customizeController = _characterView.GetCustomizeController();
            customizeController.SetHead(_headId);
            customizeController.SetBody(_bodyId);
            customizeController.SetLegs(_legsId);
            customizeController.SetVehicle(_vehicleId);
        }

        public BotDataMessage.BotData GetMessageData => new BotDataMessage.BotData
        {
            Name = _name,
            LikesCount = _likes,
            HeadId = _headId,
            BodyId = _bodyId,
            LegsId = _legsId,
            VehicleId = _vehicleId,
            IsBoss = _damageSmiles != null,
            TopInfoShift = _botSettings.ViewSettings.TopInfoShift.y,
            SettingsId = _botSettings.UniqueId,
            Health = _health,
            Position = transform.position,
            Speed = Speed
        };

        public void ApplyData(BotDataMessage.BotData msgData)
        {
            SetName(msgData.Name);
            Likes = msgData.LikesCount;
            _headId = msgData.HeadId;
            _bodyId = msgData.BodyId;
            _legsId = msgData.LegsId;
            _vehicleId = msgData.VehicleId;
            _health = msgData.Health;
            Speed = msgData.Speed;
            ((ICharacter)this).TeleportTo(msgData.Position);
        }

        /// <summary>
        /// Only emoji listed in the damage settings hurt, each by its damage. The player whose
        /// emoji brings health to zero or below gets a DestroyBot action; a defeated bot takes no
        /// more damage and stops walking.
        /// </summary>
        void IBotDamageMod.ProcessSmile(int smileId, uint senderNetId)
        {
            if (_isDefeated || _damageSmiles == null || !_damageSmiles.TryGetValue(smileId, out var damage))
            {
                return;
            }
            _health -= damage;
            if (_health <= 0)
            {
                _isDefeated = true;
                OnDie?.Invoke();
                StartCoroutine(DestroyWithDelay());
                if (_serverManager.Players.TryGetValue(senderNetId, out var player))
                {
                    var action = new PlayerActionDestroyBot
                    {
                        BotId = _botSettings.UniqueId, LastDamageSmile = smileId, Count = 1
                    };
                    Services.GetService<IPlayerActionsManager>().AddPlayerAction(action, player);
                }
            }
            OnHealthChange?.Invoke(_health);
        }

        /// <summary>
        /// As LocalBot.Die: after the defeat delay the bot leaves the server's registries and is
        /// destroyed, which despawns it on the clients.
        /// </summary>
        private IEnumerator DestroyWithDelay()
        {
            yield return new WaitForSeconds(_botSettings.DamageSettings.DestroyDelay);
            _serverManager.NetObjects.Remove(netId);
            _serverManager.Characters.Remove(netId);
            Destroy(gameObject);
        }

        /// <summary>
        /// Moves only the transform; the bot then walks back towards its current node.
        /// </summary>
        public void TeleportRandom()
        {
            if (_path != null)
            {
                transform.position = _path.GetRandomNodePosition();
            }
        }

        /// <summary>
        /// The server walks the path node after node, looping, and pauses after each walk; walk and
        /// pause lengths are drawn from the movement settings. A set-up client bot moves towards the
        /// last position the server sent.
        /// </summary>
        private void Update()
        {
            if (isClient)
            {
                if (_isPrepared)
                {
                    transform.position = Vector3.MoveTowards(transform.position, _targetPosition, Speed * Time.deltaTime);
                }
                return;
            }
            if (_path == null || _isDefeated)
            {
                return;
            }
            var deltaTime = _serverManager.DeltaTime;
            if (_waitTimer > 0)
            {
                _waitTimer -= deltaTime;
                return;
            }
            _walkTimer += deltaTime;
            if (_path.GetVectorToNode(transform.position, _currentNode).magnitude < MinDistanceToNode)
            {
                _currentNode = (_currentNode + 1) % _path.NodesCount;
            }
            if (_walkTimer > _nextWaitDelay)
            {
                var movementSettings = _botSettings.MovementSettings;
                _walkTimer = 0;
                _nextWaitDelay = Random.Range(movementSettings.WalkDuration.x, movementSettings.WalkDuration.y);
                _waitTimer = Random.Range(movementSettings.WaitDuration.x, movementSettings.WaitDuration.y);
            }
            transform.position = Vector3.MoveTowards(transform.position, _path.GetNodePosition(_currentNode), Speed * deltaTime);
        }

        /// <summary>
        /// Every BotsMovementUpdateRate seconds a changed position goes into the moved objects that
        /// ServerTransmitter broadcasts.
        /// </summary>
        private IEnumerator ReportPosition()
        {
            var delay = new WaitForSeconds(_serverManager.GetServerSettings.BotsMovementUpdateRate);
            Vector2 reported = transform.position;
            while (true)
            {
                yield return delay;
                Vector2 position = transform.position;
                if (position != reported)
                {
                    reported = position;
                    _serverManager.MovedNetObjects[netId] = position;
                }
            }
        }
    }
}
