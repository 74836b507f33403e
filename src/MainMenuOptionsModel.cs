/*
 * Options screen model for sound and music volume, the build version and the user id. The
 * constructor loads both volumes from PlayerPrefs, defaulting to 0.7, and pushes them to the sound
 * manager. The volume setters keep the sound manager in step on every change, and the music volume
 * also drives ambient sound. Back persists the volumes and returns to the main menu. Five taps on
 * the hidden FPS control turn on the FPS display.
 */
using Barebones.MasterServer;
using Barebones.Networking;
using I2.Loc;
using UnityEngine;
using UnityEngine.Purchasing;
using EVLAVIK;
using Game;

public class MainMenuOptionsModel : DictionaryModel
{

	/// <summary>
	/// Taps on the FPS control needed to reveal the FPS display.
	/// </summary>
	int countClick = 5;
    int currentClick = 0;
    private IServices _services;
	
	public MainMenuOptionsModel()
	{
		// _services is resolved before the volumes are assigned below, so the setters can already
		// reach the sound manager.
		Services service = UnityEngine.Object.FindObjectOfType<Services>();
        if (service != null)
        {
            _services = service.GetComponent<IServices>();
        }
        else
        {
            Debug.Log("MainMenuOptionsModel no finde Services");
        }


        SoundVolume = PlayerPrefs.GetFloat("SoundVolume", 0.7f);
		MusicVolume = PlayerPrefs.GetFloat("MusicVolume", 0.7f);


        _services.GetService<ISoundManager>().SfxVolume = SoundVolume;
        _services.GetService<ISoundManager>().MusicVolume = MusicVolume;
        _services.GetService<ISoundManager>().AmbientVolume = MusicVolume;

        Version = "Version: " + CurrentBundleVersion.version;
    }

    public string IdUser
    {
        get { return GetProperty<string>("IdUser"); }
        set { SetProperty("IdUser", value); }
    }

    public void CopyUserIdClipBoard()
    {
        UniPasteBoard.SetClipBoardString(IdUser);
    }

    public float SoundVolume
    {
        get { return GetProperty<float>("SoundVolume"); }
        set 
        {
            // The sound manager is updated only when services were found, so setting a value
            // without them only updates the bound property.
            SetProperty("SoundVolume", value);
            if(_services != null)
            {
                _services.GetService<ISoundManager>().SfxVolume = value;
            }
        }
    }

    public float MusicVolume
    {
        get { return GetProperty<float>("MusicVolume"); }
        set 
        {
            SetProperty("MusicVolume", value);
            if(_services != null)
            {
                _services.GetService<ISoundManager>().MusicVolume = value;
                // Ambient sound follows the music slider; there is no separate ambient setting.
                _services.GetService<ISoundManager>().AmbientVolume = value;
            }
        }
    }

    public string Version
    {
        get { return GetProperty<string>("Version"); }
        set { SetProperty("Version", value); }
    }

    public void Back()
    {

	    // Volumes are saved to PlayerPrefs only here, so leaving the screen by another path keeps
	    // the old saved values.
	    Save();
		ViewManager.Instance.HideView<MainMenuOptionsModel>();
		ViewManager.Instance.ShowView<MainMenuModel>();
    }


 
    public void ClickShowFps()
    {
        // On the fifth tap the FPS display is turned on and the counter returns to 0, so each
        // further fifth tap does the same.
        currentClick ++;
        if(currentClick == countClick)
        {
            UIMainMenuController.Instance.fpsHolder.SetActive(true);
            currentClick = 0;
        }
    }

    public void Reset()
    {
        
    }

    public void Save()
    {
		// Keys match those read in the constructor, so saved values are restored when the model is
		// next created.
		PlayerPrefs.SetFloat("SoundVolume", SoundVolume);
		PlayerPrefs.SetFloat("MusicVolume", MusicVolume);
    }
}
