using Game;
using UnityEngine;

/// <summary>
/// The first-visit tutorial: its steps are the things a new player is shown how to do (buy an
/// emoji, send it, defeat the tutorial bot, change clothes in the wardrobe), each counted once, in
/// any order; the steps done are kept under "TUTORIAL" in PlayerPrefs.
/// </summary>
public class TutorialManager : MonoBehaviour, ITutorialManager
{
    private const string StepsKey = "TUTORIAL";
    private const int BuyEmojiStep = 1;
    private const int SendSmileStep = 2;
    private const int DestroyBotStep = 4;
    private const int CustomizationStep = 8;

    [SerializeField] private bool _enableTutorial = true;
    [SerializeField] private GameObject _animEmojiDrag;
    [SerializeField] private GameObject _facebookButton;

    private int _steps;
    private bool _isWork;

    public bool IsEnableTutorial => _enableTutorial;

    public bool IsWorkTutorial => _isWork;

    public int GetStepTutorial
    {
        get
        {
            int count = 0;
            for (int steps = _steps; steps != 0; steps >>= 1)
            {
                count += steps & 1;
            }
            return count;
        }
    }

    public void Init(IServices services)
    {
        OnInitTutorial();
    }

    public void OnInitTutorial()
    {
        _steps = PlayerPrefs.GetInt(StepsKey, 0);
        _isWork = _enableTutorial && !PlayerPrefs.HasKey("IS_END_TUTROAIL");
    }

    /// <summary>
    /// After an emoji is bought, a hand shows how to drag it onto someone.
    /// </summary>
    public void ShowAnimEmojiDrag()
    {
        if (!_isWork)
        {
            return;
        }
        Done(BuyEmojiStep);
        if (_animEmojiDrag != null)
        {
            _animEmojiDrag.SetActive(true);
        }
    }

    public void OnSendSmile(int idSmile)
    {
        if (_animEmojiDrag != null)
        {
            _animEmojiDrag.SetActive(false);
        }
        Done(SendSmileStep);
    }

    public void OnDestroyBot()
    {
        Done(DestroyBotStep);
    }

    public void OnExitCustomization(int id = 0)
    {
        Done(CustomizationStep);
    }

    public void ShowTeleport(int step)
    {
    }

    public void HideFacebookBtn()
    {
        if (_facebookButton != null)
        {
            _facebookButton.SetActive(false);
        }
    }

    public void EndTutorial()
    {
        _isWork = false;
        if (_animEmojiDrag != null)
        {
            _animEmojiDrag.SetActive(false);
        }
    }

    private void Done(int step)
    {
        if (!_isWork || (_steps & step) != 0)
        {
            return;
        }
        _steps |= step;
        PlayerPrefs.SetInt(StepsKey, _steps);
    }
}
