using Barebones.MasterServer;
using System.Collections;
using UnityEngine;
using System.Text.RegularExpressions;
using System.IO;
using System;

public class ProfilesTestScript : MonoBehaviour {

    string _username;
    ObservableDictStringInt _serverInventory;

    private void Start() {
    }

    IEnumerator WaitForMasterToStart() {

        var master = FindObjectOfType<MasterServerBehaviour>();

        // Waits at least one frame, then checks IsRunning once per frame.
        do {
            yield return null;
        } while (!master.IsRunning);

        var profilesModule = FindObjectOfType<ProfilesModule>();
        StartCoroutine(ImitateClient());
    }

    IEnumerator ImitateClient() {

        var connection = Msf.Connection;
        connection.Connect("127.0.0.1", 5000);

        while (!connection.IsConnected) {
            yield return null;
        }

        string str = SystemInfo.deviceUniqueIdentifier;
        // The identifier is cut to 32 characters, so that Guid.Parse can read it as 32 hex digits;
        // any other format makes it throw.
        if (str.Length > 32) str = str.Substring(0, 32);
        // The 16 GUID bytes become base64 with "/", "+" and "=" removed, and the result is
        // lowercased; this string serves as both username and password.
        string str2 = Regex.Replace(Convert.ToBase64String(Guid.Parse(str).ToByteArray()), "[/+=]", "");
        str2 = str2.ToLower();
        Debug.Log(str2);
        var data = new System.Collections.Generic.Dictionary<string, string> {
            { "username", str2 },
            { "password", str2 },
            { "email", "example@example.com" },
        };
        // Fire a request to log him in
        Msf.Client.Auth.LogIn(str2, str2, (accountInfo, error) => {

            if (accountInfo == null) {
                // Registration is tried only when the error text equals this message exactly; any
                // other login error is dropped silently.
                if (error == "Couldn't find an account with this name") {
                    Msf.Client.Auth.Register(data, (successful, message) => {
                        if (!successful && message != null) {
                            Debug.Log(message);
                            return;
                        }
                        // A second login follows a successful registration so that the account
                        // info comes from a real login.
                        Msf.Client.Auth.LogIn(data["username"], data["password"], (accountInfo2, error2) => {
                            if (accountInfo2 == null) {
                                Logs.Error(error2);
                            }
                            LoginSuccessful(accountInfo);
                        });
                        Debug.Log("REGISTER Success");
                    });
                }
                return;
            }

            LoginSuccessful(accountInfo);
        }, connection);
    }

    private void LoginSuccessful(AccountInfoPacket accountInfo) {
        StartCoroutine(ImitateGameServer());
    }

    IEnumerator ImitateGameServer() {
        // Uses a separate socket, so this side talks to the master as a server over its own
        // connection.
        var connection = Msf.Advanced.ClientSocketFactory();

        connection.Connect("127.0.0.1", 5000);

        while (!connection.IsConnected) {
            yield return null;
        }
        string str = SystemInfo.deviceUniqueIdentifier;
        if (str.Length > 32) str = str.Substring(0, 32);
        // Must produce the same name as in ImitateClient, so the profile filled here belongs to
        // the account that just logged in.
        string str2 = Regex.Replace(Convert.ToBase64String(Guid.Parse(str).ToByteArray()), "[/+=]", "");
        str2 = str2.ToLower();
        // First off we create a basic profile for that player
        var defaultProfile = PlayerProfilesModule.CreateProfileInServer(str2);

        // This is important, because it fetches the profile properties from
        // master server (mongodb or other)
        Msf.Server.Profiles.FillProfileValues(defaultProfile, (successful, error) => {
            if (!successful) {
                Logs.Error(error);
                return;
            }

            foreach (var itemrr in defaultProfile.GetProperty<ObservableDictIntString>(ProfileKeys.MissionsData).Pairs)
            {
                // Each stored entry is unescaped before parsing, the reverse of the EscapeString
                // call used when writing below.
                var missionStateJson = JsonUtility.FromJson<SharesDatabaseData>(Regex.Unescape(itemrr.Value));
                Debug.Log(Regex.Unescape(itemrr.Value));
            }

            var getMissSave = File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "SharesDatabase.json"));
                Debug.Log(getMissSave);
                // The file text is escaped and stored under entry 1 of the missions data.
                defaultProfile.GetProperty<ObservableDictIntString>(ProfileKeys.MissionsData).SetValue(1, SimpleJSON.EscapeString(getMissSave));


        }, connection);
    }
}
