/*
 * Marks a player's tutorial as finished on both sides of the network. On the server, ResetUser
 * sets the profile flag once, and a coroutine resets the profile to DefaultPlayerData and then
 * sends the inventory and avatar out. On the client, Reset2 waits three seconds, checks the
 * tutorial step and the like count, and then sends a teleport to Level1 through
 * IClientTransmitter. The OnHide handlers show info panels one after another by subscribing to
 * each panel's disable event.
 */
using Mirror;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine;
using DG.Tweening;


using Game;


using EVLAVIK;
using Barebones.MasterServer;

public class ResetUserEndTutorial : NetworkBehaviour
{
    [SerializeField]
    DefaultPlayerData _defaultPlayerData;
    public int accessLikes;
    private IServices _services;
    private IUIGameplayController _uiGameplayController;
    private IClientMissionsManager _clientMissionsManager;
    private ITutorialManager _tutorialManager;
    public bool ExitTutroial;

    public static bool ShowStartHint;

    public override void OnStartServer()
    {
        Init();
    }
    /// <summary>
    /// The client fields are fetched through _services, so Init must find the Services object
    /// first; if it is missing, these calls fail on a null container.
    /// </summary>
    public override void OnStartClient()
    {
        Init();

        _uiGameplayController = _services.GetService<IUIGameplayController>();
        _clientMissionsManager = _services.GetService<IClientMissionsManager>();
        _tutorialManager = _services.GetService<ITutorialManager>();
    }
    private void Init()
    {
        
        Services s = FindObjectOfType<Services>();
        if (s != null)
        {
            _services = s.GetComponent<IServices>();
        }
        else
        {
            Debug.Log("ResetUserEndTutorial no finde Services");
        }

    }
    /// <summary>
    /// Locked when a like threshold is set and not met: accessLikes 5 with 3 likes locks, 5 likes
    /// passes, and accessLikes 0 never locks.
    /// </summary>
    bool IsLock(IPlayerProfile profile)
    {
        int countLikes = profile.Inventory.GetCurrencyCount((byte)CurrencyTypes.Like);
        if (accessLikes > 0 && countLikes < accessLikes)
            return true;

        return false;


    }
    public void ResetUser(IPlayer playerCharacter)
    {
        IPlayerProfile profile = _services.GetService<IServerManager>().GetPlayerProfile(playerCharacter.NetId);
        // Setting TutrorialEnd before the coroutine starts makes later calls for the same profile
        // do nothing.
        if (!profile.TutrorialEnd)
        {
            profile.TutrorialEnd = true;
            if (profile.ProfileMsf != null)
                profile.ProfileMsf.GetProperty<ObservableInt>((short)PropertyId.TutorialComplete).Set(1);
            StartCoroutine(Reset(playerCharacter));
        }

        return;

    }

    public void Reset2()
    {
        DOVirtual.DelayedCall(3, () =>
        {

            // Unless ExitTutroial is set, a step below 4 stops here without teleporting.
            if (!ExitTutroial)
            {
                Debug.Log("STEP: " + _tutorialManager.GetStepTutorial);
                if (_tutorialManager.GetStepTutorial < 4)
                    return;
            }
            IPlayerProfile profile = _services.GetService<IClientManager>().GetPlayerProfile(_services.GetService<IPlayer>().NetId);
            if (!profile.TutrorialEnd)
            {
                // Returning here leaves TutrorialEnd false, so a later call can try again once
                // enough likes are held.
                if (IsLock(profile))
                    return;
                Debug.Log(_services);


                profile.TutrorialEnd = true;
                PlayerPrefs.SetInt("IS_END_TUTROAIL", 0);
                ShowStartHint = true;
                _services.GetService<IClientTransmitter>().TeleportPlayerToAnotherZone(_services.GetService<IPlayer>().NetId, "Level1", Vector3.zero, PlayerPrefs.GetString("WORLD_ID"));
            }
        });
    }
    bool show;
    public void OnTriggerEnter2D(Collider2D collider)
    {
    }

    public void OnHideView2()
    {
        // show keeps the robot panel, and its handler, from being added more than once.
        if (!show)
        {
            show = true;
            _uiGameplayController.ShowLevelInfoRobot(1);
            ViewManager.Instance.GetView<RobotInfoBoxModel>().transform.GetComponent<MonoBehaviourEvent>().onDisableEvent += OnHideViewRobotInfo;
        }
    }
    public void OnHideViewRobotInfo()
    {
        var objectEvent = ViewManager.Instance.GetView<RobotInfoBoxModel>().transform.GetComponent<MonoBehaviourEvent>();
        // Unsubscribes first so the handler runs once per showing; the next panel appears 0.5
        // seconds later and hooks the next step.
        objectEvent.onDisableEvent -= OnHideViewRobotInfo;
        DOVirtual.DelayedCall(0.5f, () => {

            _uiGameplayController.ShowMissionMoreInfo(_clientMissionsManager.CampaignDescription.MainMission);
            objectEvent = ViewManager.Instance.GetView<MissionMoreInfoBoxModel>().transform.GetComponent<MonoBehaviourEvent>();
            objectEvent.onDisableEvent += OnHideViewMissionMoreInfo;

        });
    }

    public void OnHideViewMissionMoreInfo()
    {
        // Last step of the panel chain: shows the campaign mission and sets the HallModel flags
        // for the mission action and the mission button.
        ViewManager.Instance.GetView<MissionMoreInfoBoxModel>().transform.GetComponent<MonoBehaviourEvent>().onDisableEvent -= OnHideViewMissionMoreInfo;

        DOVirtual.DelayedCall(0.5f, () => {
            _uiGameplayController.ShowMissionMoreInfo(_clientMissionsManager.CampaignMission);
            ModelManager.Instance.GetModel<HallModel>().ShowActionMission = true;
            ModelManager.Instance.GetModel<HallModel>().ShowButtonMission = true;
        });
    }

    IEnumerator Reset(IPlayer playerCharacter)
    {
        Debug.Log("START RESET");
        // Waits one frame before fetching the profile again and overwriting it with defaults.
        yield return null;



        // Defaults are applied, then the inventory is synced to this player's connection and the
        // equipped parts are sent as an avatar-change notification; the casts throw
        // InvalidCastException unless the manager is a ServerNetworkManager and the player a
        // Player.
        IPlayerProfile profile = _services.GetService<IServerManager>().GetPlayerProfile(playerCharacter.NetId);

        ((ServerNetworkManager)NetworkManager.singleton).DefaultPlayerProfile(profile, _defaultPlayerData, true);
        _services.GetService<IServerTransmitter>().SyncInvetory(((Player)playerCharacter).connectionToClient.connectionId, profile, playerCharacter.NetId);
        _services.GetService<IServerTransmitter>().SendChangeAvatarPlayersNotification(playerCharacter.NetId, profile.EquipmentHeadId, profile.EquipmentBodyId, profile.EquipmentLegsId, profile.EquipmentVechiclesId, false);



    }
}
