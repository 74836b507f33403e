/*
 * Handles the in-game account menu: starting over, re-entering a world, and quitting.
 * OnResetProgressUser asks for confirmation, then ResetPlayer resets the server profile. Only
 * after that succeeds does it wipe PlayerPrefs, seed the first level and enter World1.
 * OnEnterWorldClick sends the level, world, new-game flag and build version to the master server
 * and loads the transition scene on success. Logout stores the current level, then disconnects,
 * stops the host and quits. Init must supply services before any method that reports analytics
 * runs.
 */
using System.Collections.Generic;
using Barebones.MasterServer;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using EVLAVIK;
using Game;
using Barebones.Networking;
using Mirror;

public class LogoutBoxModel : DictionaryModel
{
	private IServices _services;

	public void Init(IServices services)
	{
		_services = services;
	}

    /// <summary>
    /// Only the confirm button's callback resets progress; cancel does nothing beyond the analytics
    /// event already sent.
    /// </summary>
    public void OnResetProgressUser()
    {
        _services.GetService<IGameAnalytics>().Action("new_game_ old_user_btn_clk");
        DialogBoxModel.ShowDialog(
                    LocalizationManager.GetTranslation("MainMenu/Windows_New_Game_Titile"),
                    LocalizationManager.GetTranslation("MainMenu/Windows_New_Game_Content"),
                    string.Empty,
                    DialogBoxModel.Buttons.OkCancel,
                    null,
                    () =>
                    {
                        ResetPlayer();
                    },
                    null,
                    null);
    }

    void ResetPlayer()
    {
        Debug.Log("ResetPlayer");
        // Local data is cleared only after the server confirms the reset; on failure the error is
        // logged and PlayerPrefs stay as they were.
        Msf.Client.Profiles.ResetProfile((isSuccessful, error) =>
            {
                if (!isSuccessful) {
                    Logs.Error(error);
                    return;
                }

                PlayerPrefs.DeleteAll();
                PlayerPrefs.DeleteKey("TUTORIAL");
                PlayerPrefs.DeleteKey("SET_NAME");
                PlayerPrefs.DeleteKey("SHARES");
                PlayerPrefs.DeleteKey("START_TUTORIAL");

                // After the wipe, ENTER_LEVEL and the GDPR flag are written back so the new game
                // starts at Level1 with consent already recorded.
                PlayerPrefs.SetString("ENTER_LEVEL", "Level1");

                PlayerPrefs.SetInt("GDPR", 1);

                OnEnterWorldClick("World1");
            });
    }

    /// <summary>
    /// WORLD_ID is saved first so a retry or a later continue reuses the same world.
    /// </summary>
    public void OnEnterWorldClick(string idWorld = "World1", bool isNewGame = true)
    {
        PlayerPrefs.SetString("WORLD_ID", idWorld);
        // The arguments are joined with commas: level, world, flag and version. The bool formats
        // as True or False, for example "Level1,World1,True,<version>".
        var args = string.Format("{0},{1},{2},{3}",
            PlayerPrefs.GetString("ENTER_LEVEL", "Level1"),
            idWorld,
            isNewGame,
            CurrentBundleVersion.version);


        // Message opcode 101 is the enter-world request; the response arrives asynchronously in
        // this callback.
        Msf.Connection.SendMessage(101, args, (status, response) =>
        {
            if (status != ResponseStatus.Success)
            {
                var error = response.AsString("Unknown error");

                // A "World Filled" reply ends the attempt with no dialog and no analytics error.
                if (error == "World Filled")
                {
                    return;
                }

                string details = "Failed to enter the world: " + response.AsString("Unknown error");
                _services.GetService<IGameAnalytics>().Error(0, "failed_to _nter", new System.Collections.Generic.Dictionary<string, object>{ { "details", details }  });

                // The Refresh button retries with the saved WORLD_ID and the default isNewGame of
                // true.
                ErrorDialogBoxModel.ShowDialog(0,
					"Failed to enter the world: " + response.AsString("Unknown error"),
					ErrorDialogBoxModel.Buttons.Refresh,
					null,
					() =>
					{
						OnEnterWorldClick(PlayerPrefs.GetString("WORLD_ID", "World1"));
					},
					null);
                Logs.Error("Failed to enter the world: " + response.AsString("Unknown error"));
                return;
            }

            SceneManager.LoadScene("TransitionBtZones");

        });
    }

    public void Logout()
	{

        _services.GetService<IGameAnalytics>().Action("logout_btn_clk");

        // Keeps the scene name up to the first underscore, so a scene named Level2_A stores Level2
        // as the level to re-enter.
        string idLevel = SceneManager.GetActiveScene().name.Split('_')[0];


        PlayerPrefs.SetString("ENTER_LEVEL", idLevel);
        // EXIT_TO_MENU is set before disconnecting so the room connector can see the exit was
        // requested.
        UnetRoomConnector.EXIT_TO_MENU = true;
        NetworkManager.singleton.client.Disconnect();
        NetworkManager.singleton.StopHost();
		Application.Quit();
	}

}
