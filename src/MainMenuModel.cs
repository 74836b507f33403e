/*
 * Main menu model. It shows the build version and swaps the New Game button image depending on
 * whether Continue is available. NewGame either asks to confirm a reset of existing progress or,
 * for a player with nothing to continue, clears PlayerPrefs and enters World1 directly.
 * ContinueGame marks the start tutorial as seen and re-enters the saved world as a non-new game.
 * World entry goes through UIMainMenuController, and Init must supply services before any button
 * handler runs.
 */
using Barebones.MasterServer;
using I2.Loc;
using UnityEngine;
using EVLAVIK;
using Game;

public class MainMenuModel : DictionaryModel
{
	private IServices _services;

	public void Init(IServices services)
	{
		_services = services;
	}

	public string Version
	{
		get { return GetProperty<string>("Version"); }
		set { SetProperty("Version", value); }
	}

	public string ImageButtonNew
	{
		get { return GetProperty<string>("ImageButtonNew"); }
		set { SetProperty("ImageButtonNew", value); }
	}

	/// <summary>
	/// Continue starts hidden, which through the setter also selects the new_game4 image.
	/// </summary>
	public MainMenuModel()
    {
		ShowButtonContinue = false;
		Version = "Version: " + CurrentBundleVersion.version;
    }

	/// <summary>
	/// The setter keeps the New Game image in step: new_game4 when Continue is hidden, new_game5
	/// when it is shown.
	/// </summary>
	public bool ShowButtonContinue
    {
        get { return GetProperty<bool>("ShowButtonContinue"); }
        set 
        {
            SetProperty("ShowButtonContinue", value);
            if(!value)
            {
				ImageButtonNew = "Textures/UI/new_game4";
			}
            else
            {
				ImageButtonNew = "Textures/UI/new_game5";
			}
        }
    }

	public void NewGame()
	{
		// With saved progress, starting over needs confirmation and a server-side reset; a new
		// user skips both.
		if(ShowButtonContinue)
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
		else
		{
			PlayerPrefs.DeleteAll();
			_services.GetService<IGameAnalytics>().Action("new_game_new_user_btn_clk");
			PlayerPrefs.SetString("ENTER_LEVEL", "Level1");
			UIMainMenuController.Instance.OnEnterWorldClick("World1");
		}

	}

	public void ResetPlayer()
	{
		Debug.Log("ResetPlayer");
		// Same sequence as LogoutBoxModel.ResetPlayer, except that world entry goes through
		// UIMainMenuController.
		Msf.Client.Profiles.ResetProfile((isSuccessful, error) =>
			{
				if (!isSuccessful)
				{
					Logs.Error(error);
					return;
				}

				PlayerPrefs.DeleteAll();
				PlayerPrefs.DeleteKey("TUTORIAL");
				PlayerPrefs.DeleteKey("SET_NAME");
                PlayerPrefs.DeleteKey("SHARES");
				PlayerPrefs.DeleteKey("START_TUTORIAL");

				PlayerPrefs.SetString("ENTER_LEVEL", "Level1");

				PlayerPrefs.SetInt("GDPR", 1);

				UIMainMenuController.Instance.OnEnterWorldClick("World1");
			});
	}

	public void ContinueGame()
	{
		_services.GetService<IGameAnalytics>().Action("continue_game_btn_clk");
        
        if(PlayerPrefs.GetInt("SET_NAME", 0) == 1)
        {
            PlayerPrefs.SetInt("SET_NAME", 1);    
        }

        // START_TUTORIAL = 1 stops InputNameBoxModel.ChangeName from opening the first tutorial
        // box for a continued game.
        PlayerPrefs.SetInt("START_TUTORIAL", 1);
      
		// Passes false so the server request marks this as a continued, not new, game in the saved
		// world.
		UIMainMenuController.Instance.OnEnterWorldClick(PlayerPrefs.GetString("WORLD_ID", "World1"), false);

	}

	public void Options()
	{
		ViewManager.Instance.ShowView<MainMenuOptionsModel>();
	}

	public void Exit()
	{
		Application.Quit();
	}
}
