/*
 * Locks a local teleport point behind the local player's like count and plays the player's effect
 * sequence when a teleport is requested. Services come from the network manager on enable and
 * again from OnInitAllServices, which also subscribes ChangeInventory. The lock bubble's active
 * state also serves as the lock state. Player-tagged trigger entry and exit store the player
 * transform and open or close the animator. Teleport needs that stored transform, and
 * TeleportNoCheckPlayer does not.
 */
using DG.Tweening;
using Game;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Local teleport locked until the player's likes count reaches accessLikes; Current
/// holds the last teleport that started a jump.
/// </summary>
public class TeleportLocalController : MonoBehaviour
{
    public UnityEvent OnTeleport;
    /// <summary>
    /// GetRandomPoint picks from these, so the array must hold at least one point.
    /// </summary>
    [SerializeField] private Transform[] _points;

    public TeleportDescription teleportDescription;
    public bool isStartOpen;
    public int accessLikes;

    public Transform lockBubble;
    private IServices _services;

    private bool _isOpen;
    public Animator baseAnimator;

    public EffectDescription effectPlayer;

    /// <summary>
    /// Set before the player lookup in both teleport methods, so it changes even when no IPlayer
    /// service is found.
    /// </summary>
    public static TeleportLocalController Current;

    public Transform _playerTransform;

    public UnityEvent onUnlock;

    public UnityEvent EndTeleport;

    private void OnEnable()
    {
        ClientNetworkManager.OnInitAllServices += OnInitAllServices;
        if (_services == null)
            _services = ((ClientNetworkManager)NetworkManager.singleton).GetServices();

        // isStartOpen opens the animator on every enable, before any like check.
        if (isStartOpen)
        {
            _isOpen = true;
            if (baseAnimator != null)
                baseAnimator.SetTrigger("Enter");
        }

        if (lockBubble != null)
        {
            // The Count label is filled with the required likes even while the bubble is hidden.
            lockBubble.Find("Count").GetComponent<TextMeshPro>().text = accessLikes.ToString();
        }
    }

    private void OnDisable()
    {
        ClientNetworkManager.OnInitAllServices -= OnInitAllServices;
    }

    void OnInitAllServices(IServices services)
    {
        _services = services;
        _services.GetService<IClientReceiver>().OnSyncInventory += ChangeInventory;
    }

    bool IsLock()
    {
        // With no services or no IPlayer yet, the point counts as unlocked. Example: accessLikes 5
        // with 3 likes returns true, while 5 likes falls through to the final false.
        if (_services != null && _services.GetService<IPlayer>() != null)
        {
            int count = _services.GetService<IClientManager>().GetPlayerProfile(_services.GetService<IPlayer>().NetId).Inventory.GetCurrencyCount((byte)CurrencyTypes.Like);
            if (accessLikes > 0)
            {
                if (count < accessLikes)
                    return true;
            }
            else
            {
                return false;
            }
        }
        return false;
        
    }

    void ChangeInventory(IPlayer player)
    {
        // Only syncs for the local player's own NetId change the lock.
        if (player.NetId != _services.GetService<IClientManager>().LocalPlayerNetId)
            return;

        if (IsLock())
        {
            if (lockBubble != null)
            {
                lockBubble.gameObject.SetActive(true);
                lockBubble.Find("Count").GetComponent<TextMeshPro>().text = accessLikes.ToString();
            }
        }
        else if (lockBubble != null && lockBubble.gameObject.activeSelf)//is lock
        {
            // Reached only while the bubble is still active, so onUnlock fires once per unlock,
            // not on every sync.
            onUnlock.Invoke();
            lockBubble.gameObject.SetActive(false);
            _isOpen = true;
            if (baseAnimator != null)
                baseAnimator.SetTrigger("Enter");
        }
    }

    public Vector3 GetRandomPoint()
    {
        // Creates a new System.Random on each call and picks an index from 0 to _points.Length -
        // 1.
        System.Random rnd = new System.Random();
        return _points[rnd.Next(_points.Length)].position;
    }

    public void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.tag.Equals("Player"))
        {
            _playerTransform = other.transform;
            Enter();
        }

    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.tag.Equals("Player"))
        {
            _playerTransform = null;
            Exit();
        }

    }

    void Enter()
    {

        if (IsLock())
        {
            if (lockBubble != null)
            {
                lockBubble.gameObject.SetActive(true);
                lockBubble.Find("Count").GetComponent<TextMeshPro>().text = accessLikes.ToString();
            }
        }
        else if (lockBubble != null)
        {
            // Unlike ChangeInventory, an unlocked entry invokes onUnlock every time there is a
            // bubble, even if the bubble was already hidden.
            onUnlock.Invoke();
            lockBubble.gameObject.SetActive(false);
        }

        if (!_isOpen)
        {
            _isOpen = true;
            if (baseAnimator != null)
                baseAnimator.SetTrigger("Enter");
        }
    }

    void Exit()
    {
        if (_isOpen)
        {
            _isOpen = false;
            if (baseAnimator != null)
                baseAnimator.SetTrigger("Exit");
        }
    }

    public void TeleportNoCheckPlayer()
    {
        if (_services == null)
            _services = ((ClientNetworkManager)NetworkManager.singleton).GetServices();
        

        // Fetches services before IsLock, because IsLock treats missing services as unlocked.
        if (!IsLock())
        {
            if (_services == null)
                _services = ((ClientNetworkManager)NetworkManager.singleton).GetServices();
            Current = this;
            IPlayer _player = _services.GetService<IPlayer>();
            if (_player != null)
            {
                OnTeleport.Invoke();
                // The effect is applied with 0 at once. EndTeleport runs after 2 seconds, and the
                // same effect is applied with 1 after 4 seconds, both for the player captured
                // here.
                _player.CharacterView.GetEffectsController.ApplyEffect(effectPlayer.Id, 0, true, _player.NetId, _player.NetId);

                DOVirtual.DelayedCall(2f, () => {

                    EndTeleport.Invoke();

                });

                DOVirtual.DelayedCall(4f, () => {

                    _player.CharacterView.GetEffectsController.ApplyEffect(effectPlayer.Id, 1, true, _player.NetId, _player.NetId);

                });
            }
        }
    }

    public void Teleport()
    {
        // The stored Player transform is needed, so this works only while the player stands inside
        // the trigger.
        if (!IsLock() && _playerTransform != null)
        {
            Current = this;
            IPlayer _player = _services.GetService<IPlayer>();
            if (_player != null)
            {
                OnTeleport.Invoke();
                _player.CharacterView.GetEffectsController.ApplyEffect(effectPlayer.Id, 0, true, _player.NetId, _player.NetId);

                DOVirtual.DelayedCall(2f, () => {

                    EndTeleport.Invoke();

                });

                DOVirtual.DelayedCall(4f, () => {

                    _player.CharacterView.GetEffectsController.ApplyEffect(effectPlayer.Id, 1, true, _player.NetId, _player.NetId);

                });
            }
        }
    }
}
