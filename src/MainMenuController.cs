/*
 * Main menu flow on the Barebones master server client. Awake subscribes OnLoggedIn to the login
 * event and also calls it at once if already logged in, so either order ends there. NewGame logs
 * in as a guest behind a loading screen. OnLoggedIn sends message 101 and loads LoadingScene once
 * the server replies with success.
 */
using Barebones.MasterServer;
using Barebones.Networking;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenuController : MonoBehaviour {

    public SceneField LoadingScene;
    public GameObject canvansLoading;
    private void Awake()
    {
        Msf.Client.Auth.LoggedIn += OnLoggedIn;
        if (Msf.Client.Auth.IsLoggedIn)
            OnLoggedIn();
    }

    private void OnLoggedIn()
    {
        Msf.Connection.SendMessage((short)101, 1, (status, response) =>
        {
            if (status != ResponseStatus.Success)
            {
                Logs.Error("Failed to enter the world: " + response.AsString("Unknown error"));
                return;
            }

            SceneManager.LoadScene(LoadingScene.SceneName);
        });
    }

    public void NewGame()
    {
        canvansLoading.SetActive(true);
        var promise = Msf.Events.FireWithPromise(Msf.EventNames.ShowLoading, "Logging in");

        Msf.Client.Auth.LogInAsGuest((accInfo, error) =>
        {
            promise.Finish(null);
            // Only failure is handled here, by showing the error dialog and hiding the loading
            // canvas again; success continues through OnLoggedIn.
            if (accInfo == null)
            {
                Msf.Events.Fire(Msf.EventNames.ShowDialogBox, DialogBoxData.CreateError(error));
                Logs.Error(error);
                canvansLoading.SetActive(false);
            }
            
        });
    }

    public void Exit()
    {
        Application.Quit();
    }
}
