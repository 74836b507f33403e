/*
 * Animates an emoji sprite that pops up, flies between a character and another character or a
 * level object, lingers there, then shrinks away and returns to its pool. One of the two InitFor
 * methods must run before the matching PlayFor method: it resolves views through the services,
 * loads the sprite and display time, plays the send sound and sets the transform the tweens use.
 * Each PlayFor method builds a DOTween sequence of scale-up, fly and hold steps that ends in
 * Destroy, whose hide tween deactivates the object. OnDisable then kills both tweens and returns
 * the object to the pool.
 */
namespace Game
{
    using DG.Tweening;
    using UnityEngine;

    public class SendSmileController : MonoBehaviour, ISendSmileController, IPoolObject
    {
        [SerializeField]
        private SpriteRenderer _sprite;

        [SerializeField]
        private float _startScale;

        [SerializeField]
        private float _targetScale;

        [SerializeField]
        private float _targetScaleDuration;

        [SerializeField]
        private float _flyDuration;

        /// <summary>
        /// Default hold time at the target; each InitFor call overwrites it with the emoji's
        /// TimeShow.
        /// </summary>
        [SerializeField]
        private float _timeShowIcon = 0.5f;

        [SerializeField]
        private float _hideDuration = 0.5f;

        /// <summary>
        /// Eases the fly step's 0-to-1 progress; _smileHideEase eases the shrink in Destroy.
        /// </summary>
        [SerializeField]
        private AnimationCurve _smileFlyEase;

        [SerializeField]
        private AnimationCurve _smileHideEase;

        private ICharacterView _characterView;
        private ICharacterView _receiverView;
        private ILevelObject _levelObject;
        private IServices _services;
        private IClientManager _clientManager;
        private IEmojiManager _emojiManager;
        private ILevelObjectsManager _levelObjectsManager;
        /// <summary>
        /// Set only by the InitFor methods, so ObjectTransform and the tween callbacks see null
        /// until one of them has run.
        /// </summary>
        private Transform _transform;
        private uint _netObject1;
        private uint _receiver;
        private Sequence _seq;
        private Transform _receiverTransform;
        /// <summary>
        /// When true the receiver's top pivot is the target, otherwise its smile pivot; set by
        /// InitForCharacter and read only by PlayForCharacter.
        /// </summary>
        private bool _isLike;
        /// <summary>
        /// Shrink tween from Destroy, kept so that a second Destroy while it plays is ignored and
        /// OnDisable can kill it.
        /// </summary>
        private Tweener _hideTween;
        private IPool _pool;

        void ISendSmileController.InitForCharacter(int smileId, uint sender, uint receiver, IServices services)
        {
            _services = services;
            _transform = transform;
            _emojiManager = _services.GetService<IEmojiManager>();
            _clientManager = _services.GetService<IClientManager>();
            _sprite.sprite = ResourceFactory.Load<Sprite>(_emojiManager.GetEmoji(smileId).Image);
            var emojiItem = _emojiManager.GetEmoji(smileId);
            _timeShowIcon = emojiItem.TimeShow;
            _isLike = _emojiManager.IsLike(smileId);

            _netObject1 = sender;
            _receiver = receiver;
            // Sender and receiver are looked up by network id in the client manager's character
            // table; the receiver's view and transform are stored for the flight.
            _characterView = _clientManager.Characters[sender].CharacterView;
            _receiverView = _clientManager.Characters[receiver].CharacterView;
            _receiverTransform = _clientManager.Characters[receiver].CharacterTransform;

            // The send sound plays at the sender's smile pivot and is skipped when the sender has
            // no view.
            if (_characterView != null)
            {
                _services.GetService<ISoundManager>().Play2DSound(_characterView.GetSmilePivot.position,
                    emojiItem.SendSfx, emojiItem.SfxMinMaxDistance, 0.0f, 1.0f);
            }
        }

        void ISendSmileController.InitForNonCharacter(int smileId, uint netObject, int objectId, IServices services)
        {
            _services = services;
            _transform = transform;
            _emojiManager = _services.GetService<IEmojiManager>();
            var emojiItem = _emojiManager.GetEmoji(smileId);
            _clientManager = _services.GetService<IClientManager>();
            _levelObjectsManager = _services.GetService<ILevelObjectsManager>();
            _sprite.sprite = ResourceFactory.Load<Sprite>(_emojiManager.GetEmoji(smileId).Image);
            // Both non-character directions use this setup: _characterView is the character end
            // and _levelObject the object end. Here the sound plays at the character with no null
            // check.
            _timeShowIcon = _emojiManager.GetEmoji(smileId).TimeShow;

            _netObject1 = netObject;
            _characterView = _clientManager.Characters[netObject].CharacterView;
            _levelObject = _levelObjectsManager.GetLevelObject(objectId);

            _services.GetService<ISoundManager>().Play2DSound(_characterView.GetSmilePivot.position,
                emojiItem.SendSfx, emojiItem.SfxMinMaxDistance, 0.0f, 1.0f);
        }

