/*
 * Keeps the lock bubble, the teleport bubble, the button collider and the button material in step
 * with the local player's like count. Inventory syncs reach ChangeInventory only after
 * OnInitAllServices hands over the services. A Player-tagged collider entering the trigger runs
 * the same check in Enter before the opening animation plays. Start must run before either path,
 * because both write to the renderer that Start caches.
 */
using Game;
using Mirror;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Club entrance that stays locked until the local player's count of likes reaches
/// storeData.AccessLikes; the teleport button only becomes clickable once unlocked.
/// </summary>
public class SecurityEntranceClubCtrl : MonoBehaviour
{
    public Animator itemsAnimator;
    public Transform lockBubble;
    public Transform teleportBubble;
    public SpriteButton teleportButton;

    /// <summary>
    /// Records whether the Enter trigger was sent, so repeated entries or exits fire each animator
    /// trigger only once per change of state.
    /// </summary>
    private bool _isOpen;
    IServices _services;
    public StoreDetails storeData;
    public PlayerTeleportToAnotherZone teleport;

    [SerializeField] private Material _defaultMaterial;
    [SerializeField] private Material _glareMaterial;

    private SpriteRenderer _teleportButtonRenderer;

    private void OnEnable()
    {
        ClientNetworkManager.OnInitAllServices += OnInitAllServices;
        // Resubscribes on re-enable only if services were already delivered; before that,
        // OnInitAllServices does the subscribing.
        if (_services != null)
            _services.GetService<IClientReceiver>().OnSyncInventory += ChangeInventory;
    }

    private void OnDisable()
    {
        ClientNetworkManager.OnInitAllServices -= OnInitAllServices;
        if (_services != null)
            _services.GetService<IClientReceiver>().OnSyncInventory -= ChangeInventory;
    }

    void OnInitAllServices(IServices services)
    {
        // Removes the handler from the previous receiver first, so a second initialization leaves
        // no duplicate handler.
        if (_services != null)
            _services.GetService<IClientReceiver>().OnSyncInventory -= ChangeInventory;
        _services = services;
        _services.GetService<IClientReceiver>().OnSyncInventory += ChangeInventory;
    }

    void Start()
    {
        _teleportButtonRenderer = teleportButton.GetComponent<SpriteRenderer>();
        _teleportButtonRenderer.material = _defaultMaterial;

        teleportButton.m_OnClick.AddListener(Teleport);
        // The button starts out unclickable and stays that way until a like check finds the
        // entrance unlocked.
        teleportButton.GetComponent<BoxCollider2D>().enabled = false;

        lockBubble.gameObject.SetActive(false);
    }

    bool IsLock()
    {
        int count = _services.GetService<IClientManager>().GetPlayerProfile(_services.GetService<IPlayer>().NetId).Inventory.GetCurrencyCount((byte)CurrencyTypes.Like);

        // A value of AccessLikes that is zero or below never locks. Example: with AccessLikes 10
        // and 7 likes the entrance is locked, and with 10 likes it is open.
        if (storeData.AccessLikes > 0)
        {
            if (count < storeData.AccessLikes)
                return true;
        }
        return false;
    }

    void ChangeInventory(IPlayer player)
    {
        // Sync events for other players are ignored, so only the local player's inventory changes
        // the lock state.
        if (player.NetId != _services.GetService<IClientManager>().LocalPlayerNetId)
            return;

        if (IsLock())
        {
            if (lockBubble != null)
            {
                lockBubble.gameObject.SetActive(true);
                // Finds a child named Count and shows the required likes, not the player's current
                // count.
                lockBubble.Find("Count").GetComponent<TextMeshPro>().text = storeData.AccessLikes.ToString();
            }
            teleportBubble.gameObject.SetActive(false);
            teleportButton.GetComponent<BoxCollider2D>().enabled = false;
            _teleportButtonRenderer.material = _defaultMaterial;
        }
        else
        {
            if (lockBubble != null)
                lockBubble.gameObject.SetActive(false);
            teleportBubble.gameObject.SetActive(true);
            teleportButton.GetComponent<BoxCollider2D>().enabled = true;
            _teleportButtonRenderer.material = _glareMaterial;
        }
    }

    public void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.tag.Equals("Player"))
            Enter();
    }

    /// <summary>
    /// Unlike entry, any collider that leaves the trigger closes the entrance, whatever its tag.
    /// </summary>
    private void OnTriggerExit2D(Collider2D other)
    {
        Exit();
    }

    void Enter()
    {
        if (IsLock())
        {
            if (lockBubble != null)
            {
                lockBubble.gameObject.SetActive(true);
                lockBubble.Find("Count").GetComponent<TextMeshPro>().text = storeData.AccessLikes.ToString();
            }
            teleportBubble.gameObject.SetActive(false);
            teleportButton.GetComponent<BoxCollider2D>().enabled = false;
            _teleportButtonRenderer.material = _defaultMaterial;
        }
        else
        {
            if (lockBubble != null)
                lockBubble.gameObject.SetActive(false);
            teleportBubble.gameObject.SetActive(true);
            teleportButton.GetComponent<BoxCollider2D>().enabled = true;
            _teleportButtonRenderer.material = _glareMaterial;
        }
        if (!_isOpen)
        {
            _isOpen = true;
            if (itemsAnimator != null)
                itemsAnimator.SetTrigger("Enter");
        }
    }

    void Exit()
    {
        if (_isOpen)
        {
            _isOpen = false;
            if (itemsAnimator != null)
                itemsAnimator.SetTrigger("Exit");
        }
    }

    /// <summary>
    /// Opening goes through Enter, so each toggle to open runs the like check again.
    /// </summary>
    public void OpenHide()
    {
        if (_isOpen)
            Exit();
        else
            Enter();
    }

    /// <summary>
    /// The GameObject that SpriteButton passes in is ignored, and the move is handed to the
    /// teleport component.
    /// </summary>
    void Teleport(GameObject item)
    {
        teleport.OnTeleportClick();
        Debug.Log("TELEPORT");
    }
}
