/*
 * Backs one row of a mission list as a property-bag model, holding display values, a layout size
 * and the MissionDescription it was built from. Construction looks up the scene's Services
 * component and caches the client missions manager, which the action handlers then use.
 * OnShowMoreInfo copies the row's mission data, a localized title and a progress text into the
 * shared MissionMoreInfoBoxModel, then asks the ViewManager to show it and logs a screen event.
 * OnSkip pays the mission's skip price through the client transmitter when the player's inventory
 * covers it, and otherwise offers a route to the shop for the missing currency.
 */
using System.Collections.Generic;
using Game;
using I2.Loc;
using UnityEngine;
using EVLAVIK;

public class MissionItemModel : DictionaryModel
{
    private IServices _services;

    /// <summary>
    /// Source data for the handlers: OnPickUpReward, OnShowMoreInfo and OnSkip all read it, so it
    /// must be set before any of them runs.
    /// </summary>
    public MissionDescription missionDescription;

    private IClientMissionsManager _clientMissionsManager;

    /// <summary>
    /// Base row size. SizeItem is derived from it, and the header setters add to this height rather
    /// than to the current SizeItem.
    /// </summary>
    public Vector2 sizeDefault = new Vector2(1282, 266);
    /// <summary>
    /// Extra height for the level header, so with the defaults a row showing it is 266 + 80 = 346
    /// high.
    /// </summary>
    public float sizeHeaderlevel = 80;

    public MissionItemModel()
    {
        SizeItem = sizeDefault;
        EnableSkipButton = true;
        Init();
    }

    /// <summary>
    /// sizeDefault is replaced before SizeItem is set, so the header setters later grow from the
    /// supplied size rather than from 1282 by 266.
    /// </summary>
    public MissionItemModel(Vector2 size)
    {
        sizeDefault = size;
        SizeItem = sizeDefault;
        EnableSkipButton = true;
        Init();
    }

    /// <summary>
    /// Resolves services from the first Services object found in the scene; the missions manager is
    /// fetched here once and reused by the handlers.
    /// </summary>
    private void Init()
    {
        Services services = Object.FindObjectOfType<Services>();

        if (services != null)
        {
            _services = services.GetComponent<IServices>();
        }
        else
        {
            Debug.Log("MissionItemModel no finde Services");
        }

        _clientMissionsManager = _services.GetService<IClientMissionsManager>();
    }


    
    public bool EnableSkipButton
    {
        get { return GetProperty<bool>(); }
        set { SetProperty(value); }
    }


    public bool IsBoss
    {
        get { return GetProperty<bool>(); }
        set { SetProperty(value); }
    }
    /// <summary>
    /// Showing the header grows the row height by sizeHeaderlevel. Hiding it restores sizeDefault
    /// outright, which also drops any extra height set by IsLockHeader.
    /// </summary>
    public bool IsShowLevelHeader
    {
        get { return GetProperty<bool>(); }
        set
        {
            SetProperty(value);
            if (value)
            {
                SizeItem = new Vector2(sizeDefault.x, sizeDefault.y + sizeHeaderlevel);
            }
            else
            {
                SizeItem = sizeDefault;
            }
        }
    }

