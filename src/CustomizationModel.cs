/*
 * Backs the player-name dialog: the view edits Name, and ChangeName applies a non-empty name
 * locally, sends it to the server and closes the view. An empty name opens a localized warning
 * dialog and leaves the view open. Services come from the client network manager at construction,
 * so the network manager singleton must already exist when the model is created.
 */
using Game;
using I2.Loc;
using Mirror;
using UnityEngine;

public class CustomizationModel : EVLAVIK.DictionaryModel
{
    private IServices _services;
    public CustomizationModel()
    {
        _services = ((ClientNetworkManager)NetworkManager.singleton).GetServices();
        ShowInput = true;
        Name = "";
    }


    public bool ShowHide
    {
        get { return GetProperty<bool>(); }
        set { SetProperty(value); }
    }

    public bool ShowInput
    {
        get { return GetProperty<bool>(); }
        set { SetProperty(value); }
    }

    public string Name
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }
    public void ChangeName()
    {

        // Only a name with at least one character is applied. The warning branch returns before
        // the log line, so only successful renames are logged.
        if (Name != "" && Name.Length > 0)
        {
            IPlayer player = _services.GetService<IPlayer>();
            player.SetName(Name);
            // Sends player.Name as read after SetName, not the raw Name property.
            _services.GetService<IClientTransmitter>().SendPlayerName(player.NetId, player.Name);
            Hide();
        }
        else
        {
            string content = LocalizationManager.GetTranslation("Other/name_restrictions");
            DialogBoxModel.ShowDialog(LocalizationManager.GetTranslation("DialogBox/Attention"), content, "", DialogBoxModel.Buttons.Close | DialogBoxModel.Buttons.Confirm, null, (() => { }));
            return;
        }
        Debug.Log("CustomizationModel Change Name: " + Name);
    }
    public void Hide()
    {
        ShowHide = false;
        // The disable handler is attached before the view is hidden so that it catches the
        // disable. OnHideView detaches it again, so repeated Hide calls do not stack handlers.
        EVLAVIK.Singleton<EVLAVIK.ViewManager>.Instance.GetView<CustomizationModel>().transform.GetComponent<MonoBehaviourEvent>().onDisableEvent += OnHideView;
        EVLAVIK.Singleton<EVLAVIK.ViewManager>.Instance.GetView<CustomizationModel>().Hide();
    }

    public void OnHideView()
    {
        EVLAVIK.Singleton<EVLAVIK.ViewManager>.Instance.GetView<CustomizationModel>().transform.GetComponent<MonoBehaviourEvent>().onDisableEvent -= OnHideView;
    }
}
