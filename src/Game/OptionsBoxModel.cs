/*
 * Backs the options screen. It holds the user id and version labels, a hidden developer menu, a
 * full player reset, and sound and music volumes that are pushed to the sound manager and saved to
 * PlayerPrefs. Init must run before the volume setters can reach the sound manager, because they
 * skip it while _services is null. Init loads the saved volumes, with 0.7 as the default for each,
 * and applies them. Save writes the current volumes back, and only when it is called.
 */
using Barebones.MasterServer;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;
using EVLAVIK;
using I2.Loc;

namespace Game
{
    public class OptionsBoxModel : DictionaryModel
    {
        private IServices _services;
        public string IdUser
        {
            get { return GetProperty<string>("IdUser"); }
            set { SetProperty("IdUser", value); }
        }
        public string Version
        {
            get { return GetProperty<string>("Version"); }
            set { SetProperty("Version", value); }
        }
        public void CopyUserIdClipBoard()
        {
             UniPasteBoard.SetClipBoardString(IdUser);
        }
        public void Init(IServices services)
        {
            _services = services;
            SoundVolume = PlayerPrefs.GetFloat("SoundVolume",0.7f);
             MusicVolume = PlayerPrefs.GetFloat("MusicVolume", 0.7f);
            _services.GetService<ISoundManager>().SfxVolume = SoundVolume;
            _services.GetService<ISoundManager>().MusicVolume = MusicVolume;
            _services.GetService<ISoundManager>().AmbientVolume = MusicVolume;

            Debug.Log("SfxVolume3" + _services.GetService<ISoundManager>().SfxVolume);
            Debug.Log("MusicVolume3" + _services.GetService<ISoundManager>().MusicVolume);
            Debug.Log("AmbientVolume3" + _services.GetService<ISoundManager>().AmbientVolume);

            Version =  "Version: " + CurrentBundleVersion.version;
        }
        public float SoundVolume
        {
            get { return GetProperty<float>("SoundVolume"); }
            set {
                SetProperty("SoundVolume", value);
                if(_services!=null)_services.GetService<ISoundManager>().SfxVolume = value;
            }
        }
        /// <summary>
        /// One value drives both the music and the ambient volume.
        /// </summary>
        public float MusicVolume
        {
            get { return GetProperty<float>("MusicVolume"); }
            set
            {
                SetProperty("MusicVolume", value);
                if (_services != null) {
                    _services.GetService<ISoundManager>().MusicVolume = value;
                    _services.GetService<ISoundManager>().AmbientVolume = value;
                }
            }
        }
        public bool DevMenu
        {
            get { return GetProperty<bool>("DevMenu"); }
            set { SetProperty("DevMenu", value); }
        }
         
        public void ShowFps()
        {
            _services.GetService<IUIGameplayController>().ShowFPS = true;
        }
        /// <summary>
        /// Counts taps on the FPS entry. Every fifth tap opens the developer menu and restarts the
        /// count: taps 1 to 4 do nothing, and tap 5 sets DevMenu.
        /// </summary>
        int currentClick=0;
        int countClick = 5;
        public void ClickShowFps()
        {
            currentClick++;
            if (currentClick == countClick)
            {
                DevMenu = true;
                currentClick = 0;
            }
        }
        /// <summary>
        /// Asks for confirmation in a Yes/No dialog and calls ResetPlayer only from the Yes
        /// callback.
        /// </summary>
        public void NewGame()
        {
            DialogBoxModel.ShowDialog(
                         LocalizationManager.GetTranslation("MainMenu/Windows_New_Game_Titile"),
                         LocalizationManager.GetTranslation("MainMenu/Windows_New_Game_Content"),
                         "",
                         DialogBoxModel.Buttons.YesNo,
                         null,
                         () =>
                         {
                             ResetPlayer();
                         },
                         null
                         );
        }
        public void HideDevmenu()
        {
            DevMenu = false;
        }
        /// <summary>
        /// Resets the master-server profile first. On failure it logs the error and leaves local
        /// state alone. On success it stops the host, wipes PlayerPrefs, writes back the entry
        /// level and GDPR values, and loads the MainMenu scene.
        /// </summary>
        public void ResetPlayer()
        {
            Debug.Log("ResetPlayer");
            Barebones.MasterServer.Msf.Client.Profiles.ResetProfile((isSuccessful, error) =>
            {
                if (!isSuccessful)
                {
                    Logs.Error(error);
                    return;
                }
                NetworkManager.singleton.StopHost();
                PlayerPrefs.DeleteAll();
                PlayerPrefs.DeleteKey("TUTORIAL");
                PlayerPrefs.DeleteKey("SET_NAME");
                PlayerPrefs.DeleteKey("SHARES");
                PlayerPrefs.DeleteKey("START_TUTORIAL");
                // These two keys are written after the wipe, so they are the only stored values
                // left when the menu loads.
                PlayerPrefs.SetString("ENTER_LEVEL", "Level1");
                PlayerPrefs.SetInt("GDPR", 1);
                SceneManager.LoadScene("MainMenu");
            }
            );
        }
        public void Reset()
        {
            
        }
        /// <summary>
        /// Saves the values that Init reads back on the next start.
        /// </summary>
        public void Save()
        {
            PlayerPrefs.SetFloat("SoundVolume", SoundVolume);
            PlayerPrefs.SetFloat("MusicVolume", MusicVolume);
        }
    }
}
