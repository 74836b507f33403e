/*
 * Drives a networked player object on client and server. On a client, Start builds a
 * PlayerProfile, waits for the client manager and links the profile to the net id, then branches.
 * The local player picks a spawn point, passes it to the transmitter and subscribes to input. A
 * remote player gets a view and is moved toward _targetPosition every frame. Local movement goes
 * through the character controller and sends positions only past a distance threshold, and
 * OnDestroy undoes the registrations made for this net id on whichever side it runs.
 */
using System.Collections;
using UnityEngine;
using Prime31;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

namespace Game
{
    public class Player : Character, IPlayer
    {
        [SerializeField]
        private ClientSettings _clientSettings;

        private string _id;
        private IClientTransmitter _transmitter;
        private Vector3 _previousPosition;
        private CharacterController2D _controller;
        string IPlayer.Id => _id;

        public Player() : base(NetworkObjectTypes.Player)
        {
        }


        /// <summary>
        /// On the client each service is checked with HasService first, so destruction goes through
        /// even when the input or client manager isn't registered; the server path calls the server
        /// manager without that check.
        /// </summary>
        private void OnDestroy()
        {
            if (isClient)
            {
                if (Services.HasService<IInputManager>())
                {
                    Services.GetService<IInputManager>().OnMove -= Move;
                }

                if (Services.HasService<IClientManager>())
                {
                    Services.GetService<IClientManager>().RemovePlayerProfile(netId);
                    Services.GetService<IClientManager>().Characters.Remove(this.netId);
                }
            }
            else if (isServer)
            {
                Services.GetService<IServerManager>().RemovePlayer(netId);
                Debug.Log("OnDestroy Player");
            }
        }

        IEnumerator Start()
        {
            _characterTransform = transform;
            gameObject.name = "client::" + netId;
            // Services is looked up in the scene before anything else in Start uses it.
            Services = FindObjectOfType<Services>().GetComponent<IServices>();
            // Server instances get no setup here beyond naming and Services.
            if (isServer == false)
            {
                IPlayerProfile profile = new PlayerProfile((int)netId, Services);
                Services.GetService<IGameAnalytics>().Inventory = profile.Inventory;
                // Waits frame by frame until the client manager is registered.
                while (!Services.HasService<IClientManager>())
                {
                    yield return new WaitForEndOfFrame();
                }

                Services.GetService<IClientManager>().LinkPlayerProfile(netId, profile);
                if (isLocalPlayer)
                {
                    Services.GetService<IClientManager>().LocalPlayerNetId = netId;

                    // The key is the part of the active scene name before the first underscore.
                    // When it is unset, the player goes to a random spawn point, or, with the
                    // tutorial enabled and not yet ended, to the saved tutorial position or else
                    // the tutorial start point; when it is set, the current position is kept.
                    if (!PlayerPrefs.HasKey(SceneManager.GetActiveScene().name.Split('_')[0]))
                    {
                        transform.position = Services.GetService<IClientManager>().GetRandowmSpawnPoint;
                        if (Services.GetService<ITutorialManager>().IsEnableTutorial && !PlayerPrefs.HasKey("IS_END_TUTROAIL"))
                        {
                            if (PlayerPrefs.HasKey("TUTORIAL_LAST_POSITION"))
                            {
                                Vector2 vec = PlayerPrefsX.GetVector2("TUTORIAL_LAST_POSITION");
                                transform.position = vec;
                            }
                            else
                            {
                                transform.position = Services.GetService<IClientManager>().GetStartTutorialSpawnPoint;
                            }
                        }
                    }

                    // _previousPosition is the reference for the send threshold in Move, so it
                    // starts at the spawn position.
                    _targetPosition = transform.position;
                    _previousPosition = _characterTransform.position;
                    // The chosen position goes to the transmitter with this net id before the view
                    // is set up.
                    Services.GetService<IClientTransmitter>().CharacterTeleport(this.netId, false, transform.position, 0);

                    yield return SetupLocalPlayer();
                    // The Player tag and the update loop are applied only after SetupLocalPlayer
                    // has finished.
                    gameObject.tag = "Player";
                    StartCoroutine(UpdateLocalPlayer());

                    Debug.Log("Local player ready ");
                }
                else
                {
                    yield return SetupRemotePlayer();
                }
            }
        }

