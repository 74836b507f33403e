using Barebones.MasterServer;
using EVLAVIK;
using Game;
using UnityEngine;

/// <summary>
/// The main menu screen: starts the menu's models, shows the menu (with Continue when a world
/// was entered before) and enters a world.
/// </summary>
public class UIMainMenuController : MonoBehaviour
{
    public static UIMainMenuController Instance { get; private set; }

    public GameObject fpsHolder;

    [SerializeField] private GameObject _gameAnalitycsHolder;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        IServices services = FindObjectOfType<Services>();
        // The menu's models report to analytics, as the consent screen and the zone do.
        if (!services.HasService<IGameAnalytics>())
        {
            services.AddService<IGameAnalytics>(_gameAnalitycsHolder.GetComponent<IGameAnalytics>());
            services.GetService<IGameAnalytics>().Init(services);
        }
        var mainMenu = ModelManager.Instance.GetModel<MainMenuModel>();
        mainMenu.Init(services);
        ModelManager.Instance.GetModel<LogoutBoxModel>().Init(services);
        mainMenu.ShowButtonContinue = PlayerPrefs.HasKey("WORLD_ID");
        ViewManager.Instance.ShowView<MainMenuModel>();
        Msf.Client.Auth.LoggedIn += OnLoggedIn;
        if (Msf.Client.Auth.IsLoggedIn)
        {
            OnLoggedIn();
        }
    }

    private void OnDestroy()
    {
        Msf.Client.Auth.LoggedIn -= OnLoggedIn;
    }

    /// <summary>
    /// The id the options copy: the player's account on the master.
    /// </summary>
    private void OnLoggedIn()
    {
        ModelManager.Instance.GetModel<MainMenuOptionsModel>().IdUser = Msf.Client.Auth.AccountInfo.Username;
    }

    /// <summary>
    /// The same request as the in-game logout box makes: message 101, then the transition scene.
    /// </summary>
    public void OnEnterWorldClick(string idWorld = "World1", bool isNewGame = true)
    {
        ModelManager.Instance.GetModel<LogoutBoxModel>().OnEnterWorldClick(idWorld, isNewGame);
    }
}
