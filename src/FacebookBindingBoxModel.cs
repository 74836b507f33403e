/*
 * Backs the window that offers Facebook account binding: the constructor looks up the scene's
 * Services component, ShowHide records an analytics screen on every set, and BindingFacebook
 * starts the login and then hides the window.
 */
using Game;
using UnityEngine;
using EVLAVIK;

public class FacebookBindingBoxModel : DictionaryModel
{

    private IServices _services;
    private IClientTransmitter _clientTransmitter;

    public bool ShowHide
    {
        get { return GetProperty<bool>(); }
        set 
        {
            this.SetProperty(value);
            // Reports the screen on hide as well as show, since Hide also goes through this
            // setter; skipped when no Services was found.
            if (_services != null)
            {
                this._services.GetService<IGameAnalytics>().Screen("social_connect_window");
            }
        }
    }

    public string Content
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }

    public void Hide()
    {
        ShowHide = false;
        ViewManager.Instance.HideView<FacebookBindingBoxModel>();
    }

    public FacebookBindingBoxModel()
    {
        Game.Services services = GameObject.FindObjectOfType<Services>();
        if (services != null)
        {
            _services = services.GetComponent<IServices>();
        }
        else
            UnityEngine.Debug.Log("FacebookBindingBoxModel no finde Services");
        if (_services != null)
            _clientTransmitter = _services.GetService<IClientTransmitter>();
    }

    public void BindingFacebook()
    {
        SDKFacebook.Instance.CallFBLogin();
        // Hides right after starting the login, without waiting for its result.
        Hide();
    }
}
