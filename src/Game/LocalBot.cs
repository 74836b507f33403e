/*
 * Runs a bot that exists only on the client, assembled from optional parts chosen by which
 * sections of its BotSettings are set: movement, damage and smile sending. Init gathers services
 * and the child view, then Setup builds the parts and SetupView applies the name, counter, random
 * equipment and layout offsets. Parts that need per-frame work go into a list that the bot's own
 * Update walks; the damage part's death event empties that list, waits, deactivates the object and
 * tells the tutorial manager. Incoming smiles are handed to the damage part, if there is one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using Object = UnityEngine.Object;

namespace Game
{
    public class LocalBot : MonoBehaviour, ILevelObject, IUpdatable
    {
        [SerializeField] private ScriptableObject _uniqueIdAsset;
        [SerializeField] private Transform _smilePivot;
        [SerializeField] private BotSettings _botSettings;

        IServices _services;

        private ISoundManager _soundManager;
        private IClientManager _clientManager;
        private IBotMovementController _movementController;
        private IBotSendSmileMod _sendSmileMod;
        private IBotDamageMod _damageMod;
        private ITutorialManager _tutorialManager;
        
        private int _uniqueId;
        private Vector3 _targetPosition;
        private bool _isMoving;
        private ICharacterView _characterView;
        private int _updatablesCount;
        private bool _isUpdatable;
        private int _likes;
        private string _counterIcon;
        private Transform _transform;
        private int _bodyId;
        private int _headId;
        private int _legsId;
        private int _vehicleId;

        void ILevelObject.Init(IServices services)
        {
            _services = services;
            // The serialized asset must implement IUnique; its id is also written to the view as
            // LocalId.
            _uniqueId = (_uniqueIdAsset as IUnique).GetUniqueId;
            _soundManager = services.GetService<ISoundManager>();
            _clientManager = services.GetService<IClientManager>();
            _tutorialManager = services.GetService<ITutorialManager>();
            _characterView = GetComponentInChildren<ICharacterView>();
            _characterView.Init(services);
            _characterView.LocalId = _uniqueId;
            _transform = transform;
            Setup();
        }

        int ILevelObject.GetUniqueId => _uniqueId;

        Transform ILevelObject.GetSmilePivot => _smilePivot;
        
        bool ILevelObject.IsUpdatable => _isUpdatable;

        void ILevelObject.ReceiveSmile(int smileId)
        {
            // Smiles are passed on with sender id 0, and a bot without damage settings ignores
            // them.
            _damageMod?.ProcessSmile(smileId,0);
        }

        private void Setup()
        {
            // _isUpdatable ends true only when movement or smile sending was set up; a bot with
            // only damage settings reports false.
            _isUpdatable = false;
            if (_botSettings.MovementSettings != null)
            {
                _movementController = new LocalBotMovementController(_services, transform, _characterView, _botSettings.MovementSettings);
                _updatables.Add((IUpdatable)_movementController);
                _isUpdatable = true;
            }
            if (_botSettings.DamageSettings != null)
            { 
                _damageMod = new LocalBotDamageMod(_services, _characterView, _botSettings.DamageSettings);
                _damageMod.OnDie += Die;
            }
            if (_botSettings.SendSmileSettings != null)
            {
                _sendSmileMod = new LocalBotSendSmileMod(_services, _characterView, _botSettings);
                _updatables.Add((IUpdatable)_sendSmileMod);
                _isUpdatable = true;
            }
            SetupView();
            
            // The count is cached so Update loops over a fixed number of entries and Die can stop
            // the loop by zeroing it.
            _updatablesCount = _updatables.Count;
        }

        private void SetupView()
        {
            _characterView.SetName(_botSettings.DefinedName);
            _characterView.GetTopInfoHolder.Translate(_botSettings.ViewSettings.TopInfoShift);
            if (_botSettings.ViewSettings != null && _botSettings.ViewSettings.HideTopData == true)
            {
                _characterView.EnableTopData(false);
            }
            
            // With a damage part and Health.x of 30 the counter starts at -30; otherwise it shows
            // _likes.
            int counterValue = _damageMod != null && _botSettings.DamageSettings.Health.x > 0 ? -_botSettings.DamageSettings.Health.x : _likes;
            if (_botSettings.ViewSettings.EmojiCounter != null)
            {
                _counterIcon = _botSettings.ViewSettings.EmojiCounter.TextTagName;
                _characterView.SetLikes(counterValue, _counterIcon, _counterIcon, true);
                _characterView.ShowProgressBar = true;
                // Health changes drive the progress bar only in the emoji counter layout.
                _damageMod.OnHealthChanged += HealthChanged;
            }
            else
            {
                _characterView.SetLikes(counterValue, "IconStatusLikes", "IconStatusDislikes");
            }
           
            // Turns off 2D physics simulation for the body; the movement part sets the transform
            // position directly.
            _transform.GetComponent<Rigidbody2D>().simulated = false;
            
            // Integer Random.Range excludes its upper bound, so each index runs from 0 to Length-1
            // and every item array needs at least one entry.
            _headId = _botSettings.HeadItem[Random.Range(0, _botSettings.HeadItem.Length)].uniqueId;
            _bodyId = _botSettings.BodyItem[Random.Range(0, _botSettings.BodyItem.Length)].uniqueId;
            _legsId = _botSettings.LegsItem[Random.Range(0, _botSettings.LegsItem.Length)].uniqueId;
            _vehicleId = _botSettings.VehicleItem[Random.Range(0, _botSettings.VehicleItem.Length)].uniqueId;
            var cc = _characterView.GetCustomizeController();
            cc.SetHead(_headId);
            cc.SetBody(_bodyId);
            cc.SetLegs(_legsId);
            cc.SetVehicle(_vehicleId);
            
            _characterView.NameColor = _botSettings.ViewSettings.NameColor;
            
            // Layout offsets are applied one frame later by MakeShift.
            StartCoroutine(MakeShift());
                
            if (_botSettings.OverrideCastReceiverOffsetAndSize)
            {
                _characterView.GetCastReceiver.SetSizeAndOffset(_botSettings.CastReceiverOffset, _botSettings.CastReceiverSize);     
            }

            if (!string.IsNullOrEmpty(_botSettings.ViewSettings.SelectionObject))
            {
                var oldf = _characterView.GetOutlineController();
                oldf.SelectionObject.sprite = Resources.Load<Sprite>(_botSettings.ViewSettings.SelectionObject);
                oldf.SelectionObject.transform.localPosition = _botSettings.ViewSettings.SelectionObjectOffset;
                foreach (var botEmoji in _botSettings.DamageSettings.DamageEmojies)
                {
                    oldf.AddDamageEmoji(botEmoji.Emoji.uniqueId);
                }
            }

            if (_botSettings.ViewSettings.ShowRadius && _botSettings.DamageSettings != null && _botSettings.SendSmileSettings != null)
            {
                _characterView.Radius.gameObject.SetActive(true);
                // The radius object is scaled to half the send range, e.g. a range of 4 gives a
                // scale of 2.
                var newScale = _botSettings.SendSmileSettings.SendSmileRange * 0.5f;
                _characterView.Radius.transform.localScale = new Vector3(newScale,newScale,newScale);
            }
        }

        private IEnumerator MakeShift()
        {
            yield return null;
            // Runs after a one-frame wait, then moves the legs pivot by a relative shift and sets
            // the view and smile pivot local positions.
            _characterView.GetLegsPivot.Translate(_botSettings.ViewSettings.LegsPivotShift);
            _characterView.GetViewTransform.localPosition = _botSettings.ViewSettings.ViewShift;
            _characterView.GetSmilePivot.localPosition = _botSettings.ViewSettings.SmilePivotPos;
        }

        private void HealthChanged(int health)
        {
            // Negative health after a killing hit shows an empty bar; otherwise progress is health
            // over Health.x, e.g. 15 / 30 = 0.5.
            if (health < 0)
            {
                _characterView.LifeProgress = 0;
                return;
            }
            _characterView.LifeProgress = (float)health / _botSettings.DamageSettings.Health.x;
        }

        private void Die()
        {
            // Zeroing the count and clearing the list stops every part's updates at once.
            _updatablesCount = 0;
            _updatables.Clear();
            StartCoroutine(DisableWithDelay());
        }

        private IEnumerator DisableWithDelay()
        {
            // The bot stays visible for DestroyDelay seconds after death, while the die animation
            // set by the damage part plays, then is hidden.
            yield return new WaitForSeconds(_botSettings.DamageSettings.DestroyDelay);
            gameObject.SetActive(false);
            _tutorialManager.OnDestroyBot();
        }
        
        private readonly List<IUpdatable> _updatables = new List<IUpdatable>();

        void IUpdatable.Update()
        {
            // Iterates only _updatablesCount entries, so nothing added to the list after Setup is
            // updated.
            for (int i = 0; i < _updatablesCount; i++)
            {
                _updatables[i].Update();
            }
        }

        private void OnDestroy()
        {
            // Unsubscribes both handlers so the damage part no longer calls into this destroyed
            // bot.
            if (_damageMod != null)
            { 
                _damageMod.OnHealthChanged -= HealthChanged; 
                _damageMod.OnDie -= Die;
            }
        }
    }
}
