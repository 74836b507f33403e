/*
 * Level bubble with a text label and an optional icon, reachable only through explicit
 * ILevelBubble members. Setting Active tweens the scale to 1 or 0 over _showHideDuration. The
 * GameObject is switched on before a show starts and off only when a hide finishes. Setting the
 * same value again does nothing.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace Game {
    public class BubbleWithText : MonoBehaviour, ILevelBubble {
        [SerializeField] private TextMeshPro _label;
        [SerializeField] private SpriteRenderer _spriteRenderer;
        [SerializeField] private float _showHideDuration;

        private bool _isActive = false;
        private DG.Tweening.Tweener _showHideTween = null;

        string ILevelBubble.Text {
            get { return _label.text; }
            set { _label.text = value; }
        }

        bool ILevelBubble.Active {
            get { return (_isActive); }
            set {
                if (_isActive != value) {
                    _isActive = value;

                    // Killing the running tween lets a toggle made mid-animation start from the
                    // current scale. The killed tween's OnComplete does not run, so it cannot
                    // switch off a bubble that was just shown again.
                    _showHideTween?.Kill();

                    if (_isActive) {
                        gameObject.SetActive(true);
                    }

                    _showHideTween = transform.DOScale(_isActive ? 1f : 0f, _showHideDuration)
                        .OnComplete(() =>
                        {
                            if (!_isActive) {
                                gameObject.SetActive(false);
                            }
                        });
                }
            }
        }

        void ILevelBubble.SetIcon(Sprite sprite) {
            if (_spriteRenderer != null) {
                _spriteRenderer.sprite = sprite;
            }
        }

        void ILevelBubble.SetIcon (int id, IEmojiManager emojiManager) {
            // An id of 0 leaves the current sprite in place. Any other id loads the emoji's image
            // path as a Sprite.
            if (_spriteRenderer != null && id != 0) {
                var sprite = ResourceFactory.Load<Sprite>(emojiManager.GetEmoji(id).Image);
                _spriteRenderer.sprite = sprite;
            }
        }


    }
}
