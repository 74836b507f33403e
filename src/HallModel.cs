/*
 * Backs the main hall screen with a set of bindable values and the actions its buttons trigger.
 * Each property is stored in the base dictionary under a string key, and UI code elsewhere reads
 * it from there. Init must run first: it stores the service locator, caches the mission manager,
 * UI controller and purchaser, and subscribes to mission and inventory updates. Mission text is
 * built by taking a localized template and replacing its {[ACTIONn]} and {[TARGETn]} placeholders
 * with coloured "current/desired" counts. The shop methods fill the store model's lists with
 * rich-text titles and then show the store view. The challenge methods fill a box model and
 * remember it as the current challenge, which the show, hide and toggle methods then act on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Mirror;
using EVLAVIK;
using Game;
using System.Globalization;
using UnityEngine.Purchasing;
using I2.Loc;
using DG.Tweening;

/// <summary>
/// Every property reads and writes the base dictionary through GetProperty/SetProperty with a
/// string key equal to the property's own name. A getter and its setter must use the same key, and
/// whatever reads the dictionary elsewhere depends on that exact spelling, misspellings included.
/// </summary>
public class HallModel : DictionaryModel, IDisposable
{
    /// <summary>
    /// Static readonly, so the caps are shared by every instance and cannot change after the type
    /// is initialized.
    /// </summary>
    public static readonly int maxGold = 10000;
    public static readonly int maxCrystals = 100;
    public static readonly int maxRubins = 100;

    /// <summary>
    /// Holds whichever challenge box was filled most recently by a ShowChallenge* method. It is
    /// null until one of them runs, and until then ShowChallenge, HideChallenge and
    /// ShowHideChallenge do nothing.
    /// </summary>
    private IChallengeBoxModel _currentChallengeBoxModel;
    /// <summary>
    /// Service locator passed to Init. Almost every method resolves services through it on demand,
    /// so those methods need Init to have run first.
    /// </summary>
    private IServices _services;
    /// <summary>
    /// Resolved once in Init. The shop methods use it to check whether an in-app product id is
    /// known and to read that product's localized price.
    /// </summary>
    private IPurchaserIAP _purchaser;
    private IClientMissionsManager _clientMissionsManager;
    private IUIGameplayController _uiGameplayController;

    /// <summary>
    /// Set to true by UpdateMissionsDataMission when the campaign mission has target resources.
    /// Nothing in this class sets it back to false.
    /// </summary>
    private bool updateData;
    
    /// <summary>
    /// Needs to be called once after construction. Calling it again would add each event handler a
    /// second time, so every mission or inventory update would rebuild the description twice.
    /// </summary>
    public void Init(IServices services)
    {
        _services = services;
        _uiGameplayController = _services.GetService<IUIGameplayController>();

        _clientMissionsManager = _services.GetService<IClientMissionsManager>();

        // After this line, every mission data update re-runs the description build and, if the
        // missions box is open, refreshes it.
        _clientMissionsManager.OnUpdateMissionsData += UpdateMissionsDataMission;

        IClientReceiver receiver = _services.GetService<IClientReceiver>();
        // Inventory syncs arrive for every player. ChangeInventory filters out all but the local
        // one.
        receiver.OnSyncInventory += ChangeInventory;

        // FindObjectOfType returns null when no PurchaserIAP exists in the scene, so Init needs
        // one to be present. The interface is then taken from that object's GameObject.
        _purchaser = GameObject.FindObjectOfType<PurchaserIAP>().GetComponent<IPurchaserIAP>();
    }

    public void Dispose()
    {

    }

    /// <summary>
    /// Rebuilds the campaign mission description when the local player's inventory changes, so that
    /// resource targets show up-to-date counts. It does this work only when a campaign mission
    /// exists.
    /// </summary>
    private void ChangeInventory(IPlayer player)
    {
        // Syncs for other players' inventories are ignored. Only the local player's counts appear
        // in the mission text.
        if (player.NetId != _services.GetService<IClientManager>().LocalPlayerNetId)
            return;

        if (_clientMissionsManager.CampaignMission != null)
        {
            IInventory profileInventory = _services.GetService<IClientManager>().GetPlayerProfile(player.NetId).Inventory;
                        
            // Placeholders are numbered from 1, in the same order as the progress list. The first
            // progress entry fills {[ACTION1]}, the second fills {[ACTION2]}, and so on.
            int i = 1;
            string count = "";

            // The translation is fetched fresh on each call. It therefore starts from the raw
            // template with all placeholders still present, rather than from text that was already
            // filled in.
            var UpdCampaignDiscription = I2.Loc.LocalizationManager.GetTranslation(_clientMissionsManager.CampaignMission.Description.mTerm);
            foreach (MissionProgress mission in _clientMissionsManager.PlayerMissionsProfile.CampaignMissionProgress)
            {
                // With CurrentCount 2 and DesiredCount 5, this gives "
                // <color=#9DFEFE>2/5</color>", with a leading space and a cyan colour tag.
                count = string.Format(" <color=#9DFEFE>{0}/{1}</color>", mission.CurrentCount, mission.DesiredCount);
                // The doubled braces in the format string escape to single braces, so for i = 1
                // the code searches for the literal text "{[ACTION1]}". Placeholders that have no
                // matching progress entry stay in the text unchanged.
                UpdCampaignDiscription = UpdCampaignDiscription.Replace(string.Format("{{[ACTION{0}]}}", i), count);
                i++;
            }

            // The counter restarts at 1 because TARGET placeholders are numbered separately from
            // ACTION placeholders.
            i = 1;
            foreach (var item in _clientMissionsManager.CampaignMission.MissionTargetResources)
            {
                // Each target resource is a pair. x is the resource looked up in the inventory,
                // and y is the amount required.
                int c = profileInventory.GetResourceCount(item.x);
                // A count of -1 is shown as 0, so the text reads "0/y" and never a negative
                // number.
                if (c == -1)
                    c = 0;

                count = string.Format(" <color=#9DFEFE>{0}/{1}</color>", c, item.y);

                UpdCampaignDiscription = UpdCampaignDiscription.Replace(string.Format("{{[TARGET{0}]}}", i), count);
                i++;
            }

            // The finished string is written back through the bindable property, so anything
            // reading DiscriptionActionMission sees the new text.
            DiscriptionActionMission = UpdCampaignDiscription;
        }
    }

    /// <summary>
    /// The next five flags control whether the hall's rate, bonus-time, bonus-pick and chat buttons
    /// and the chat notification icon are shown. OnClickShowChat clears the last two.
    /// </summary>
    public bool ShowButtonRateMe
    {
        get { return GetProperty<bool>("ShowButtonRateMe"); }
        set { SetProperty("ShowButtonRateMe", value); }
    }
    public bool ShowButtonBonusTime
    {
        get { return GetProperty<bool>("ShowButtonBonusTime"); }
        set { SetProperty("ShowButtonBonusTime", value); }
    }
    public bool ShowButtonBonusPick
    {
        get { return GetProperty<bool>("ShowButtonBonusPick"); }
        set { SetProperty("ShowButtonBonusPick", value); }
    }
    public bool ShowButtonChat
    {
        get { return GetProperty<bool>("ShowButtonChat"); }
        set { SetProperty("ShowButtonChat", value); }
    }
    public bool ShowButtonChatIconNotification
    {
        get { return GetProperty<bool>("ShowButtonChatIconNotification"); }
        set { SetProperty("ShowButtonChatIconNotification", value); }
    }

    /// <summary>
    /// Opens the chat by setting the shared ChatBoxModel's ShowHide flag. It then hides both the
    /// chat button and its notification icon, so they stay hidden until something sets them again.
    /// </summary>
    public void OnClickShowChat()
    {
        Debug.Log("OnClickShowChat");
        ChatBoxModel chatboxModel = Singleton<ModelManager>.Instance.GetModel<ChatBoxModel>();
        chatboxModel.ShowHide = true;

        ShowButtonChat = false;
        ShowButtonChatIconNotification = false;
    }

    public void OnClickShowRateMe()
    {
        _uiGameplayController.ShowRateMe();
    }

    public void OnClickShowBonusTime()
    {
        _uiGameplayController.ShowQuarterBonusBox();
    }

    /// <summary>
    /// Formats seconds as MM:SS. For 125.7, minutes = floor(2.095) = 2 and seconds = floor(125.7 -
    /// 120) = 5, which gives "02:05". From 6000 seconds upward the minutes have three digits. For
    /// -0.5, minutes = -1 and seconds = 59, which gives "-01:59".
    /// </summary>
    public void UpdateTimerButtonBonus(float time)
    {
        int minutes = Mathf.FloorToInt(time / 60f);
        int seconds = Mathf.FloorToInt(time - minutes * 60);

        TimerButtonBonus = string.Format("{0:00}:{1:00}", minutes, seconds);
    }

    /// <summary>
    /// Runs before Init, so no services are available here. Only PlayerPrefs and a static event are
    /// used.
    /// </summary>
    public HallModel()
    {
        // Only the key's presence is checked, not its stored value. The same key also decides in
        // UpdateMissionsDataMission whether the action mission is shown.
        if (PlayerPrefs.HasKey("IS_END_TUTROAIL"))
        {
            ShowButtonMission = true;
        }

        // The event is static, so it keeps this instance referenced and calls it on every language
        // change. The handler reads _clientMissionsManager, so it needs Init to have run by then.
        UISetLanguageDropdown.OnChnageLanguage += OnChnageLanguage;

    }

    /// <summary>
    /// A language change re-runs the full mission refresh, which fetches the template again in the
    /// new language.
    /// </summary>
    private void OnChnageLanguage()
    {
        UpdateMissionsDataMission();
    }

    /// <summary>
    /// Opens the details view for the current campaign mission. It does nothing when there is none.
    /// </summary>
    public void ShowActivityMission()
    {
        if (_clientMissionsManager.CampaignMission != null)
        {
            _uiGameplayController.ShowMissionMoreInfo(_clientMissionsManager.CampaignMission);
        }
    }

    /// <summary>
    /// Refreshes all mission text after mission data or the language changes. If the missions box
    /// is visible, it is rebuilt completely. The campaign description is then filled and the action
    /// mission flag is updated.
    /// </summary>
    public void UpdateMissionsDataMission()
    {
        // OpenDaylie replaces the box's whole item list, so an open box shows the new data
        // immediately instead of stale counts.
        if (Singleton<ViewManager>.Instance.GetView<MissionsBoxModel>().IsShowing())
        {
            OpenDaylie();
        }
        Singleton<ViewManager>.Instance.GetView<MissionsCompleteBoxModel>().IsShowing();

        MissionDescription missionDescription = _clientMissionsManager.CampaignMission;

        if (missionDescription != null)
        {
            // Only missions that have resource targets set the flag.
            if (missionDescription.MissionTargetResources.Count > 0)
            {
                updateData = true;
            }
            string UpdCampaignDiscription = I2.Loc.LocalizationManager.GetTranslation(missionDescription.Description.mTerm);
            string count = string.Format(" <color=#9DFEFE>{0}/{1}</color>", 0, 0);
            int i = 1;
            // This fills the ACTION placeholders the same way ChangeInventory does, from the
            // player's campaign progress entries in order.
            foreach (MissionProgress mission in _clientMissionsManager.PlayerMissionsProfile.CampaignMissionProgress)
            {
                count = string.Format(" <color=#9DFEFE>{0}/{1}</color>", mission.CurrentCount, mission.DesiredCount);
                UpdCampaignDiscription = UpdCampaignDiscription.Replace(string.Format("{{[ACTION{0}]}}", i), count);
                i++;
            }
            // When no IPlayer service is registered yet, no inventory can be looked up. The else
            // branch then fills every target as "0/y", so no raw {[TARGETn]} placeholder stays
            // visible.
            if (_services.GetService<IPlayer>() != null)
            {
                IInventory profileInventory = _services.GetService<IClientManager>().GetPlayerProfile(_services.GetService<IPlayer>().NetId).Inventory;
                i = 1;
                foreach (var item in missionDescription.MissionTargetResources)
                {
                    int c = profileInventory.GetResourceCount(item.x);
                    if (c == -1)
                        c = 0;
                    count = string.Format(" <color=#9DFEFE>{0}/{1}</color>", c, item.y);
                    UpdCampaignDiscription = UpdCampaignDiscription.Replace(string.Format("{{[TARGET{0}]}}", i), count);
                    i++;
                }
            }
            else
            {
                i = 1;
                foreach (var item in missionDescription.MissionTargetResources)
                {
                    // With item.y = 10 and no player, each target reads "
                    // <color=#9DFEFE>0/10</color>".
                    count = string.Format(" <color=#9DFEFE>{0}/{1}</color>", 0, item.y);
                    UpdCampaignDiscription = UpdCampaignDiscription.Replace(string.Format("{{[TARGET{0}]}}", i), count);
                    i++;
                }
            }

            DiscriptionActionMission = UpdCampaignDiscription;

            // The action mission is turned on only when all three hold: the character
            // customization screen is not open, the tutorial key exists, and the flag is currently
            // off. This branch never turns it off.
            if(!CharacterCustomizeUIController.isEnter)
                if (PlayerPrefs.HasKey("IS_END_TUTROAIL") && !ShowActionMission)
                    ShowActionMission = true;
        }
        else
        {
            // With no campaign mission there is nothing to describe, so the action mission is
            // hidden whatever the other conditions are.
            ShowActionMission = false;
        }
    }

    public int CountUserInRoom
    {
        get { return GetProperty<int>("CountUserInRoom"); }
        set { SetProperty("CountUserInRoom", value); }
    }

    /// <summary>
    /// Each of the three shop methods sets this to 3 before it fills its list.
    /// </summary>
    public int ColumnCountCoins
    {
        get { return GetProperty<int>("ColumnCountCoins"); }
        set { SetProperty("ColumnCountCoins", value); }
    }

    /// <summary>
    /// AddGold changes this value. The other currencies have no adder in this class.
    /// </summary>
    public int CurrencyGold
    {
        get { return GetProperty<int>("CurrencyGold"); }
        set { SetProperty("CurrencyGold", value); }
    }

    public bool ScrolInventoryToEnd
    {
        get { return GetProperty<bool>("ScrolInventoryToEnd"); }
        set { SetProperty("ScrolInventoryToEnd", value); }
    }

    /// <summary>
    /// Each shop method sets this to true. Nothing in this class resets it.
    /// </summary>
    public bool OverrideSortingPanelCoins
    {
        get { return GetProperty<bool>("OverrideSortingPanelCoins"); }
        set { SetProperty("OverrideSortingPanelCoins", value); }
    }

    public bool Interactable
    {
        get { return GetProperty<bool>("Interactable"); }
        set { SetProperty("Interactable", value); }
    }

    public bool ShowHideOptions
    {
        get { return GetProperty<bool>("ShowHideOptions"); }
        set { SetProperty("ShowHideOptions", value); }
    }

    public bool ShowHideMissionNotification
    {
        get { return GetProperty<bool>("ShowHideMissionNotification"); }
        set { SetProperty("ShowHideMissionNotification", value); }
    }


    public int CurrencyCrystals
    {
        get { return GetProperty<int>("CurrencyCrystals"); }
        set { SetProperty("CurrencyCrystals", value); }
    }

    public int CurrencyRubins
    {
        get { return GetProperty<int>("CurrencyRubins"); }
        set { SetProperty("CurrencyRubins", value); }
    }

    /// <summary>
    /// Each ShowChallenge* method sets this to true after it fills its box.
    /// </summary>
    public bool ShowHideButonChallenge
    {
        get { return GetProperty<bool>("ShowHideButonChallenge"); }
        set { SetProperty("ShowHideButonChallenge", value); }
    }

    public bool ShowHideInvenotry
    {
        get { return GetProperty<bool>("ShowHideInvenotry"); }
        set { SetProperty("ShowHideInvenotry", value); }
    }

    /// <summary>
    /// UpdateTimer writes this as an MM:SS string.
    /// </summary>
    public string TimerChallenge
    {
        get { return GetProperty<string>("TimerChallenge"); }
        set { SetProperty("TimerChallenge", value); }
    }

    /// <summary>
    /// Holds the filled-in campaign mission text built by ChangeInventory and
    /// UpdateMissionsDataMission.
    /// </summary>
    public string DiscriptionActionMission
    {
        get { return GetProperty<string>("DiscriptionActionMission"); }
        set { SetProperty("DiscriptionActionMission", value); }
    }

    #region PanelWardrobe
    /// <summary>
    /// The wardrobe count properties are strings, so callers pass them already formatted for
    /// display.
    /// </summary>
    public string CountHead
    {
        get { return GetProperty<string>("CountHead"); }
        set { SetProperty("CountHead", value); }
    }

    public string CountBody
    {
        get { return GetProperty<string>("CountBody"); }
        set { SetProperty("CountBody", value); }
    }

    public string CountLegs
    {
        get { return GetProperty<string>("CountLegs"); }
        set { SetProperty("CountLegs", value); }
    }

    public string CountVehicle
    {
        get { return GetProperty<string>("CountVehicle"); }
        set { SetProperty("CountVehicle", value); }
    }

    public string CountEmojis
    {
        get { return GetProperty<string>("CountEmojis"); }
        set { SetProperty("CountEmojis", value); }
    }
    #endregion PanelWardrobe

    /// <summary>
    /// Turned on by UpdateMissionsDataMission under its tutorial and customization checks, and
    /// turned off there when there is no campaign mission.
    /// </summary>
    public bool ShowActionMission
    {
        get { return GetProperty<bool>("ShowActionMission"); }
        set { SetProperty("ShowActionMission", value); }
    }

    public string TimerButtonBonus
    {
        get { return GetProperty<string>("TimerButtonBonus"); }
        set { SetProperty("TimerButtonBonus", value); }
    }

    public bool ShowUserEquipment
    {
        get { return GetProperty<bool>("ShowUserEquipment"); }
        set { SetProperty("ShowUserEquipment", value); }
    }

    /// <summary>
    /// Set to true in the constructor when the tutorial key exists.
    /// </summary>
    public bool ShowButtonMission
    {
        get { return GetProperty<bool>("ShowButtonMission"); }
        set { SetProperty("ShowButtonMission", value); }
    }

    #region Methods
    /// <summary>
    /// Sets the flag first and then asks the view manager to show the options box. HideOptions only
    /// clears the flag and does not call the view manager.
    /// </summary>
    public void ShowOptions()
    {
        ShowHideOptions = true;

        Singleton<ViewManager>.Instance.ShowView<OptionsBoxModel>();
    }

    public void HideOptions()
    {
        ShowHideOptions = false;
    }

    /// <summary>
    /// Uses the same MM:SS arithmetic as UpdateTimerButtonBonus but writes TimerChallenge. For
    /// example, 59.9 gives minutes 0 and seconds 59, which is "00:59".
    /// </summary>
    public void UpdateTimer(float time)
    {
        int minutes = Mathf.FloorToInt(time / 60f);
        int seconds = Mathf.FloorToInt(time - minutes * 60);

        TimerChallenge = string.Format("{0:00}:{1:00}", minutes, seconds);
    }

    /// <summary>
    /// Reads the stored value, adds count and stores the sum back. A negative count lowers the
    /// total.
    /// </summary>
    public void AddGold(int count)
    {
        CurrencyGold += count;
    }

    public void Logout()
    {
        _services.GetService<IClientManager>().LocalDressingRoom.LocalEnter();
    }

    /// <summary>
    /// Builds a new numbered list on each call, replacing the previous one, so entries never pile
    /// up. Two history messages become "1. first" and "2. second".
    /// </summary>
    public void ShowHistoryNotification()
    {   
        NotificationHistoryBoxModel notificationHistoryBoxModel = Singleton<ModelManager>.Instance.GetModel<NotificationHistoryBoxModel>();
        // A new ListModel is assigned before the loop, so the box shows only the current history.
        notificationHistoryBoxModel.Items = new ListModel();
        
        var HistoryMessage = NotificationManager.Instance.HistoryMessage;

        int i = 1;
        foreach (var itemText in HistoryMessage)
        {
            HistoryItemModel itemModel = new HistoryItemModel();
            itemModel.Text = string.Format("{0}. {1}", i, itemText);
            notificationHistoryBoxModel.Items.Add(itemModel);

            i++;
        }

        notificationHistoryBoxModel.ShowHide = true;

        Singleton<ViewManager>.Instance.ShowView<NotificationHistoryBoxModel>();
    }

    /// <summary>
    /// Fills the missions box and shows it. The item order is: missions waiting for their reward,
    /// then the current campaign mission with the level header, then locked missions with a single
    /// lock header, and finally the separate main mission item.
    /// </summary>
    public void OpenDaylie()
    {
        MissionsBoxModel missionsBoxModel = Singleton<ModelManager>.Instance.GetModel<MissionsBoxModel>();
        missionsBoxModel.IsShowTabMission = true;
        // TotalProgress is a fraction and is floored to a whole percent. For example, 0.456 * 100
        // = 45.6 becomes 45.
        missionsBoxModel.PercentProgressMissions = Mathf.FloorToInt(_clientMissionsManager.TotalProgress * 100);
        // This is the "completed/total" label for the player's level, for example "3/5" when 3 of
        // that level's 5 missions are complete. It is copied into the campaign item's header
        // below.
        missionsBoxModel.ProggressLevelLable = string.Format("{0}/{1}",
            _clientMissionsManager.CompletedOnLevelCount,
            _clientMissionsManager.LevelMissions(_clientMissionsManager.PlayerMissionsProfile.Level).Count);
        
        // The old list is emptied before a new one is assigned.
        if (missionsBoxModel.MissionItems != null)
            missionsBoxModel.MissionItems.Clear();

        missionsBoxModel.MissionItems = new ListModel();

        missionsBoxModel.Level = _clientMissionsManager.PlayerMissionsProfile.Level;

        missionsBoxModel.ProggressMissions = _clientMissionsManager.TotalProgress;
        missionsBoxModel.ProggressLevel = _clientMissionsManager.LevelProgress;

        MissionDescription CampaignDesctiption = _clientMissionsManager.CampaignMission;

        // The loops below reuse these locals. item, the description and count are reassigned for
        // each mission.
        MissionItemModel item = new MissionItemModel();
        string UpdCampaignDiscription = "";
        string count = "";
        int i = 1;

        bool showHeadLock = false;

        // These missions are finished and waiting for their reward, so each action shows
        // Count/Count. For example, an action count of 4 shows "4/4".
        foreach (MissionDescription mission in _clientMissionsManager.WaitRewardCampaignMissions)
        {
            UpdCampaignDiscription = I2.Loc.LocalizationManager.GetTranslation(mission.Description.mTerm);
            i = 1;
            foreach (MissionDescription.MissionPlayerAction playerAction in mission.MissionPlayerActions)
            {
                count = string.Format(" <color=#9DFEFE>{0}/{1}</color>", playerAction.Count, playerAction.Count);
                UpdCampaignDiscription = UpdCampaignDiscription.Replace(string.Format("{{[ACTION{0}]}}", i), count);
                i++;
            }

            // Unlike UpdateMissionsDataMission, this method has no fallback for a missing player.
            // It needs the IPlayer service to be registered.
            IInventory profileInventory = _services.GetService<IClientManager>().GetPlayerProfile(_services.GetService<IPlayer>().NetId).Inventory;
            i = 1;
            foreach (var resource in mission.MissionTargetResources)
            {
                int c = profileInventory.GetResourceCount(resource.x);
                if (c == -1)
                    c = 0;

                count = string.Format(" <color=#9DFEFE>{0}/{1}</color>", c, resource.y);

                UpdCampaignDiscription = UpdCampaignDiscription.Replace(string.Format("{{[TARGET{0}]}}", i), count);
                i++;
            }

            item = new MissionItemModel();
            item.missionDescription = mission;
            item.WaitReward = true;
            item.Level = mission.Level;
            // Finished missions get no skip button.
            item.EnableSkipButton = false;

            item.Discription = UpdCampaignDiscription;
            item.Reward = mission.CompleteReward;
            item.Name = mission.MissionName;
            item.Price = mission.SkipPrice;


            missionsBoxModel.MissionItems.Add(item);
        }

        // Only this item carries the level header and the "completed/total" label. When no
        // campaign mission exists, the list goes straight from reward-waiting missions to locked
        // ones.
        if (CampaignDesctiption != null)
        {
            item = new MissionItemModel();
            item.MissionsComplateInLevel = missionsBoxModel.ProggressLevelLable;
            item.missionDescription = CampaignDesctiption;
            item.IsShowLevelHeader = true;
            item.Name = CampaignDesctiption.MissionName;
            item.Reward = CampaignDesctiption.CompleteReward;
            item.Price = CampaignDesctiption.SkipPrice;
            item.Level = CampaignDesctiption.Level;

            // An empty SkipPrice array turns the skip button off. Otherwise the item keeps its
            // default setting.
            if (CampaignDesctiption.SkipPrice.Length == 0)
                item.EnableSkipButton = false;

            UpdCampaignDiscription = I2.Loc.LocalizationManager.GetTranslation(CampaignDesctiption.Description.mTerm);
            count = string.Format(" <color=#9DFEFE>{0}/{1}</color>", 0, 0);
            i = 1;
            // The live progress entries give real current and desired counts, in the same order as
            // the ACTION placeholders.
            foreach (MissionProgress mission in _clientMissionsManager.PlayerMissionsProfile.CampaignMissionProgress)
            {
                count = string.Format(" <color=#9DFEFE>{0}/{1}</color>", mission.CurrentCount, mission.DesiredCount);
                UpdCampaignDiscription = UpdCampaignDiscription.Replace(string.Format("{{[ACTION{0}]}}", i), count);
                i++;
            }

            IInventory profileInventory = _services.GetService<IClientManager>().GetPlayerProfile(_services.GetService<IPlayer>().NetId).Inventory;
            i = 1;
            foreach (var item1 in CampaignDesctiption.MissionTargetResources)
            {
                int c = profileInventory.GetResourceCount(item1.x);
                if (c == -1)
                    c = 0;

                count = string.Format(" <color=#9DFEFE>{0}/{1}</color>", c, item1.y);

                UpdCampaignDiscription = UpdCampaignDiscription.Replace(string.Format("{{[TARGET{0}]}}", i), count);
                i++;
            }

            item.Discription = UpdCampaignDiscription;

            missionsBoxModel.MissionItems.Add(item);
        }
                
        // Locked missions have no progress yet, so each action reads "0/Count". Target resources
        // still show the player's current inventory counts.
        foreach (MissionDescription mission in _clientMissionsManager.UnavaliableMissions)
        {
            UpdCampaignDiscription = I2.Loc.LocalizationManager.GetTranslation(mission.Description.mTerm);
            i = 1;
            foreach (MissionDescription.MissionPlayerAction playerAction in mission.MissionPlayerActions)
            {
                count = string.Format(" <color=#9DFEFE>{0}/{1}</color>", 0, playerAction.Count);
                UpdCampaignDiscription = UpdCampaignDiscription.Replace(string.Format("{{[ACTION{0}]}}", i), count);
                i++;
            }

            {
                IInventory profileInventory = _services.GetService<IClientManager>().GetPlayerProfile(_services.GetService<IPlayer>().NetId).Inventory;
                i = 1;
                foreach (var resource in mission.MissionTargetResources)
                {
                    int c = profileInventory.GetResourceCount(resource.x);
                    if (c == -1)
                        c = 0;

                    count = string.Format(" <color=#9DFEFE>{0}/{1}</color>", c, resource.y);

                    UpdCampaignDiscription = UpdCampaignDiscription.Replace(string.Format("{{[TARGET{0}]}}", i), count);
                    i++;
                }

                item = new MissionItemModel();
                item.missionDescription = mission;
                item.Level = mission.Level;
                // Only the first locked mission gets the lock header and explanation. showHeadLock
                // stays true for the rest of this call.
                if(!showHeadLock)
                {
                    showHeadLock = true;
                    item.IsLockHeader = true;
                    var str = I2.Loc.LocalizationManager.GetTranslation("MissionsBox/mision_lock");
                    // "[{0}]" and "[{1}]" are matched as literal text by Replace, not as format
                    // slots. The first takes this locked mission's name and the second takes the
                    // current campaign mission's name.
                    item.LockInfo = str.Replace("[{0}]", mission.MissionName).Replace("[{1}]", CampaignDesctiption.MissionName);
                }

                if (mission.SkipPrice.Length == 0)
                    item.EnableSkipButton = false;

                // Every mission from this list is marked locked, including the one that carries
                // the header.
                item.IsLock = true;
                item.Discription = UpdCampaignDiscription;
                item.Reward = mission.CompleteReward;
                item.Name = mission.MissionName;
                item.Price = mission.SkipPrice;

                
                missionsBoxModel.MissionItems.Add(item);
                
            }

        }

        // The main mission is filled into the existing MainItem instead of being added to the
        // list. Its ACTION placeholders come from MainMissionProgress, not from the campaign
        // progress.
        i = 1;
        MissionDescription desc = _clientMissionsManager.CampaignDescription.MainMission;
        string mainDescUp = I2.Loc.LocalizationManager.GetTranslation(desc.Description.mTerm);
        foreach (MissionProgress progress in _clientMissionsManager.PlayerMissionsProfile.MainMissionProgress)
        {
            count = string.Format(" <color=#9DFEFE>{0}/{1}</color>", progress.CurrentCount, progress.DesiredCount);
            mainDescUp = mainDescUp.Replace(string.Format("{{[ACTION{0}]}}", i), count);
            i++;
        }

        IInventory profileInven = _services.GetService<IClientManager>().GetPlayerProfile(_services.GetService<IPlayer>().NetId).Inventory;
        i = 1;
        foreach (var resource in desc.MissionTargetResources)
        {
            int c = profileInven.GetResourceCount(resource.x);
            if (c == -1)
                c = 0;

            count = string.Format(" <color=#9DFEFE>{0}/{1}</color>", c, resource.y);

            mainDescUp = mainDescUp.Replace(string.Format("{{[TARGET{0}]}}", i), count);
            i++;
        }

        missionsBoxModel.MainItem.Discription = mainDescUp;
        // As with the other items, the skip button is turned off only when there is no skip price.
        if (desc.SkipPrice.Length == 0)
            missionsBoxModel.MainItem.EnableSkipButton = false;

        missionsBoxModel.MainItem.Name = _clientMissionsManager.CampaignDescription.MainMission.MissionName;
        missionsBoxModel.MainItem.missionDescription = _clientMissionsManager.CampaignDescription.MainMission;
        missionsBoxModel.MainItem.Price = _clientMissionsManager.CampaignDescription.MainMission.SkipPrice;
        missionsBoxModel.MainItem.Reward = _clientMissionsManager.CampaignDescription.MainMission.CompleteReward;
        missionsBoxModel.MainItem.Image = _clientMissionsManager.CampaignDescription.MainMission.DetailsImage;
        // The model is flagged as shown even when the view call below is skipped.
        missionsBoxModel.ShowHide = true;

        // While the mission-complete box is on screen, the missions view is not opened and no
        // analytics screen event is sent. The model data is still refreshed.
        if (!Singleton<ViewManager>.Instance.GetView<MissionsCompleteBoxModel>().IsShowing())
        {
            Singleton<ViewManager>.Instance.ShowView<MissionsBoxModel>();
            _services.GetService<IGameAnalytics>().Screen("mission", null);
        }
    }

    /// <summary>
    /// Shows a fixed English "Comming soon!" dialog with only a Close button.
    /// </summary>
    public void OpenRating()
    {
        DialogBoxModel.ShowDialog(
                    "Info", 
                    "Comming soon!", "", DialogBoxModel.Buttons.Close, null, null, null, null);
    }

    public void OpenShopAnalitycs(string name)
    {
        _services.GetService<IGameAnalytics>().ReportOpenCoinsStoreButton(name);
    }

    /// <summary>
    /// Fills the gold tab of the store and shows it. If the gold tab is already selected and its
    /// list is not empty, the method returns early so an open tab is not rebuilt.
    /// </summary>
    public void ShopGold()
    {
        StoreUIModel storeModel = Singleton<ModelManager>.Instance.GetModel<StoreUIModel>();

        if (storeModel.TabGoldSelect && storeModel.GoldItems.Count != 0)
            return;

        // These layout values are set before the early-return checks of any later calls. Every
        // shop tab uses three columns.
        ColumnCountCoins = 3;
        OverrideSortingPanelCoins = true;

        _services.GetService<IGameAnalytics>().ReportOpenCoinsStore("Gold");

        // The list is emptied before refilling, because a tab that was not selected may still hold
        // items from an earlier visit.
        storeModel.GoldItems.Clear();

        int StoreID = _services.GetService<IStoreManager>().GetTabGoldStore();

        IStore store = _services.GetService<IStoreManager>().GetStore(StoreID);

        int indexItem = 0;
        // Each store entry becomes one coin item, with a title built from its prices (cost) and
        // its contents (name).
        foreach (var item in store.GetData().ItemsConteiner)
        {
            int i = 0;
            string cost = "";

            foreach (var price in item.PurchasePrice)
            {
                // A non-empty InAppId marks a real-money price. If the purchaser knows the
                // product, its localized price string is shown with no currency sprite. Otherwise
                // InAppAmount is shown with the currency sprite. An empty id means an in-game
                // price, and Amount is used.
                if(price.InAppId != "")
                {
                    if(_purchaser.HasItem(price.InAppId))
                    {
                        Debug.Log("HasItem " + price.InAppId);
                        UnityEngine.Purchasing.Product product = _purchaser.GetProductsWithID(price.InAppId);
                        Debug.Log("Product " + product);
                        cost += string.Format("<font=\"Kiddy Kitty SDF\" material=\"Kiddy Kitty SDF - Outline Coins\"><color=#{0}>{1}</color></font>", UtilityUI.ColorToHex(price.Currency.TextColor), product.metadata.localizedPriceString);
                    }
                    else
                    {
                        cost += string.Format("<font=\"Kiddy Kitty SDF\" material=\"Kiddy Kitty SDF - Outline Coins\"><color=#{0}>{1}</color><sprite=\"{2}\" index=0></font>", UtilityUI.ColorToHex(price.Currency.TextColor), price.InAppAmount, price.Currency.TextTagName);
                    }
                }
                    
                else
                    cost += string.Format("<font=\"Kiddy Kitty SDF\" material=\"Kiddy Kitty SDF - Outline Coins\"><color=#{0}>{1}</color><sprite=\"{2}\" index=0></font>", UtilityUI.ColorToHex(price.Currency.TextColor), price.Amount, price.Currency.TextTagName);
                

                // Separators go between entries only. For two prices, i becomes 1 and a comma is
                // added, then i becomes 2, which equals Length, so the result is "A,B".
                i++;

                if (i != item.PurchasePrice.Length)
                {
                    cost += ",";
                }
            }

            i = 0;
            string name = "";
            foreach (var nameItem in item.Items)
            {
                // Pack contents are read as Currency results. Each one's colour, pack count and
                // sprite tag form one part of the name.
                Currency currency = nameItem.Item.Result as Currency;

                name += string.Format("<font=\"Kiddy Kitty SDF\" material=\"Kiddy Kitty SDF - Outline Coins\"><color=#{0}>{1}</color><sprite=\"{2}\" index=0></font>", UtilityUI.ColorToHex(currency.TextColor), (int)nameItem.OverrideCountInPack, currency.TextTagName);
                i++;
                // Pack parts are joined with "+" in the same way prices are joined with ",", so
                // the last part has no trailing separator.
                if (i != item.Items.Count)
                {
                    name += "+";
                }
            }

            // The localized template holds the literal markers "[{0}]" for the contents and
            // "[{1}]" for the price. Replace swaps them as plain text.
            string title = I2.Loc.LocalizationManager.GetTranslation("StoreCoins/button_lable").Replace("[{0}]", name).Replace("[{1}]", cost);

            UICoinItemModel itemModel = new UICoinItemModel(_services);
            itemModel.Title = title;
            itemModel.StoreId = StoreID;
            // IndexInStore counts every entry of ItemsConteiner from 0 in order, so each item
            // points back to its position in store StoreID.
            itemModel.IndexInStore = indexItem;

            storeModel.GoldItems.Add(itemModel);

            indexItem++;
        }

       
        storeModel.ShowHide = true;
        // The tab is marked selected only after the list is filled. That pairing is what the
        // early-return check at the start tests for.
        storeModel.TabGoldSelect = true;

        Singleton<ViewManager>.Instance.ShowView<StoreUIModel>();
    }

    /// <summary>
    /// Same flow as ShopGold, but using the crystal store, the CrystalItems list and the crystal
    /// tab flag. Any change to the title or price format has to be repeated in all three shop
    /// methods to keep them consistent.
    /// </summary>
    public void ShopCrystal()
    {
        StoreUIModel storeModel = Singleton<ModelManager>.Instance.GetModel<StoreUIModel>();

        if (storeModel.TabCrystalSelect && storeModel.CrystalItems.Count != 0)
            return;

        ColumnCountCoins = 3;
        OverrideSortingPanelCoins = true;

        _services.GetService<IGameAnalytics>().ReportOpenCoinsStore("Crystal");

        storeModel.CrystalItems.Clear();

        int StoreID = _services.GetService<IStoreManager>().GetTabCrystalStore();

        IStore store = _services.GetService<IStoreManager>().GetStore(StoreID);

        int indexItem = 0;
        foreach (var item in store.GetData().ItemsConteiner)
        {
            int i = 0;
            string cost = "";

            foreach (var price in item.PurchasePrice)
            {
                if (price.InAppId != "")
                {
                    if (_purchaser.HasItem(price.InAppId))
                    {
                        UnityEngine.Purchasing.Product product = _purchaser.GetProductsWithID(price.InAppId);
                        cost += string.Format("<font=\"Kiddy Kitty SDF\" material=\"Kiddy Kitty SDF - Outline Coins\"><color=#{0}>{1}</color></font>", UtilityUI.ColorToHex(price.Currency.TextColor), product.metadata.localizedPriceString);
                    }
                    else
                    {
                        cost += string.Format("<font=\"Kiddy Kitty SDF\" material=\"Kiddy Kitty SDF - Outline Coins\"><color=#{0}>{1}</color><sprite=\"{2}\" index=0></font>", UtilityUI.ColorToHex(price.Currency.TextColor), price.InAppAmount, price.Currency.TextTagName);
                    }
                }
                else
                    cost += string.Format("<font=\"Kiddy Kitty SDF\" material=\"Kiddy Kitty SDF - Outline Coins\"><color=#{0}>{1}</color><sprite=\"{2}\" index=0></font>", UtilityUI.ColorToHex(price.Currency.TextColor), price.Amount, price.Currency.TextTagName);


                i++;

                if (i != item.PurchasePrice.Length)
                {
                    cost += ",";
                }
            }

            i = 0;
            string name = "";
            foreach (var nameItem in item.Items)
            {
                Currency currency = nameItem.Item.Result as Currency;

                name += string.Format("<font=\"Kiddy Kitty SDF\" material=\"Kiddy Kitty SDF - Outline Coins\"><color=#{0}>{1}</color><sprite=\"{2}\" index=0></font>", UtilityUI.ColorToHex(currency.TextColor), (int)nameItem.OverrideCountInPack, currency.TextTagName);
                i++;
                if (i != item.Items.Count)
                {
                    name += "+";
                }
            }

            string title = I2.Loc.LocalizationManager.GetTranslation("StoreCoins/button_lable").Replace("[{0}]", name).Replace("[{1}]", cost);

            UICoinItemModel itemModel = new UICoinItemModel(_services);
            itemModel.Title = title;
            itemModel.StoreId = StoreID;
            itemModel.IndexInStore = indexItem;

            storeModel.CrystalItems.Add(itemModel);

            indexItem++;
        }


        storeModel.ShowHide = true;
        storeModel.TabCrystalSelect = true;

        Singleton<ViewManager>.Instance.ShowView<StoreUIModel>();
    }

    /// <summary>
    /// Same flow as ShopGold, but using the rubin store, the RubinItems list and the rubin tab
    /// flag.
    /// </summary>
    public void ShopRubin()
    {
        StoreUIModel storeModel = Singleton<ModelManager>.Instance.GetModel<StoreUIModel>();

        if (storeModel.TabRubinSelect && storeModel.RubinItems.Count != 0)
            return;

        ColumnCountCoins = 3;
        OverrideSortingPanelCoins = true;

        _services.GetService<IGameAnalytics>().ReportOpenCoinsStore("Rubin");

        storeModel.RubinItems.Clear();

        int StoreID = _services.GetService<IStoreManager>().GetTabRubinStore();

        IStore store = _services.GetService<IStoreManager>().GetStore(StoreID);

        int indexItem = 0;
        foreach (var item in store.GetData().ItemsConteiner)
        {
            int i = 0;
            string cost = "";

            foreach (var price in item.PurchasePrice)
            {
                if (price.InAppId != "")
                {
                    if (_purchaser.HasItem(price.InAppId))
                    {
                        UnityEngine.Purchasing.Product product = _purchaser.GetProductsWithID(price.InAppId);
                        cost += string.Format("<font=\"Kiddy Kitty SDF\" material=\"Kiddy Kitty SDF - Outline Coins\"><color=#{0}>{1}</color></font>", UtilityUI.ColorToHex(price.Currency.TextColor), product.metadata.localizedPriceString);
                    }
                    else
                    {
                        cost += string.Format("<font=\"Kiddy Kitty SDF\" material=\"Kiddy Kitty SDF - Outline Coins\"><color=#{0}>{1}</color><sprite=\"{2}\" index=0></font>", UtilityUI.ColorToHex(price.Currency.TextColor), price.InAppAmount, price.Currency.TextTagName);
                    }
                }
                else
                    cost += string.Format("<font=\"Kiddy Kitty SDF\" material=\"Kiddy Kitty SDF - Outline Coins\"><color=#{0}>{1}</color><sprite=\"{2}\" index=0></font>", UtilityUI.ColorToHex(price.Currency.TextColor), price.Amount, price.Currency.TextTagName);


                i++;

                if (i != item.PurchasePrice.Length)
                {
                    cost += ",";
                }
            }

            i = 0;
            string name = "";
            foreach (var nameItem in item.Items)
            {
                Currency currency = nameItem.Item.Result as Currency;

                name += string.Format("<font=\"Kiddy Kitty SDF\" material=\"Kiddy Kitty SDF - Outline Coins\"><color=#{0}>{1}</color><sprite=\"{2}\" index=0></font>", UtilityUI.ColorToHex(currency.TextColor), (int)nameItem.OverrideCountInPack, currency.TextTagName);
                i++;
                if (i != item.Items.Count)
                {
                    name += "+";
                }
            }

            string title = I2.Loc.LocalizationManager.GetTranslation("StoreCoins/button_lable").Replace("[{0}]", name).Replace("[{1}]", cost);

            UICoinItemModel itemModel = new UICoinItemModel(_services);
            itemModel.Title = title;
            itemModel.StoreId = StoreID;
            itemModel.IndexInStore = indexItem;

            storeModel.RubinItems.Add(itemModel);

            indexItem++;
        }


        storeModel.ShowHide = true;
        // Selecting the tab here is what makes a second ShopRubin call return early while its list
        // is filled.
        storeModel.TabRubinSelect = true;

        Singleton<ViewManager>.Instance.ShowView<StoreUIModel>();
    }

    /// <summary>
    /// Deletes only the "SHARES" PlayerPrefs entry. The offer list in the store model is left as it
    /// is.
    /// </summary>
    public void ClearShares()
    {
        PlayerPrefs.DeleteKey("SHARES");
    }

    /// <summary>
    /// Fills the special-offer tab from the shares database and shows it. Like the shop methods, it
    /// returns early if the offer tab is already selected and filled. indexItem only sets the
    /// scroll target.
    /// </summary>
    public void InitShares(int indexItem = 0)
    {
        StoreUIModel storeModel = Singleton<ModelManager>.Instance.GetModel<StoreUIModel>();

        if (storeModel.TabOfferSelect && storeModel.OfferItems.Count != 0)
            return;

        _services.GetService<IGameAnalytics>().Screen("shop_special_offer", null);

        storeModel.OfferItems.Clear();

        SharesItems sharesItems = _services.GetService<ISharesManager>().GetDatabase();
        // Concat keeps the regular items first, followed by the special items, and that order is
        // how the offers are listed.
        IEnumerable<SharesItem> Combined = sharesItems.Items.Concat(sharesItems.SpecialItems);

        int indexsum = 0;
        foreach (SharesItem item in Combined)
        {
            // Entries with Use set are skipped completely, so they never appear as offers.
            if (!item.Use)
            {
                indexsum++;
                string separator = ",";
                UIOfferItemModel offeritem = new UIOfferItemModel(_services);
                offeritem.sharesItem = item;
                offeritem.ResourceItems = new ListModel();

                // The cost text starts with the localized buy label, and the prices are appended
                // after it.
                string cost = I2.Loc.LocalizationManager.GetTranslation("ShopShares/Button_Buy");

                int i = 0;
                // An empty product name means the offer is paid with in-game currency, and all its
                // prices are listed with commas between them. A named product is shown with its
                // store-localized price, but only if the purchaser knows that product. Otherwise
                // the cost is just the buy label.
                if (item.ProductData.Name == "")
                {
                    foreach (var price in item.PurchasePrice)
                    {
                        cost += string.Format("<font=\"Kiddy Kitty SDF\" material=\"Kiddy Kitty SDF - Outline Coins\"><color=#{0}>{1}</color><sprite=\"{2}\" index=0></font>", UtilityUI.ColorToHex(price.Currency.TextColor), price.Amount, price.Currency.TextTagName);

                        i++;

                        if (i != item.PurchasePrice.Count)
                        {
                            cost += separator;
                        }
                    }
                }
                else
                {
                    if (_purchaser.HasItem(item.ProductData.Name))
                    {
                        UnityEngine.Purchasing.Product product = _purchaser.GetProductsWithID(item.ProductData.Name);
                        // The real-money price uses a fixed colour instead of a currency's text
                        // colour, and has no sprite.
                        cost += string.Format("<font=\"Kiddy Kitty SDF\" material=\"Kiddy Kitty SDF - Outline Coins\"><color=#{0}>{1}</color></font>", "32FE00", product.metadata.localizedPriceString);
                    }
                }
                         
                offeritem.Cost = cost;

                // Each skin entry becomes one model that can show body, head and legs parts
                // together. It is added even when all three parts are null. Vehicle, emoji and
                // coin models are added only when their item is set.
                foreach (var skin in item.Skins)
                {
                    SharesItemModel resourseModel = new SharesItemModel(_services);
                    if (skin.body != null)
                    {
                        resourseModel.BodyIcon = skin.body.Image;

                        // A zero multiplier shows no speed line. A positive one gets the up icon
                        // and an explicit "+", so 2 shows as "+2". A negative one gets the down
                        // icon, and its own minus sign comes from formatting.
                        if (skin.body.SpeedMultiplier != 0)
                        {
                            resourseModel.TitleSpeedBody = true;
                            if (skin.body.SpeedMultiplier > 0)
                                resourseModel.BodySpeed = string.Format("<sprite=\"IcoSpeedUp\" index=0>+{0}", skin.body.SpeedMultiplier);
                            else
                                resourseModel.BodySpeed = string.Format("<sprite=\"IcoSpeedDown\" index=0>{0}", skin.body.SpeedMultiplier);
                        }

                        resourseModel.IsBody = true;
                    }

                    if (skin.head != null)
                    {
                        resourseModel.HeadIcon = skin.head.Image;

                        if (skin.head.SpeedMultiplier != 0)
                        {
                            resourseModel.TitleSpeedHead = true;
                            if (skin.head.SpeedMultiplier > 0)
                                resourseModel.HeadSpeed = string.Format("<sprite=\"IcoSpeedUp\" index=0>+{0}", skin.head.SpeedMultiplier);
                            else
                                resourseModel.HeadSpeed = string.Format("<sprite=\"IcoSpeedDown\" index=0>{0}", skin.head.SpeedMultiplier);
                        }
                        
                        resourseModel.IsHead = true;
                    }

                    if (skin.legs != null)
                    {
                        resourseModel.LegsIcon = skin.legs.Image;

                        if (skin.legs.SpeedMultiplier != 0)
                        {
                            resourseModel.TitleSpeedLegs = true;
                            if (skin.legs.SpeedMultiplier > 0)
                                resourseModel.LegsSpeed = string.Format("<sprite=\"IcoSpeedUp\" index=0>+{0}", skin.legs.SpeedMultiplier);
                            else
                                resourseModel.LegsSpeed = string.Format("<sprite=\"IcoSpeedDown\" index=0>{0}", skin.legs.SpeedMultiplier);
                        }

                        resourseModel.IsLegs = true;
                    }


                    offeritem.ResourceItems.Add(resourseModel);
                }

                foreach (var vehicle in item.Vehicles)
                {
                    SharesItemModel resourseModel = new SharesItemModel(_services);
                    if (vehicle.vehicle != null)
                    {
                        resourseModel.VehicleIcon = vehicle.vehicle.Image;

                        if (vehicle.vehicle.SpeedMultiplier != 0)
                        {
                            resourseModel.TitleSpeedVechicle = true;
                            if (vehicle.vehicle.SpeedMultiplier > 0)
                                resourseModel.VehicleSpeed = string.Format("<sprite=\"IcoSpeedUp\" index=0>+{0}", vehicle.vehicle.SpeedMultiplier);
                            else
                                resourseModel.VehicleSpeed = string.Format("<sprite=\"IcoSpeedDown\" index=0>{0}", vehicle.vehicle.SpeedMultiplier);
                        }

                        resourseModel.IsVechicle = true;

                        offeritem.ResourceItems.Add(resourseModel);
                    }
                }


                foreach (var emoji in item.Emojis)
                {
                    SharesItemModel resourseModel = new SharesItemModel(_services);
                    if (emoji.emoji != null)
                    {
                        resourseModel.emojiItem = emoji.emoji;
                        resourseModel.EmojiIcon = emoji.emoji.Image;
                        resourseModel.EmojiCount = emoji.count.ToString();

                        // Emojis with a CountDefault of 0 get the special slot background, and all
                        // others get the usual one.
                        if (emoji.emoji.CountDefault == 0)
                            resourseModel.ImageBgItem = "Textures/UI/inventar_slot_special";
                        else
                            resourseModel.ImageBgItem = "Textures/UI/inventar_slot_usual";

                        resourseModel.IsEmoji = true;

                        offeritem.ResourceItems.Add(resourseModel);
                    }
                }

                foreach (Coins coin in item.Coins)
                {
                    SharesItemModel resourseModel = new SharesItemModel(_services);
                    if (coin.coins)
                    {
                        resourseModel.CoinIcon = coin.coins.Image;
                        resourseModel.CoinCount = coin.count.ToString();
                        resourseModel.IsCoins = true;

                        offeritem.ResourceItems.Add(resourseModel);
                    }
                }

                // The date line is the localized label followed by the offer date as
                // day.month.four-digit-year, formatted with the invariant culture so it looks the
                // same in every language.
                string title = I2.Loc.LocalizationManager.GetTranslation("ShopShares/Title_Date");
                title += item.m_dateData.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);

                // The offer title comes from the item's name for the current language code, so it
                // depends on the language active when the list is built.
                offeritem.Title = item.GetName(I2.Loc.LocalizationManager.CurrentLanguageCode);
                offeritem.Date = title;

                storeModel.OfferItems.Add(offeritem);
            }

        }

        // The scroll target is one more than the given index. The default of 0 scrolls to position
        // 1.
        storeModel.ScrollShares = indexItem+1;

        storeModel.TabOfferSelect = true;
        storeModel.ShowHide = true;

        Singleton<ViewManager>.Instance.ShowView<StoreUIModel>();
    }
    #endregion



    #region CharacterWardrobe
    /// <summary>
    /// Shows the same placeholder dialog as OpenRating.
    /// </summary>
    public void OpenShop()
    {
        DialogBoxModel.ShowDialog(
            "Info",
            "Comming soon!", "", DialogBoxModel.Buttons.Close, null, null, null, null);
    }
    #endregion CharacterWardrobe

    #region Challenge

    /// <summary>
    /// Toggles the current challenge box based on its ShowHide flag. It does nothing until a
    /// ShowChallenge* method has set a current box.
    /// </summary>
    public void ShowHideChallenge()
    {
        if (_currentChallengeBoxModel != null)
        {
            if(_currentChallengeBoxModel.ShowHide)
            {
                HideChallenge();
            }
            else
            {
                ShowChallenge();
            }
        }
    }

    public void HideChallenge()
    {
        if (_currentChallengeBoxModel != null)
        {
            _currentChallengeBoxModel.Hide();
        }
    }

    public void ShowChallenge()
    {
        if (_currentChallengeBoxModel != null)
        {
            _currentChallengeBoxModel.Show();
        }
    }

    /// <summary>
    /// Reuses the existing give-smile box model or creates one, makes it the current challenge box
    /// and fills it. The three arrays are read in parallel by index, so itemBotIcons and valueDone
    /// need at least as many entries as itemSmileIcons.
    /// </summary>
    public void ShowChallengeGiveSmile(string term, int countUser, int countCoins, string iconCurrency, string colorCurrency, string[] itemSmileIcons, string[] itemBotIcons, bool[] valueDone)
    {
        ChallegeGiveSmileBoxModel boxModel = Singleton<ModelManager>.Instance.GetModel<ChallegeGiveSmileBoxModel>();

        if (boxModel == null)
        {
            boxModel = Singleton<ModelManager>.Instance.CreateModel<ChallegeGiveSmileBoxModel>();
        }

        _currentChallengeBoxModel = boxModel;

        boxModel.Term = term;
        boxModel.CountUser = countUser;
        boxModel.CountCoins = countCoins;
        boxModel.IconCurrency = iconCurrency;
        boxModel.ColorCurrency = colorCurrency;
        boxModel.ShowHide = true;

        // A new list on each call replaces any items from an earlier challenge.
        boxModel.Items = new ListModel();

        for(int i = 0; i < itemSmileIcons.Length; i++)
        {
            ChallegeGiveSmileItemModel itemBoxModel = new ChallegeGiveSmileItemModel();
            itemBoxModel.IconBot = itemBotIcons[i];
            itemBoxModel.IconEmoji = itemSmileIcons[i];
            itemBoxModel.IsDone = valueDone[i];

            boxModel.Items.Add(itemBoxModel);
        }

        // The challenge button is shown once a challenge box has been filled.
        ShowHideButonChallenge = true;

        Singleton<ViewManager>.Instance.ShowView<ChallegeGiveSmileBoxModel>();
    }

    /// <summary>
    /// Same pattern as ShowChallengeGiveSmile, with one icon per item. valueDone needs at least as
    /// many entries as itemIcons.
    /// </summary>
    public void ShowChallengeCheckin(string term, int countUser, int countCoins, string iconCurrency, string colorCurrency, string[] itemIcons, bool[] valueDone)
    {
        ChallegeCheckinBoxModel boxModel = Singleton<ModelManager>.Instance.GetModel<ChallegeCheckinBoxModel>();

        if (boxModel == null)
        {
            boxModel = Singleton<ModelManager>.Instance.CreateModel<ChallegeCheckinBoxModel>();
        }

        _currentChallengeBoxModel = boxModel;

        boxModel.Term = term;
        boxModel.CountUser = countUser;
        boxModel.CountCoins = countCoins;
        boxModel.IconCurrency = iconCurrency;
        boxModel.ColorCurrency = colorCurrency;
        boxModel.ShowHide = true;

        boxModel.Items = new ListModel();

        for (int i = 0; i < itemIcons.Length; i++)
        {
            ChallegeCheckinItemModel itemBoxModel = new ChallegeCheckinItemModel();
            itemBoxModel.Icon = itemIcons[i];
            itemBoxModel.IsDone = valueDone[i];

            boxModel.Items.Add(itemBoxModel);
        }

        ShowHideButonChallenge = true;

        Singleton<ViewManager>.Instance.ShowView<ChallegeCheckinBoxModel>();
    }

    /// <summary>
    /// Same pattern again, with no done flags. iconCoins must not be null, because its Image is
    /// read to set the coin icon.
    /// </summary>
    public void ShowChallengeMinute(string name, int coins, Currency iconCoins, string[] itemIcons)
    {
        ChallegeMinuteBoxModel boxModel = Singleton<ModelManager>.Instance.GetModel<ChallegeMinuteBoxModel>();

        if (boxModel == null)
        {
            boxModel = Singleton<ModelManager>.Instance.CreateModel<ChallegeMinuteBoxModel>();
        }

        // From here on, the toggle and show/hide methods act on this minute challenge box instead
        // of any earlier one.
        _currentChallengeBoxModel = boxModel;

        boxModel.ShowHide = true;

        boxModel.Coins = coins;
        boxModel.Items = new ListModel();
        boxModel.IconCoins = iconCoins.Image;
        for (int i = 0; i < itemIcons.Length; i++)
        {
            ChallegeMinuteItemModel item = new ChallegeMinuteItemModel();
            item.Icon = itemIcons[i];

            boxModel.Items.Add(item);
        }

        ShowHideButonChallenge = true;

        Singleton<ViewManager>.Instance.ShowView<ChallegeMinuteBoxModel>();
    }

    #endregion Challenge
}
