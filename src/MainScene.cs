/*
 * Client entry scene. If autoLogin is set, it waits for the master server connection and logs in
 * with credentials derived from the device id. When the account does not exist, it registers and
 * then logs in again. A load-scene launch argument is also honoured. Public methods reset the
 * player profile and request entering the world, loading the loading scene on success.
 */
using Barebones.MasterServer;
using Barebones.Networking;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public class MainScene : MonoBehaviour {

    public SceneField LoadingScene;
    public AuthUiController AuthUi;
    public bool autoLogin;
    private void OnEnable () {
    }

    void Start () {
        // Keeps a reference assigned in the inspector and searches the scene only when none was
        // set.
        AuthUi = AuthUi ?? FindObjectOfType<AuthUiController>();

        if (autoLogin) {

            StartCoroutine(WaitForMasterToStart());
        }

        if (Msf.Args.IsProvided(Msf.Args.Names.LoadScene)) {

            SceneManager.LoadScene(Msf.Args.LoadScene);
        }
    }

    private void LoginSuccessful (AccountInfoPacket accountInfo) {
    }

    public void ResetPlayer () {
        Msf.Client.Profiles.ResetProfile((isSuccessful, error) => {
            if (!isSuccessful) {
                Logs.Error(error);
                return;
            }
            Debug.Log("PLAYER RESET");
        });
    }



    private IEnumerator WaitForMasterToStart () {
        var connection = Msf.Connection;

        // Checks once per frame, so the login attempt starts only after the connection reports
        // connected.
        while (!connection.IsConnected) {
            yield return null;
        }
        
        // The Guid constructor throws FormatException if the device identifier is not in GUID
        // form. Its 16 bytes become 24 Base64 characters ending in "==", so the value left after
        // the strip below has at most 22 characters.
        var cIdBytes = new System.Guid(SystemInfo.deviceUniqueIdentifier).ToByteArray();
        string pw = Convert.ToBase64String(cIdBytes);

        // Remove special chars
        pw = Regex.Replace(pw, "[/+=]", "");
        

        // The same derived string is used as both username and password, which ties each device to
        // one account.
        var data = new Dictionary<string, string>()
        {
            {"username", pw },
            {"password", pw },
            {"email", "example@example.com" },
        };

        if (SDKFacebook.Instance.IsLoggedIn) {
            data.Add("fb_uid", SDKFacebook.Instance.UserId);
        }

        Msf.Client.Auth.LogIn(data,
              (accountInfo, error) => {
                  if (accountInfo == null) {// if account not exist
                      // Registration is tried only when the error text matches this message
                      // exactly. Any other failed login simply returns.
                      if (error == "Couldn't find an account with this name" ) {
                          Msf.Client.Auth.Register(data, (successful, message) => {

                              if (!successful && message != null) {
                                  Debug.Log(message);
                                  return;
                              }

                              // The second login uses the username and password overload with the
                              // same values that were just registered.
                              Msf.Client.Auth.LogIn(data["username"], data["password"], (accountInfo2, error2) => {

                                  if (accountInfo2 == null) {
                                      Logs.Error(error2);
                                  }

                                  LoginSuccessful(accountInfo2);
                              });
                              Debug.Log("REGISTER Success");

                          });
                      }
                      
                      return;
                  }

                  LoginSuccessful(accountInfo);
              });
    }


    private IEnumerator ImitateGameServer () {

        // Builds a separate socket from the client factory instead of reusing Msf.Connection, and
        // the profile request below is sent over it.
        var connection = Msf.Advanced.ClientSocketFactory.Invoke();

        connection.Connect("127.0.0.1", 5000);

        while (!connection.IsConnected) {
            yield return null;
        }

        // GameServer settings
        string sceneName = "exampleplayer01";

        // Default profile that will be returned to us once we request it
        var defaultProfile = new ObservableServerProfile(sceneName)
        {
           new ObservableString((short)ProfilePropertyCodes.Name, ""),
           new ObservableDictionaryInt((short)ProfilePropertyCodes.Items, new Dictionary<int, int>()),
           new ObservableDictionaryInt((short)ProfilePropertyCodes.Skills, new Dictionary<int, int>()),
           new ObservableDictionaryInt((short)ProfilePropertyCodes.Gears, new Dictionary<int, int>()),
           new ObservableDictionaryInt((short)ProfilePropertyCodes.Stats, new Dictionary<int, int>()),
           new ObservableInt((short)ProfilePropertyCodes.Currency, 0)
        };

        // Populate profile values
        Msf.Server.Profiles.FillProfileValues(defaultProfile, (successful, error) => {
            if (!successful) {
                Logs.Error("Failed to retrieve profile values: " + error);
            }
            Debug.Log("FillProfileValues");
            var playerName = defaultProfile.GetProperty<ObservableString>((short)ProfilePropertyCodes.Name).Value;
            Debug.Log("NAME: " + playerName);
            var items = defaultProfile.GetProperty<ObservableDictionaryInt>((short)ProfilePropertyCodes.Items);
            var skills = defaultProfile.GetProperty<ObservableDictionaryInt>((short)ProfilePropertyCodes.Skills);
            var gears = defaultProfile.GetProperty<ObservableDictionaryInt>((short)ProfilePropertyCodes.Gears);
            var stats = defaultProfile.GetProperty<ObservableDictionaryInt>((short)ProfilePropertyCodes.Stats);
        }, connection);
    }

    public void OnEnterWorldClick () {
        // Sends 1 as the message payload. Only a Success status loads the loading scene. Any other
        // status logs the response text, or "Unknown error" when there is none.
        Msf.Connection.SendMessage((short)CustomMsgType.EnterWorld, 1, (status, response) => {
            if (status != ResponseStatus.Success) {
                Logs.Error("Failed to enter the world: " + response.AsString("Unknown error"));
                return;
            }
            SceneManager.LoadScene(LoadingScene.SceneName);
        });
    }
}