        private IEnumerator SetupRemotePlayer()
        {
            var viewPrefab = Instantiate(Resources.Load<GameObject>(_clientSettings.CharacterViewPrefabPath), transform);
            viewPrefab.transform.localPosition = new Vector3(0, 0, 0);
            _characterView = viewPrefab.GetComponent<ICharacterView>();
            _characterView.Init(Services, this, false);
            _characterView.GetTopInfoHolder.Translate(0f, 2.85f, 0f);
            _characterView.SetName(_name);


            Services.GetService<IClientTransmitter>().GetOtherPlayerSkins();
            Services.GetService<IClientTransmitter>().GetInventoryPlayer(this.netId);
            _targetPosition = this.transform.position;
            // Physics simulation is switched off for remote players, whose position is set
            // directly each frame in UpdateRemotePlayer.
            GetComponent<Rigidbody2D>().simulated = false;
            StartCoroutine(UpdateRemotePlayer());
            yield return null;
        }

        private IEnumerator SetupLocalPlayer()
        {
            _controller = GetComponent<CharacterController2D>();

            var viewPrefab = Instantiate(Resources.Load<GameObject>(_clientSettings.CharacterViewPrefabPath), transform);
            viewPrefab.transform.localPosition = Vector3.zero;
            _characterView = viewPrefab.GetComponent<ICharacterView>();

            // This object is registered as the IPlayer service before the view's Init receives the
            // services.
            Services.AddService(this as IPlayer);
            _characterView.Init(Services, this, isLocalPlayer);
            _characterView.SetName(_name);
            _characterView.GetTopInfoHolder.Translate(0f, 2.85f, 0f);

            // OnDestroy removes this same handler.
            Services.GetService<IInputManager>().OnMove += Move;
            _transmitter = Services.GetService<IClientTransmitter>();

            Services.GetService<IGameAnalytics>().Action("setup_local_player");
            Services.GetService<IClientTransmitter>().GetPlayerInitData(this.netId);
            Services.GetService<IClientTransmitter>().GetPlayerSkin(this.netId);
            Services.GetService<IClientTransmitter>().GetInventoryPlayer(this.netId);

            yield return null;
        }

        private IEnumerator SetupServerView()
        {
            var viewPrefab = Instantiate(Resources.Load<GameObject>(Services.GetService<IServerManager>().GetServerSettings.CharacterServerViewPrefabPath), transform);
            yield break;
        }

        private void Move(Vector2 step)
        {
            if (_enableMoving)
            {
                // The step is scaled by Speed and applied before the zero check, so a zero step
                // still reaches the controller and then only clears the moving flags.
                _controller.move(new Vector3(step.x * Speed, step.y * Speed, 0f));

                if (Mathf.Approximately(Mathf.Abs(step.x) + Mathf.Abs(step.y), 0f))
                {
                    _isMoving = false;
                    _characterView.isMoving = false;
                    return;
                }

                _isMoving = true;
                _characterView.isMoving = true;
                // A position is sent only after moving farther than MoveThreshold from the last
                // one sent: with a threshold of 0.5 and steps of 0.2, the third step sends.
                if ((_previousPosition - CharacterTransform.position).magnitude > _clientSettings.MoveThreshold)
                {
                    _previousPosition = CharacterTransform.position;
                    _transmitter.SendPosition((Vector2)this.transform.position);

                }
            }
        }

        private IEnumerator UpdateLocalPlayer()
        {
            while (true)
            {
                yield return null;
            }
        }

        private IEnumerator UpdateRemotePlayer()
        {
            yield return WaitForNetPosition();

            var clientManager = Services.GetService<IClientManager>();

            while (true)
            {
                yield return null;

                // Delta points from the current position to the target and is passed to the view
                // as is.
                var delta = (Vector2)(_targetPosition - CharacterTransform.position);
                var diff = delta.magnitude;

                // Speed toward the target is the larger of a term that grows with the gap and one
                // fixed by Speed, so a remote player that falls behind catches up faster. With
                // RemoteSyncSpeed 2, Speed 3 and a gap of 5, that is max(10, 6) = 10, scaled by
                // DeltaTime; MoveTowards never passes the target.
                var diffFixSpeed = clientManager.GetClientSettings.RemoteSyncSpeed * diff;
                var actualSpeed = clientManager.GetClientSettings.RemoteSyncSpeed * Speed;

                var newPosition = Vector3.MoveTowards(CharacterTransform.position, _targetPosition, clientManager.DeltaTime * Mathf.Max(diffFixSpeed, actualSpeed));
                CharacterTransform.position = newPosition;

                // The view counts as moving only while the gap exceeds MinThreshold.
                _characterView.isMoving = diff > clientManager.GetClientSettings.MinThreshold;
                _characterView.UpdateMove(delta);
            }
        }

        private void MirrorProcessed()
        {
        }
    }
}
