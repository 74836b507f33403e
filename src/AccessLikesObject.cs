/*
 * Gates an area behind a number of Like currency points held by the local player. Once services
 * arrive through ClientNetworkManager.OnInitAllServices, every inventory sync re-checks the lock.
 * Entering the 2D trigger also re-checks it, shows or hides the lock bubble and opens the
 * animator, while leaving closes it. Teleport works only while unlocked with a player inside, and
 * stores the exit point in a static before applying the effect to the local player.
 */
using Game;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class AccessLikesObject : MonoBehaviour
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
    /// Static, so it holds the last exit position written by any instance.
    /// </summary>
    public static Vector3 PositonExit;

    private void OnEnable()
    {
        // Subscribed on every enable and removed in OnDisable, so a disabled object receives no
        // services.
        ClientNetworkManager.OnInitAllServices += OnInitAllServices;
        
        if (isStartOpen)
        {
            _isOpen = true;
            if (baseAnimator != null)
            {
                baseAnimator.SetTrigger("Enter");
            }
        }

        if (lockBubble != null)
        {
            // The bubble's Count child always shows the required total, not the amount still
            // missing.
            lockBubble.Find("Count").GetComponent<TextMeshPro>().text = accessLikes.ToString();
        }
    }
    
    private void OnDisable()
    {
        ClientNetworkManager.OnInitAllServices -= OnInitAllServices;
    }

    private void OnInitAllServices(IServices services)
    {
        _services = services;

        _services.GetService<IClientReceiver>().OnSyncInventory += ChangeInventory;
    }

    /// <summary>
    /// Locked only when a positive price exceeds the player's Like count: accessLikes 10 with 7
    /// likes gives true, and accessLikes 0 is never locked. With no IPlayer service it reports
    /// unlocked. Needs _services set first.
    /// </summary>
    bool IsLock()
    {
        if (_services.GetService<IPlayer>() != null)
        {
            int countLikes = (int) _services.GetService<IClientManager>()
                .GetPlayerProfile(_services.GetService<IPlayer>().NetId).Inventory.GetCurrencyCount((byte)CurrencyTypes.Like);

            if (accessLikes > 0 && countLikes < accessLikes)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
            
    }

    private void ChangeInventory(IPlayer player)
    {
        // Syncs for other players are ignored, since the lock depends only on the local player's
        // likes.
        if (player.NetId != _services.GetService<IClientManager>().LocalPlayerNetId)
        {
            return;
        }
        
        if (IsLock())
        {
            if (lockBubble != null)
            {
                lockBubble.gameObject.SetActive(true);
                lockBubble.Find("Count").GetComponent<TextMeshPro>().text = accessLikes.ToString();
            }
        }
        else
        {
            if (lockBubble != null)
            {
                // Unlocking reacts only if the bubble was visible, so onUnlock fires once on the
                // change from locked to unlocked rather than on every sync.
                if (lockBubble.gameObject.activeSelf)
                {
                    onUnlock.Invoke();
                    lockBubble.gameObject.SetActive(false);
                    _isOpen = true;
                    if (baseAnimator != null)
                    {
                        baseAnimator.SetTrigger("Enter");
                    }
                }
            }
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

    void OnTriggerExit2D(Collider2D other)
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
        else
        {
            if (lockBubble != null)
            {
                // Unlike ChangeInventory, this runs on every entry while unlocked, so onUnlock can
                // fire repeatedly.
                onUnlock.Invoke();
                lockBubble.gameObject.SetActive(false);
            }

        }

        // The animator enters on entry whether or not the area is locked; only the bubble reflects
        // the lock.
        if (_isOpen == false)
        {
            _isOpen = true;
            if (baseAnimator != null)
            {
                baseAnimator.SetTrigger("Enter");
            }
        }
    }

    void Exit()
    {
        if (_isOpen)
        {
            _isOpen = false;

            if (baseAnimator != null)
            {
                baseAnimator.SetTrigger("Exit");
            }
            
            
        }
    }

    public void Teleport()
    {
        Debug.Log("TELEPORT " + IsLock().ToString());
        if (!IsLock() && _playerTransform != null)
        {
            Debug.Log("TELEPORT 1 ");
            IPlayer player = _services.GetService<IPlayer>();
            if (player != null)
            {
                // The exit position is stored before the effect is applied; the player's NetId is
                // passed for both of the last two arguments.
                PositonExit = exitPosition.position;
                player.CharacterView.GetEffectsController.ApplyEffect(effectPlayer.Id, 0,true,player.NetId,player.NetId);
            }
        }
    }
}
