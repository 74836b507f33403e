/*
 * Turns a pointer press on a sprite into a click. A click plays the chosen sound through the sound
 * service, invokes m_OnClick with its own GameObject, then plays the optional audio source and
 * restarts the optional particle object. Services are fetched from the network manager on enable
 * and are replaced whenever OnInitAllServices fires.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Game;
using Mirror;

public class SpriteButton : MonoBehaviour, IPointerDownHandler
{
    public Sounds sfx = Sounds.ok;
    public bool enableSfx = true;
    private ISoundManager _soundManager;
    private IServices _services;
    public SpriteRenderer spriteRenderer;
    public SpriteRenderer iconSpriteRenderer;
    public UnityEngine.Object Data;
    public bool uiOverClick;

    [SerializeField] private AudioSource _audioSource;

    [SerializeField] private GameObject _particleSystem;

    [Serializable]
    public class DemoCallback : UnityEvent<GameObject> { }

    [SerializeField]
    public DemoCallback m_OnClick = new DemoCallback();

    private void OnEnable()
    {
        Game.ClientNetworkManager.OnInitAllServices += OnInitAllServices;

        if (_services == null)
            _services = ((Game.ClientNetworkManager)NetworkManager.singleton).GetServices();
    }

    private void OnDisable()
    {
        Game.ClientNetworkManager.OnInitAllServices -= OnInitAllServices;
    }

    void OnInitAllServices(IServices services)
    {
        _services = services;
    }

    private void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        // Awake sets the tag to ActionObject, overwriting any tag set in the editor.
        gameObject.tag = "ActionObject"; 
    }

    public void OnPointerDown(PointerEventData data)
    {
        OnMouseUpAsButtonOld();
    }

    void OnMouseUpAsButtonOld()
    {
        bool haveObjectUI = false;
        if (!uiOverClick) haveObjectUI = false;

        // haveObjectUI is false on every path here, so only a disabled component stops the click.
        if (!enabled || haveObjectUI == true) return; 

        if (enableSfx)
        {
            if (_soundManager == null)
                _soundManager = _services.GetService<ISoundManager>();
            _soundManager.PlaySfxSound(sfx, 1f);
        }

        if (m_OnClick != null)
            m_OnClick.Invoke(gameObject);

        if (_audioSource != null)
            _audioSource.Play();

        if (_particleSystem != null)
        {
            // Turning the object off and then on restarts it from the beginning.
            _particleSystem.SetActive(false);
            _particleSystem.SetActive(true);
        }
    }
}
