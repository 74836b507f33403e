/*
 * Wraps the Facebook SDK as a lazily created singleton that persists across scenes, and links a
 * Facebook login to the master server account. Adding the component runs Awake, which initializes
 * the SDK or signals app activation. CallFBLogin then asks for a login; on success, AuthCallback
 * stores the user id and sends the token to the master server through AuthenticateBCWithFacebook.
 * A linkFacebook flag makes Update repeat that request once the master server client reports it is
 * logged in. A successful link notifies the game server, analytics and the tutorial.
 */
using UnityEngine;
using System.Collections.Generic;

using Facebook.Unity;

using Barebones.MasterServer;
using Mirror;
using Game;

public class SDKFacebook : MonoBehaviour
{
    private IServices _services;

    #region init
    private static SDKFacebook _instance;
    public static SDKFacebook Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("SDKFacebook");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<SDKFacebook>();
            }
            return _instance;
        }
    }
    /// <summary>
    /// Empty because the SDK is set up in Awake, which runs when Instance adds the component.
    /// </summary>
    public void Init()
    {

    }
    public bool IsLoggedIn
    {
        get
        {
            return FB.IsLoggedIn;
        }
    }

    public string UserId
    {
        get
        {
            // Reads the current access token, so it needs a completed login.
            return AccessToken.CurrentAccessToken.UserId;
        }
    }

    void Awake()
    {
        if (!FB.IsInitialized)
        {
            // Initialize the Facebook SDK
            FB.Init(InitCallback, OnHideUnity);
        }
        else
        {
            // Already initialized, signal an app activation App Event
            FB.ActivateApp();
        }
    }
    private void InitCallback()
    {
        if (FB.IsInitialized)
        {
            // Signal an app activation App Event
            FB.ActivateApp();

            if (FB.IsLoggedIn)
            {
                Debug.Log("OnFacebookLogin");
            }
        }
        else
        {

            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }
    private void OnHideUnity(bool isGameShown)
    {

    }
    private bool linkFacebook = false;
    // Update is called once per frame
    void Update()
    {
        // Waits for the master server client to be logged in, then sends the link request once and
        // clears the flag.
        if(linkFacebook && Msf.Client.Auth.IsLoggedIn)
        {
            AuthenticateBCWithFacebook();
            linkFacebook = false;
        }
    }

    public void LogOut()
    {
        FB.LogOut();
        Debug.Log("LogOut");
    }

    public void CallFBLogin()
    {
        // Only the profile and email read permissions are requested; the result goes to
        // AuthCallback.
        var perms = new List<string>();
        perms.Add("public_profile");
        perms.Add("email");

        FB.LogInWithReadPermissions(perms, AuthCallback);
    }
    void AuthCallback(ILoginResult result)
    {
        Debug.Log("AuthCallback");
        if (FB.IsLoggedIn)
        {
            Debug.Log("OnFacebookLogin2");
            // The link request is sent at once here and, through the flag, again from Update once
            // the master server client is logged in.
            linkFacebook = true;
            
            AuthenticateBCWithFacebook();

            AccessToken aToken = AccessToken.CurrentAccessToken;
            // The Facebook user id is kept in PlayerPrefs under the key ISFACEBOOK.
            PlayerPrefs.SetString("ISFACEBOOK", aToken.UserId);
            Debug.Log(aToken.UserId);

            foreach (string perm in aToken.Permissions)
            {
                Debug.Log(perm);
            }

        }
        else
        {
            Debug.Log("User cancelled login");
        }
    }

    public void AuthenticateBCWithFacebook()
    {
      
        // Sends the provider name, the user id and the token string; the callback receives a
        // success flag and an error text.
        Barebones.MasterServer.Msf.Client.Auth.SocialConnectRequest("facebook", AccessToken.CurrentAccessToken.UserId, AccessToken.CurrentAccessToken.TokenString,
            (bool data, string error) =>
            {
                if (data)
                {
                    // Services come from the network manager singleton, which must be a
                    // ClientNetworkManager for the cast to work; with no services, the link still
                    // logs a success but nothing is notified.
                    _services = ((ClientNetworkManager)NetworkManager.singleton).GetServices();
                    if (_services != null)
                    {
                        _services.GetService<IClientTransmitter>().OnSocialConnect(
                             _services.GetService<IPlayer>().NetId, SocialNames.Facebook
                         );
                        _services.GetService<IGameAnalytics>().ReportBindFacebook();
                        _services.GetService<ITutorialManager>().HideFacebookBtn();
                        Debug.Log("Facebook Link Sucess1");
                    }
                    Debug.Log("Facebook Link Sucess2");
                }
                else
                {
                    Debug.LogError(error);
                }
            });
    }

    void FetchFBProfile()
    {
        // The result goes to FetchProfileCallback, which reads all four fields by key from the
        // result dictionary.
        FB.API("/me?fields=first_name,last_name,email", HttpMethod.GET, FetchProfileCallback, new Dictionary<string, string>());
    }

    void FetchProfileCallback(IGraphResult result)
    {
        Debug.Log(result.RawResult);

        var dict = result.ResultDictionary as Dictionary<string, object>;
        Debug.Log("Profile: first name: " + dict["first_name"]);
        Debug.Log("Profile: last name: " + dict["last_name"]);
        Debug.Log("Profile: id: " + dict["id"]);
        Debug.Log("Profile: email: " + dict["email"]);
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // On resume, activation is signalled, and the SDK is initialized first if needed.
        if (!pauseStatus)
        {
            // App resume
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
            }
            else
            {
                //Handle FB.Init
                FB.Init(() =>
                {
                    FB.ActivateApp();
                });
            }
        }
    }

    #endregion
    private string EditorAcessToken = "YOUR_FACEBOOK_ACCESS_TOKEN";
}
