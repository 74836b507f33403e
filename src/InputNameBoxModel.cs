/*
 * Backs the name-entry box. Typing updates Name, which turns the OK button on or off. Confirming
 * calls ChangeName, which finds the scene's Services component and applies the name to the
 * player's character. It then reports the name to analytics and sends it to the server, and
 * records in PlayerPrefs that a name was set. Finally it hides the box and, on a first run, opens
 * the first tutorial box.
 */
using Barebones.MasterServer;
using I2.Loc;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using EVLAVIK;
using Game;
using Barebones.Networking;

public class InputNameBoxModel : DictionaryModel
{
    /// <summary>
    /// Fewest characters a name needs before OK can be pressed.
    /// </summary>
    private int _minCharCount = 1;
    private IServices _services;

    public string Name
    {
        get { return GetProperty<string>("Name"); }
        set { 
            SetProperty("Name", value);
            // With _minCharCount at 1, an empty string turns OK off and "A" turns it on; the check
            // runs on every assignment, so the button follows each keystroke.
            if(value.Length >= _minCharCount)
            {
                ActiveButtonOk = true;
            }
            else
            {
                ActiveButtonOk = false;
            }
        }
    }

    public bool ActiveButtonOk
    {
        get { return GetProperty<bool>("ActiveButtonOk"); }
        set { SetProperty("ActiveButtonOk", value); }
    }

    /// <summary>
    /// Resolves services itself through FindObjectOfType rather than taking them in, so it needs a
    /// Services component present in the loaded scene.
    /// </summary>
    public void ChangeName()
    {
        Debug.Log("InputNameBoxModel");

        Services service = UnityEngine.Object.FindObjectOfType<Services>();
        if (service != null)
        {
            _services = service.GetComponent<IServices>();
        }
        else
        {
            Debug.Log("InputNameBoxModel no finde Services");
        }

        
        IPlayer player = _services.GetService<IPlayer>();
        Debug.Log(player);
        player.CharacterView.SetName(Name);

        // Analytics takes player.Name, while the character view and the server message use the
        // typed Name.
        _services.GetService<IGameAnalytics>().UserName = player.Name;

        _services.GetService<IClientTransmitter>().SendPlayerName(player.NetId, Name);

        // SET_NAME = 1 records that the player has chosen a name.
        PlayerPrefs.SetInt("SET_NAME", 1);

        Debug.Log("InputNameBoxModel Change Name: " + Name);
        ViewManager.Instance.GetView<InputNameBoxModel>().Hide();


        // START_TUTORIAL gates the first tutorial box to one showing: it is set to 1 here, and
        // MainMenuModel.ContinueGame also sets it, so continuing a game skips this box.
        if (PlayerPrefs.GetInt("START_TUTORIAL", 0) == 0)
        {
            _services.GetService<IUIGameplayController>().ShowTutorialBox(0, true);
            PlayerPrefs.SetInt("START_TUTORIAL", 1);
        }

        _services.GetService<IGameAnalytics>().Action("set_name_start_btn_clk");

    }
}
