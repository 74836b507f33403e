/*
 * Plays an animator and optional sounds when a Player-tagged collider enters or leaves the 2D
 * trigger, or when OpenHide toggles it. The _isOpen flag makes Enter and Exit act only on a real
 * change of state, so repeated triggers do not replay animations or sounds.
 */
using UnityEngine;

public class AnimationEnableTrigger : MonoBehaviour
{
    public Animator baseAnimator;
    
    [SerializeField]
    private AudioSource _audio;
    [SerializeField]
    private Game.Sounds _onEnterSound = Game.Sounds.none;
    [SerializeField]
    private Game.Sounds _onStaySound = Game.Sounds.none;
    [SerializeField]
    private Game.Sounds _onExitSound = Game.Sounds.none;
    private Game.IServices _services;
    private Game.ISoundManager _soundManager;

    private bool _isOpen;

    private void Start()
    {
        // Services and the sound manager are fetched only when an AudioSource is assigned, and
        // every sound call sits behind the same check.
        if (_audio != null)
        {
            _services = ((Game.ClientNetworkManager)Mirror.NetworkManager.singleton).GetServices();
            _soundManager = _services.GetService<Game.ISoundManager>();
        }
    }

    public void OpenHide()
    {
        if (_isOpen == true)
        {
            Exit();
        }
        else
        {
            Enter();
        }
    }

    void Enter()
    {
        if (_isOpen == false)
        {
            _isOpen = true;
            if (baseAnimator != null)
                baseAnimator.SetTrigger("Enter");
            
            if (_audio != null)
            {
                // The stay sound plays through the assigned AudioSource, while the enter sound
                // plays at this object's position using the source's min and max distance as its
                // range.
                if (_onStaySound != Game.Sounds.none)
                    _soundManager.Play2DSound(_audio, _onStaySound);
                
                if (_onEnterSound != Game.Sounds.none)
                    _soundManager.Play2DSound(transform.position,_onEnterSound,new Vector2(_audio.minDistance,_audio.maxDistance),0F,1);
            }
        }
    }

    void Exit()
    {
        if (_isOpen)
        {
            _isOpen = false;
            if (baseAnimator != null)
                baseAnimator.SetTrigger("Exit");
            
            if (_audio != null)
            {
                if (_onExitSound != Game.Sounds.none)
                    _soundManager.Play2DSound(_audio, _onExitSound, false);
            }
        }
    }

    public void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.tag.Equals("Player"))
        {
            Enter();
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.tag.Equals("Player"))
        {
            Exit();
        }
    }
}
