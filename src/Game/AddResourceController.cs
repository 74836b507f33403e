/*
 * Shows a pooled floating popup with a currency icon, a sign and an amount, pinned to a moving
 * parent until it hides itself. The pool first calls IPoolObject.Init, which caches the transform
 * that Play relies on, and IAddResourceController.Init fills the icon cache once. Each Play sets
 * the visuals and the animator trigger, records the offset from the parent and starts
 * HideWithDelay. The coroutine's final deactivation fires OnDisable, which hands the object back
 * to the pool.
 */
namespace Game
{
    using TMPro;
    using UnityEngine;

    public class AddResourceController : MonoBehaviour, IAddResourceController, IPoolObject
    {
        [Header("Settings")]
        [Space(5.0f)]
        [SerializeField]
        private float _startSize;

        [SerializeField]
        private float _disableDelay;

        [Header("References")]
        [Space(5.0f)]
        [SerializeField]
        private TextMeshPro _plusLabel;

        [SerializeField]
        private TextMeshPro _plusBlinkLabel;

        [SerializeField]
        private TextMeshPro _countLabel;

        [SerializeField]
        private TextMeshPro _countBlinkLabel;

        [SerializeField]
        private SpriteRenderer _resourceIcon;

        [SerializeField]
        private SpriteRenderer _resourceBlinkIcon;

        [SerializeField]
        private Animator _animator;

        private readonly int _addAnimTrigger = Animator.StringToHash("add");
        private readonly int _removeAnimTrigger = Animator.StringToHash("remove");

        /// <summary>
        /// Icon for each currency, filled by Init; Play throws KeyNotFoundException for a currency
        /// that has no entry here.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<CurrencyTypes, Sprite> _currencyIcons =
            new System.Collections.Generic.Dictionary<CurrencyTypes, Sprite>();

        private IPool _pool;
        private Transform _transform;
        private Transform _parent;
        /// <summary>
        /// Offset from the parent, captured at Play and reapplied each frame so the popup keeps its
        /// place relative to a moving parent.
        /// </summary>
        private Vector3 _deltaPosition;

        void IAddResourceController.Init(ICurrencyManager currencyManager)
        {
            // Returns early once the cache has entries, so later calls reuse the first icons and
            // never add duplicate keys.
            if (_currencyIcons.Count > 0) return;

            var currencyLength = System.Enum.GetValues(typeof(CurrencyTypes)).Length;
            for (var i = 0; i < currencyLength; i++)
            {
                // Casts each index to the currency enum, so the loop covers values 0 through one
                // less than the member count. Each loaded sprite is also assigned to
                // _resourceIcon, which keeps the last one until Play replaces it.
                var currency = (CurrencyTypes)(byte)i;
                var icon = _resourceIcon.sprite = ResourceFactory.Load<Sprite>(currencyManager.GetCurrency(currency).Image);

                _currencyIcons.Add(currency, icon);
            }
        }

        void IAddResourceController.Play(GameResource gameResource, Transform parent)
        {
            Debug.Assert(gameResource.ResourceType == GameResourceTypes.Сurrency);

            var currencyResource = gameResource as CurrencyResource;
            var icon = _currencyIcons[currencyResource.CurrencyType];

            _resourceIcon.sprite = icon;
            _resourceBlinkIcon.sprite = icon;

            _transform.localScale = new Vector3(_startSize, _startSize, _startSize);

            // The labels show the magnitude and the sign goes to the plus labels: a Count of -5
            // gives "5", "-" and the remove trigger, while 0 takes the "+" branch.
            var count = Mathf.Abs(currencyResource.Count);

            _countLabel.text = count.GetDigits();
            _countBlinkLabel.text = count.GetDigits();

            if (currencyResource.Count < 0)
            {
                _plusBlinkLabel.text = "-";
                _plusLabel.text = "-";
                _animator.SetTrigger(_removeAnimTrigger);
            }
            else
            {
                _plusBlinkLabel.text = "+";
                _plusLabel.text = "+";
                _animator.SetTrigger(_addAnimTrigger);
            }

            _parent = parent;
            _deltaPosition = _transform.position - parent.position;

            StartCoroutine(HideWithDelay());
        }

        IPool IPoolObject.Pool => _pool;

        PoolObjectTypes IPoolObject.PoolObjectType => PoolObjectTypes.AddResource;

        GameObject IPoolObject.ObjectRef => gameObject;

        Transform IPoolObject.ObjectTransform => _transform;


        void IPoolObject.Init(IPool pool)
        {
            _pool = pool;
            _transform = transform;
        }

        void IPoolObject.Activate(object data)
        {
            if (gameObject != null)
            {
                gameObject.SetActive(true);
            }
        }

        private System.Collections.IEnumerator HideWithDelay()
        {
            // Counts down by frame time. Repositioning comes after the yield, so the first frame
            // keeps the spawn position; a destroyed parent compares equal to null in Unity, and
            // following stops.
            var timer = _disableDelay;
            while (timer > 0.0f)
            {
                timer -= Time.deltaTime;
                yield return null;

                if (_parent != null)
                {
                    _transform.position = _parent.position + _deltaPosition;
                }
            }

            // Deactivating fires OnDisable, which returns the object to the pool.
            gameObject.SetActive(false);
        }

        private void OnDisable()
        {
            // The null-conditional covers an instance disabled before the pool called Init.
            _pool?.ReturnToPool(this);
        }
    }
}
