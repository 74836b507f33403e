/*
 * Drives the on-screen view of one character. Init fetches services and sets up the depth sorter,
 * customize controller, cast receiver and effects controller. For the local view, Init also
 * subscribes to input and starts a coroutine that eases the main camera toward the character each
 * frame. Smiles dropped onto the character are sent either to a networked character by its NetId
 * or, when no character was given, as a local smile keyed by LocalId. The isMoving setter and Move
 * switch the walk animation, the looping walk sound and the sprite facing, and SetLikes and
 * ShowChatMessage fill rich-text labels and trigger bubble animations. Init has to run before the
 * members that use the services and components it stores.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using EVLAVIK;

namespace Game
{
    public class CharacterView : MonoBehaviour, ICharacterView
    {
        [SerializeField] private TextMeshPro _characterNameLabel;
        [SerializeField] private TextMeshPro _countLikesLabel;
        [SerializeField] private Transform _progressBar;
        [SerializeField] private GameObject _depthCtrlHolder;
        [SerializeField] private GameObject _castReceiverHodler;
        [SerializeField] private Transform _smilePivot;
        [SerializeField] private Transform _topPivot;
        [SerializeField] private Transform _playerSkinView;
        [SerializeField] private AudioSource _audio;
        [SerializeField] private Animator _animator;
        [SerializeField] private Transform _topInfo;
        [SerializeField] private bool _showProgresBar;
        [SerializeField] private Animator _animatorBubbleChat;
        [SerializeField] private TextMeshPro _messageChat;
        [SerializeField] private SpriteRenderer _radius;
        [SerializeField] private GameObject[] _topDataObjects;

        public Transform playerShadow;
        public Transform vehicleShadow;
        public Transform legsPivot;

        private IServices _services;
        private ICharacter _character;
        private IDepthOrderCtrl _depthCtrl;
        private ICastReceiver _castReceiver;
        private ISoundManager _soundManager;
        private IEffectsController _effectsController;
        private IInputManager _inputManager;
        private IClientTransmitter _clientTransmitter;
        private ITutorialManager _tutorialManager;
        private IClientManager _clientManager;

        private Transform _camera;
        private bool _isLocal;
        private CharacterCustomizeController _customizeController;
        private OutlineObjectController _outlineController;
        /// <summary>
        /// Highest like count seen so far, starting at 0. SetLikes plays the like sound only when a
        /// count is higher than this, so the counts 3, 5, 4 play it for 3 and 5 only.
        /// </summary>
        private int _previousLikesCount = 0;
        private IEffectsController _getEffectsController;
        /// <summary>
        /// Identifies this view to IClientManager.SendLocalSmile when no ICharacter was given to
        /// Init. It is set from outside through ICharacterView.LocalId.
        /// </summary>
        private int _localId;
        /// <summary>
        /// Pending DOTween delayed call that fires the bubble's Exit trigger. It is kept so a new
        /// message can complete the old timer first.
        /// </summary>
        private Tween _chatBubbleTimer;

        private const string walkAnim = "walk";

        /// <summary>
        /// A null character is accepted; the name label is then left alone and OnDrop takes the
        /// local-smile path. Services are fetched first because Move, OnDrop and SetLikes rely on
        /// them.
        /// </summary>
        void ICharacterView.Init(IServices services, ICharacter character, bool isLocal)
        {
            _services = services;
            _soundManager = services.GetService<ISoundManager>();
            _clientManager = services.GetService<IClientManager>();
            _inputManager = services.GetService<IInputManager>();
            _clientTransmitter = services.GetService<IClientTransmitter>();
            _tutorialManager = services.GetService<ITutorialManager>();
            if (character != null)
            {
                _character = character;
                SetName(character.Name);
            }

            _depthCtrl = _depthCtrlHolder.GetComponent<IDepthOrderCtrl>();
            // The depth controller's Init creates the coroutine that its Start runs, so this order
            // is required.
            _depthCtrl.Init();
            _depthCtrl.Start();
            _isLocal = isLocal;
            _customizeController = GetComponent<CharacterCustomizeController>();
            _customizeController.Init(services, _isLocal);
            _outlineController = GetComponent<OutlineObjectController>();
            _castReceiver = _castReceiverHodler.GetComponent<ICastReceiver>();
            _castReceiverHodler.SetActive(true);
            _castReceiver.Init();
            _castReceiver.OnDrop += OnDrop;
            _castReceiver.OnDrag += OnDrag;
            _castReceiver.OnTap += OnTap;

            if (isLocal)
            {
                // Camera.main is cached only for the local view. CameraPosition and
                // UpdateLocalView use this field, so remote views never move the camera.
                _camera = Camera.main.transform;
                _inputManager.OnMove += Move;
                StartCoroutine(UpdateLocalView());
            }

            // Keeps the audio source's x and y and gives it the main camera's z.
            var a = _audio.transform.position;
            _audio.transform.position = new Vector3(a.x, a.y, Camera.main.transform.position.z);
            _effectsController = GetComponent<IEffectsController>();
            _effectsController.Init(services);
        }

        int ICharacterView.LocalId
        {
            get => _localId;
            set => _localId = value;
        }

        public bool IsLocal => _isLocal;

        Color ICharacterView.NameColor
        {
            get => _characterNameLabel.color;
            set => _characterNameLabel.color = value;
        }

        SpriteRenderer ICharacterView.Radius => _radius;

        /// <summary>
        /// The null checks cover a view destroyed before Init ran, when the input manager and cast
        /// receiver are still unset.
        /// </summary>
        private void OnDestroy()
        {
            if (_inputManager != null)
            {
                _inputManager.OnMove -= Move;
            }

            if (_castReceiver != null)
            {
                _castReceiver.OnDrop -= OnDrop;
            }

            if (_castReceiver != null)
            {
                _castReceiver.OnDrag -= OnDrag;
            }

            if (_castReceiver != null)
            {
                _castReceiver.OnTap -= OnTap;
            }
        }

        void ICharacterView.EnableTopData(bool value)
        {
            for (int i = 0; i < _topDataObjects.Length; i++)
            {
                _topDataObjects[i].SetActive(value);
            }
        }

        /// <summary>
        /// Completing the previous timer runs its callback at once, so its Exit trigger fires
        /// before the new Enter trigger. The bubble then starts a fresh 10 second countdown.
        /// </summary>
        void ICharacterView.ShowChatMessage(string message)
        {
            Debug.Log("ShowChatMessage " + message + "   " + _chatBubbleTimer);
            if (_chatBubbleTimer != null)
            {
                _chatBubbleTimer.Complete();
            }

            _chatBubbleTimer = DOVirtual.DelayedCall(10f, () => { _animatorBubbleChat.SetTrigger("Exit"); });
            _messageChat.text = message;
            _animatorBubbleChat.SetTrigger("Enter");
        }

        private bool _isMovingCamera = true;
        /// <summary>
        /// Because this starts true, a first assignment of isMoving = true counts as no change and
        /// does nothing.
        /// </summary>
        private bool _isMoving = true;

        /// <summary>
        /// Faces the skin by the sign of step.x: (0.3, 0) sets the x scale to 1 and (-0.3, 0) sets
        /// it to -1. A zero x keeps the current facing, and nothing changes while _isMoving is
        /// false.
        /// </summary>
        private void Move(Vector2 step)
        {
            if (_isMoving)
            {
                if (step.x > 0)
                {
                    _playerSkinView.localScale = new Vector3(1, _playerSkinView.localScale.y,
                        _playerSkinView.localScale.z);
                }
                else if (step.x < 0)
                {
                    _playerSkinView.localScale =
                        new Vector3(-1, _playerSkinView.localScale.y, _playerSkinView.localScale.z);
                }
            }
        }

        /// <summary>
        /// Only smile casts are handled. The item cooldown starts and the tutorial is notified. The
        /// smile is then sent from the local player's NetId to the character's NetId or, with no
        /// character, to _localId through the client manager.
        /// </summary>
        private void OnDrop(ICastData castData)
        {
            Debug.Log("INFO:: cast " + castData.CastDataType);
            if (castData.CastDataType == CastDataTypes.Smile)
            {
                // The cast relies on every Smile-typed cast data implementing ICastDataSmile.
                var smileData = (ICastDataSmile) castData;
                Singleton<ModelManager>.Instance.GetModel<InventoryModel>().StartCoolDownItem(smileData.SmileId);
                _tutorialManager.OnSendSmile(smileData.SmileId);
                if (_character != null)
                {
                    _clientTransmitter.SendSmile(smileData.SmileId, _services.GetService<IPlayer>().NetId,
                        _character.NetId);
                }
                else
                {
                    _clientManager.SendLocalSmile(smileData.SmileId, _services.GetService<IPlayer>().NetId, _localId);
                }
            }
        }

        private void OnDrag(ICastData castData)
        {
        }

        private void OnTap(ICastData castData)
        {
        }

        public void SetName(string characterName)
        {
            _characterNameLabel.text = characterName;
        }

        /// <summary>
        /// A non-negative count shows in blue with iconLike. A negative count shows its absolute
        /// value in red with iconDislike, so -4 renders a red 4. onlyIcons drops the number, and
        /// both icon defaults name the same sprite.
        /// </summary>
        public void SetLikes(int count, string iconLike = "IconStatusLikes", string iconDislike = "IconStatusLikes",
            bool onlyIcons = false)
        {
            if (count > _previousLikesCount)
            {
                _previousLikesCount = count;
                _soundManager.Play2DSound(_audio, Sounds.like_put);
            }

            if (count >= 0)
            {
                if (onlyIcons)
                {
                    _countLikesLabel.text = $"<sprite=\"{iconLike}\" index=0>";
                }
                else
                {
                    _countLikesLabel.text = $"<color=#0099FF>{count}</color>\n<sprite=\"{iconLike}\" index=0>";
                }
            }
            else
            {
                if (onlyIcons)
                {
                    _countLikesLabel.text = $"<sprite=\"{iconDislike}\" index=0>";
                }
                else
                {
                    _countLikesLabel.text =
                        $"<color=#FF0015>{Mathf.Abs(count)}</color>\n<sprite=\"{iconDislike}\" index=0>";
                }
            }
        }

        private Sounds _walkSfx = Sounds.walk;

        public void SetSfxWalk(Sounds sfx)
        {
            _walkSfx = sfx;
        }

        /// <summary>
        /// Acts only on a real change, so repeated assignments don't restart the looping walk
        /// sound. The vehicle animator is optional and gets the same walk flag.
        /// </summary>
        bool ICharacterView.isMoving
        {
            set
            {
                if (_isMoving != value)
                {
                    _isMoving = value;
                    _animator.SetBool(walkAnim, value);
                    if (GetCustomizeController().VechicleAnimator != null)
                    {
                        GetCustomizeController().VechicleAnimator.SetBool(walkAnim, value);
                    }

                    if (_isMoving)
                    {
                        _soundManager.Play2DSound(_audio, _walkSfx, true);
                    }
                    else
                    {
                        _soundManager.Stop2DSound(_audio);
                    }
                }
            }
        }

        Animator ICharacterView.GetAnimator => _animator;

        Transform ICharacterView.GetSmilePivot => _smilePivot;

        Transform ICharacterView.GetTopPivot => _topPivot;

        public Transform PlayerSkinView => _playerSkinView;

        ICastReceiver ICharacterView.GetCastReceiver => _castReceiver;

        TextMeshPro ICharacterView.GetLikesLabel => _countLikesLabel;
        TextMeshPro ICharacterView.GetNameLabel => _characterNameLabel;
        ICharacter ICharacterView.GetCharacter => _character;
        Transform ICharacterView.GetLegsPivot => legsPivot;
        IEffectsController ICharacterView.GetEffectsController => _effectsController;
        Transform ICharacterView.GetTopInfoHolder => _topInfo;
        Transform ICharacterView.GetViewTransform => transform;

        /// <summary>
        /// Keeps the camera's z. It does nothing on remote views, where _camera is never set.
        /// </summary>
        public Vector2 CameraPosition
        {
            set
            {
                if (_camera != null)
                {
                    _camera.position = new Vector3(value.x, value.y, _camera.position.z);
                }
            }
        }

        bool ICharacterView.isMovingCamera
        {
            set => _isMovingCamera = value;
        }

        public CharacterCustomizeController GetCustomizeController()
        {
            return _customizeController;
        }

        public OutlineObjectController GetOutlineController()
        {
            return _outlineController;
        }

        /// <summary>
        /// Applies the same direction to the sprite facing and to the customize controller.
        /// </summary>
        void ICharacterView.UpdateMove(Vector2 dir)
        {
            Move(dir);
            _customizeController.Move(dir);
        }

        /// <summary>
        /// Each frame the camera covers a fraction deltaTime × CameraSpeed of the gap to the
        /// character's x and y. With CameraSpeed 3 at 60 fps that is 5% per frame, which gives a
        /// trailing follow. The loop runs until the object is disabled or destroyed.
        /// </summary>
        private IEnumerator UpdateLocalView()
        {
            while (true)
            {
                yield return null;
                if (_isMovingCamera)
                {
                    _camera.position = Vector3.Lerp(_camera.position,
                        new Vector3(transform.position.x, transform.position.y, _camera.position.z),
                        Time.deltaTime * _clientManager.GetClientSettings.CameraSpeed);
                }
            }
        }

        /// <summary>
        /// Toggles the bar's parent object, not only the bar itself.
        /// </summary>
        bool ICharacterView.ShowProgressBar
        {
            set
            {
                _showProgresBar = value;
                _progressBar.parent.gameObject.SetActive(_showProgresBar);
            }
        }

        float ICharacterView.LifeProgress
        {
            // Scales only along x. Assigning a Vector2 sets the z scale to 0.
            set => _progressBar.localScale = new Vector2(value, 1f);
        }

        [ContextMenu("Test")]
        void Test()
        {
        }
    }
}
