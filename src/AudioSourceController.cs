/*
 * Enables or disables this object's AudioSource based on how far the main camera is from it,
 * checking only once per _updateDelay seconds instead of every frame. Distance uses x and y only,
 * and this object's position is read once in Start.
 */
using UnityEngine;

public class AudioSourceController : MonoBehaviour
{
    [SerializeField]
    private float _updateDelay = 1f;
    [SerializeField]
    private float _enableDistance = 15;

    private float _timer;
    private Transform _listenerTransform;
    private Vector2 _position;
    private AudioSource _audio;

    private void Start()
    {
        _listenerTransform = Camera.main.transform;
        _position = transform.position;
        _audio = GetComponent<AudioSource>();
    }

    private void Update()
    {
        _timer += Time.deltaTime;
        // The leftover time is discarded when the timer resets. With a delay of 1, frames adding
        // up to 1.02 seconds trigger one check and restart counting from 0.
        if (_timer > _updateDelay)
        {
            _timer = 0f;
            var distance = Vector2.Distance(new Vector2(_listenerTransform.position.x, _listenerTransform.position.y), _position);
            if (distance < _enableDistance)
            {
                if (!_audio.enabled)
                {
                    _audio.enabled = true;
                    // Playback restarts on the DSP clock only when the source comes back into
                    // range. A source that is already enabled keeps playing untouched.
                    _audio.PlayScheduled(AudioSettings.dspTime);
                }
            }
            else
            {
                _audio.enabled = false;
            }
        }
    }
}
