/*
 * Locks a zone exit behind the local player's like count, publishes its exit position through a
 * static field and applies the player's effect on teleport. Services arrive only through
 * OnInitAllServices, which also subscribes ChangeInventory, so IsLock must not run before that.
 * Player-tagged trigger entry and exit store the player transform and drive the animator, and
 * Teleport requires that transform.
 */
using DG.Tweening;
using Game;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class TeleportToAnotherZoneController : MonoBehaviour
{

    public bool isStartOpen;

    public int accessLikes;

    public Transform lockBubble;
    private IServices _services;

    private bool _isOpen;
    public Animator baseAnimator;

    public EffectDescription effectPlayer;

    private Transform _playerTransform;

    public UnityEvent onUnlock;

    public Transform exitPosition;

    /// <summary>
    /// Holds the exit of the last zone whose Teleport passed both checks and found a player.
    /// </summary>
    public static Vector3 PositonExit;

    private void OnEnable()
    {
        ClientNetworkManager.OnInitAllServices += OnInitAllServices;
        if (isStartOpen)
        {
            _isOpen = true;
            if (baseAnimator != null)
                baseAnimator.SetTrigger("Enter");
        }

        if (lockBubble != null)
        {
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
        // Only the IPlayer check guards this, and with no player the zone counts as unlocked.
        // Example: accessLikes 3 with 3 likes is unlocked.
        if (_services.GetService<IPlayer>() != null)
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
        // Syncs for players other than the local one are ignored.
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
            // Runs only while the bubble is shown, so unlocking happens once per lock.
            onUnlock.Invoke();
            lockBubble.gameObject.SetActive(false);
            _isOpen = true;
            if (baseAnimator != null)
                baseAnimator.SetTrigger("Enter");
        }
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
            // An unlocked entry fires onUnlock each time there is a bubble.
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

    public void Teleport()
    {
        // IsLock is evaluated twice, once for the log and once for the condition.
        Debug.Log("TELEPORT " + IsLock());
        if (!IsLock() && _playerTransform != null)
        {
            Debug.Log("TELEPORT 1 ");
            IPlayer _player = _services.GetService<IPlayer>();
            if (_player != null)
            {
                // The exit position is stored before the effect is applied with 0, and no later
                // step follows here.
                PositonExit = exitPosition.position;
                _player.CharacterView.GetEffectsController.ApplyEffect(effectPlayer.Id, 0, true, _player.NetId, _player.NetId);
            }
        }
    } 
}