        void ISendSmileController.PlayForCharacter()
        {
            // Starts at the sender's smile pivot at _startScale, then scales up to _targetScale
            // before flying.
            transform.position = _characterView.GetSmilePivot.position;
            _sprite.gameObject.SetActive(true);
            transform.localScale = new Vector3(_startScale, _startScale, _startScale);

            _seq = DOTween.Sequence();
            _seq
                .Append(transform.DOScale(_targetScale, _targetScaleDuration))
                .Append(
                    DOVirtual.Float(0.0f, 1.0f, _flyDuration, value =>
                    {
                        // Each update lerps from the current position, not the start, toward a
                        // pivot read fresh, so the smile follows a moving receiver. At value 0.5
                        // it covers half the remaining gap, and at value 1 it lands exactly on the
                        // pivot. If the receiver's view or pivots are gone, the smile stays where
                        // it is.
                        if (_receiverView != null && _receiverView.GetTopPivot != null &&
                            _receiverView.GetSmilePivot != null)
                        {
                            var receiverPos = _isLike
                                ? _receiverView.GetTopPivot.position
                                : _receiverView.GetSmilePivot.position;
                            _transform.position = Vector3.Lerp(_transform.position, receiverPos, value);
                            // Translate is relative, so these small z pushes add up over the fly
                            // step.
                            _transform.Translate(0.0f, 0.0f, value * 0.01f);
                        }
                    }).SetEase(_smileFlyEase))
                .AppendCallback(() => { _receiverTransform = null; })
                .Append(
                    DOVirtual.Float(0.0f, 1.0f, _timeShowIcon, value =>
                    {
                        if (_receiverView != null && _transform != null && _receiverView.GetTopPivot != null &&
                            _receiverView.GetSmilePivot != null)
                        {
                            var receiverPos = _isLike
                                ? _receiverView.GetTopPivot.position
                                : _receiverView.GetSmilePivot.position;
                            // During the hold the position is set outright and then offset along
                            // local z by at most 0.1 at value 1, so this offset does not add up
                            // across updates.
                            _transform.position = receiverPos;
                            _transform.Translate(0.0f, 0.0f, value * 0.1f);
                        }
                    }))
                .AppendCallback(Destroy);

            _seq.Play();
        }

        void ISendSmileController.PlayForNonCharacter()
        {
            // Flies from the character's smile pivot to the level object's smile pivot, using the
            // same lerp and z-offset steps as PlayForCharacter.
            transform.position = _characterView.GetSmilePivot.position;
            _sprite.gameObject.SetActive(true);
            transform.localScale = new Vector3(_startScale, _startScale, _startScale);

            _seq = DOTween.Sequence();
            _seq
                .Append(transform.DOScale(_targetScale, _targetScaleDuration))
                .Append(
                    DOVirtual.Float(0.0f, 1.0f, _flyDuration, value =>
                        {
                            if (_levelObject != null)
                            {
                                _transform.position = Vector3.Lerp(_transform.position,
                                    _levelObject.GetSmilePivot.position, value);
                                _transform.Translate(0.0f, 0.0f, value * 0.01f);
                            }
                        }).SetEase(_smileFlyEase))
                .Append(
                    DOVirtual.Float(0.0f, 1.0f, _timeShowIcon, value =>
                    {
                        if (_levelObject != null && _transform != null)
                        {
                            _transform.position = _levelObject.GetSmilePivot.position;
                            _transform.Translate(0.0f, 0.0f, value * 0.1f);
                        }
                    }))
                .AppendCallback(Destroy);

            _seq.Play();
        }

        void ISendSmileController.PlayForNonCharacterSender()
        {
            // Reverse direction: starts at the level object's smile pivot and flies to the
            // character's.
            transform.position = _levelObject.GetSmilePivot.position;
            _sprite.gameObject.SetActive(true);
            transform.localScale = new Vector3(_startScale, _startScale, _startScale);

            _seq = DOTween.Sequence();
            _seq
                .Append(transform.DOScale(_targetScale, _targetScaleDuration))
                .Append(
                    DOVirtual.Float(0.0f, 1.0f, _flyDuration, value =>
                        {
                            if (_characterView != null)
                            {
                                _transform.position = Vector3.Lerp(_transform.position,
                                    _characterView.GetSmilePivot.position,
                                    value);
                                _transform.Translate(0.0f, 0.0f, value * 0.01f);
                            }
                        }).SetEase(_smileFlyEase))
                .Append(
                    DOVirtual.Float(0.0f, 1.0f, _timeShowIcon, value =>
                    {
                        if (_characterView != null && _transform != null)
                        {
                            _transform.position = _characterView.GetSmilePivot.position;
                            _transform.Translate(0.0f, 0.0f, value * 0.1f);
                        }
                    }))
                .AppendCallback(Destroy);

            _seq.Play();
        }

        public void Destroy()
        {
            // Skips while a shrink is already running, so repeated calls do not restart it from a
            // smaller scale.
            if (_hideTween != null && _hideTween.IsPlaying()) return;

            // Shrinks from the current x scale to zero over _hideDuration; on completion it
            // deactivates the object, which fires OnDisable.
            _hideTween = DOVirtual.Float(_transform.localScale.x, 0.0f, _hideDuration, value =>
                {
                    if (_transform != null)
                    {
                        _transform.localScale = new Vector3(value, value, value);
                    }
                }).SetEase(_smileHideEase)
                .OnComplete(() => { gameObject.SetActive(false); });
        }

        private void OnDisable()
        {
            // Killing both tweens stops their callbacks from touching the object once it is back
            // in the pool.
            _seq?.Kill();
            _hideTween?.Kill();
            _pool?.ReturnToPool(this);
        }

        void IPoolObject.Init(IPool pool)
        {
            // Stores only the pool; the transform is cached later by the InitFor methods.
            _pool = pool;
        }

        void IPoolObject.Activate(object data)
        {
            gameObject.SetActive(true);
        }

        PoolObjectTypes IPoolObject.PoolObjectType => PoolObjectTypes.Smile;

        GameObject IPoolObject.ObjectRef => gameObject;

        Transform IPoolObject.ObjectTransform => _transform;

        IPool IPoolObject.Pool => _pool;
    }
}
