/*
 * Finds an ISoundManager on the holder at Start; the Test menu entry plays one fixed sound with 1f
 * as the second argument.
 */
using Game;
using UnityEngine;
using UnityEngine.UI;

public class TestSoundManager : MonoBehaviour
{
    public GameObject SoundManagerHolder;
    public Button TestButton;

    private ISoundManager _soundManager;

    private void Start()
    {
        _soundManager = SoundManagerHolder.GetComponent<ISoundManager>();
    }

    [ContextMenu("Test")]
    private void Test()
    {
        _soundManager.PlaySfxSound(Sounds.ml_club_trance_1, 1f);
    }
}