    public string ImageAvatarCharacter
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }

    public string Image
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }

    public string EmojiBoss
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }

    public string Discription
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }

    public string Action1Progress
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }

    public string Action2Progress
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }

    public string MissionsComplateInLevel
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }

    public int Level
    {
        get { return GetProperty<int>(); }
        set { SetProperty(value); }
    }

    public bool WaitReward
    {
        get { return GetProperty<bool>(); }
        set { SetProperty(value); }
    }

    public bool Archive
    {
        get { return GetProperty<bool>(); }
        set { SetProperty(value); }
    }

    public Vector2 SizeItem
    {
        get { return GetProperty<Vector2>(); }
        set { SetProperty(value); }
    }

    public bool IsDone
    {
        get { return GetProperty<bool>(); }
        set { SetProperty(value); }
    }

    public bool IsLock
    {
        get { return GetProperty<bool>(); }
        set { SetProperty(value); }
    }

    /// <summary>
    /// Works like IsShowLevelHeader but with a fixed 60 extra, so the defaults give 1282 by 326;
    /// whichever header setter runs last decides SizeItem.
    /// </summary>
    public bool IsLockHeader
    {
        get { return GetProperty<bool>(); }
        set
        {
            SetProperty(value);
            if (value)
            {
                SizeItem = new Vector2(sizeDefault.x, sizeDefault.y + 60);
            }
            else
            {
                SizeItem = sizeDefault;
            }
        }
    }

    public RewardData Reward
    {
        get { return GetProperty<RewardData>(); }
        set { SetProperty(value); }
    }

    public string Name
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }

    public string LockInfo
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }

    public CurrencyDefinition[] Price
    {
        get { return GetProperty<CurrencyDefinition[]>(); }
        set { SetProperty(value); }
    }

    /// <summary>
    /// Asks the missions manager for this row's reward, keyed by the mission's uniqueId.
    /// </summary>
    public void OnPickUpReward()
    {
        _clientMissionsManager.TryGetReward(missionDescription.uniqueId);
    }

    /// <summary>
    /// Fills the shared info box model field by field and shows its view only after every field,
    /// including the built description, has been set.
    /// </summary>
    public void OnShowMoreInfo()
    {
        MissionMoreInfoBoxModel missionmoreinfoboxmodel = ModelManager.Instance.GetModel<MissionMoreInfoBoxModel>();
        missionmoreinfoboxmodel.ShowHide = true;
        missionmoreinfoboxmodel.missionDescription = missionDescription;
        missionmoreinfoboxmodel.Reward = missionDescription.CompleteReward;
        missionmoreinfoboxmodel.DiscriptionBubble = missionDescription.DescriptionBuble;
        missionmoreinfoboxmodel.ImageReward = missionDescription.IconReward;
        missionmoreinfoboxmodel.Price = missionDescription.SkipPrice;
        missionmoreinfoboxmodel.Image = missionDescription.DetailsImage;
        missionmoreinfoboxmodel.Archive = Archive;
        missionmoreinfoboxmodel.ImageCharacter = this.missionDescription.IconCharacterInfo;

        // Quest and boss missions use a title template with a {[NAME]} slot; other types use one
        // with {[NUMBER]} and {[LEVEL]} slots.
        if (missionDescription.MissionType == MissionTypes.Quest || missionDescription.MissionType == MissionTypes.Bosses)
        {
            missionmoreinfoboxmodel.Name = LocalizationManager.GetTranslation("MissionsBox/header_quest").Replace("{[NAME]}", missionDescription.MissionName);
        }
        else
        {
            missionmoreinfoboxmodel.Name = LocalizationManager.GetTranslation("MissionsBox/header_mission").Replace("{[NUMBER]}", missionDescription.MissionName).Replace("{[LEVEL]}", missionDescription.Level.ToString());
        }

        // The campaign's main mission replaces either template result with its plain mission name.
        if (missionDescription.uniqueId == _clientMissionsManager.CampaignDescription.MainMission.uniqueId)
        {
            missionmoreinfoboxmodel.Name = missionDescription.MissionName;
        }

        // Stays empty when no active mission matches or the type has no case, and then no action
        // placeholder is filled.
        List<MissionProgress> Progress = new List<MissionProgress>();

        switch (missionDescription.MissionType)
        {
            case MissionTypes.Quest:

                // The loop does not stop at a match, so the last entry with this uniqueId supplies
                // the progress.
                foreach (var mission in _clientMissionsManager.ActiveQuestMissions)
                {
                    if (mission.Item1.uniqueId == missionDescription.uniqueId)
                    {
                        Progress = mission.Item2.Progress;
                    }
                }
                break;
            case MissionTypes.Bosses:
                foreach (var mission in _clientMissionsManager.ActiveBossMissions)
                {
                    if (mission.Item1.uniqueId == missionDescription.uniqueId)
                    {
                        Progress = mission.Item2.Progress;
                    }
                }
                break;
            case MissionTypes.Campaign:
                Progress = _clientMissionsManager.PlayerMissionsProfile.CampaignMissionProgress;
                break;
            case MissionTypes.Main:
                Progress = _clientMissionsManager.PlayerMissionsProfile.MainMissionProgress;
                break;
            default:
                break;
        }

        // Placeholders {[ACTION1]}, {[ACTION2]} and so on are filled in list order: for progress
        // entries 3 of 5 and 1 of 2, they become 3/5 and 1/2, each with a leading space and a
        // rich-text color tag.
        string actionString = LocalizationManager.GetTranslation(missionDescription.DescriptionMore.mTerm);
        int i = 1;
        string resultAction = "";

        if (!Archive)
        {
            foreach (MissionProgress p in Progress)
            {
                resultAction = string.Format(" <color=#9DFEFE>{0}/{1}</color>", p.CurrentCount, p.DesiredCount);
                // The doubled braces in the interpolated string are escapes, so for i = 1 the
                // searched text is {[ACTION1]}.
                actionString = actionString.Replace($"{{[ACTION{i}]}}", resultAction);
                ++i;
            }
        }
        else
        {
            // Archived missions are shown from their action definitions, each as its Count over
            // itself, for example 4/4.
            foreach (var action in missionDescription.MissionPlayerActions)
            {
                resultAction = string.Format(" <color=#9DFEFE>{0}/{1}</color>", action.Count, action.Count);
                actionString = actionString.Replace($"{{[ACTION{i}]}}", resultAction);
                ++i;
            }
        }

        missionmoreinfoboxmodel.Discription = actionString;

        ViewManager.Instance.ShowView<MissionMoreInfoBoxModel>();
        
        // Logs a mission_details screen event carrying the mission's uniqueId.
        IGameAnalytics game_analytics = _services.GetService<IGameAnalytics>();
        string arg0 = "mission_details";
        Dictionary <string, object> arg1 = new Dictionary<string, object>(){
            {"id",missionDescription.uniqueId},
        };
        game_analytics.Screen(arg0,arg1);
    }

    /// <summary>
    /// Funds are checked first. The out value names the currency that fell short and is read only
    /// in the dialog callback of the failure branch.
    /// </summary>
    public void OnSkip()
    {
        byte carencyNoEnough;
        IPlayer player = _services.GetService<IPlayer>();
        IPlayerProfile profile = _services.GetService<IClientManager>().GetPlayerProfile(player.NetId);

        if (profile.Inventory.СheckForCoins(missionDescription.SkipPrice, out carencyNoEnough))
        {
            foreach (var price in missionDescription.SkipPrice)
            {
                // Amounts are negated so the notification shows the price as a deduction, one
                // notification per price entry.
                var currency = new CurrencyResource(price.Currency.CurrencyType, price.Amount * -1);
                NotificationManager.Instance.ShowResources(currency);
            }
            // The skip flag is set before the purchase request, which passes the mission's
            // uniqueId alongside fixed literal arguments.
            _services.GetService<IUIGameplayController>().IsSkipMission = true;
            _services.GetService<IClientTransmitter>().BuyItem(player.NetId, 0, 0, GameResourceTypes.None, -1, -1, "", true, null, missionDescription.uniqueId, StoreItemTypes.None);
        }
        else
        {
            DialogBoxModel.ShowDialog(LocalizationManager.GetTranslation("DialogBoxNoResources/Title"), LocalizationManager.GetTranslation("DialogBoxNoResources/Content"), "", DialogBoxModel.Buttons.YES_NO, null,
            () =>
            {
                HallModel hallModel = ModelManager.Instance.GetModel<HallModel>();
                // Opens the shop page matching the missing currency; a currency without a case
                // opens nothing.
                switch (carencyNoEnough)
                {
                    case (byte)CurrencyTypes.Coins:
                        hallModel.ShopGold();
                        break;
                    case (byte)CurrencyTypes.Crystals:
                        hallModel.ShopCrystal();
                        break;
                    case (byte)CurrencyTypes.Diamond:
                        hallModel.ShopRubin();
                        break;
                    case (byte)CurrencyTypes.Like:
                        int amount = _services.GetService<ISharesManager>().GetItemLikes();
                        // When GetItemLikes returns -1, a second dialog with an empty callback
                        // appears instead of the shares screen.
                        if (amount != -1)
                        {
                            hallModel.InitShares(amount);
                        }
                        else
                        {
                            DialogBoxModel.ShowDialog(LocalizationManager.GetTranslation("DialogBoxNoResources/Title"), LocalizationManager.GetTranslation("DialogBoxNoResources/Content_Likes"), "", DialogBoxModel.Buttons.YES_NO, null,
                            () =>
                            {
                            });
                        }

                        break;
                }
            });
        }
    }

}
