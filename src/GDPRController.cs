/*
 * Startup coroutine that waits one second, registers and initializes analytics if it is missing,
 * and switches on the sound manager. It then either shows a localized consent popup or loads the
 * loading scene directly. The PlayerPrefs key "GDPR" stays 0 until the popup button is pressed,
 * and once it is 1, later launches skip the popup.
 */
using UnityEngine;
using I2.Loc;
using UnityEngine.SceneManagement;
using System.Collections;

public class GDPRController : MonoBehaviour
{
    [SerializeField]
    private Game.IServices _services;
    [SerializeField]
    private GameObject _servicesHolder;
    [SerializeField]
    private GameObject _gameAnalitycsHolder;
    [SerializeField]
    private GameObject _soundManager;
    public Barebones.MasterServer.SceneField LoadingScene;

    private IEnumerator Start () {
        WaitForSeconds delay = new WaitForSeconds(1);
        yield return delay;
        _services = _servicesHolder.GetComponent<Game.IServices>();
        // Analytics is added only if absent, and Init receives the whole services collection so it
        // can reach other services.
        if (!_services.HasService<Game.IGameAnalytics>())
        {
            _services.AddService<Game.IGameAnalytics>(_gameAnalitycsHolder.GetComponent <Game.IGameAnalytics>());
            _services.GetService<Game.IGameAnalytics>().Init(_services);
        }
        _soundManager.SetActive(true);
        if (PlayerPrefs.GetInt("GDPR", 0) == 0)
        {
            _services.GetService<Game.IGameAnalytics>().Screen("gdpr");
            MNPopup gdprpopup = new MNPopup(LocalizationManager.GetTranslation("GDPR/Title"), LocalizationManager.GetTranslation("GDPR/Content"));
            var text = LocalizationManager.GetTranslation("GDPR/ButtonSignUp");
            // This action is the only way forward from the popup. It logs the button, stores the
            // consent flag, and only then loads the loading scene.
            gdprpopup.AddAction(text, () => 
            {
                _services.GetService<Game.IGameAnalytics>().Action("btn_ok_gdpr");
                PlayerPrefs.SetInt("GDPR", 1);
                Debug.Log ("Ok action callback");
                SceneManager.LoadScene(LoadingScene.SceneName);
            });
            gdprpopup.Show();
        }else{
            SceneManager.LoadScene(LoadingScene.SceneName);
        }
	}
}
