/*
 * Backs the mission details box that MissionItemModel fills, holding its display properties and
 * the MissionDescription being shown. The constructor resolves the scene's services and caches the
 * gameplay UI controller and missions manager. Hide clears ShowHide and hides the view. OnSkip
 * repeats the row's paid-skip flow and then closes the box, and OnHideViewMissionMoreInfo detaches
 * itself from the view's disable event.
 */
using Game;
using I2.Loc;
using UnityEngine;
using EVLAVIK;

public class MissionMoreInfoBoxModel : DictionaryModel
{

    private IServices _services;

    /// <summary>
    /// Assigned by the caller before the box is shown; OnSkip reads its SkipPrice and uniqueId.
    /// </summary>
    public MissionDescription missionDescription;

    private IClientMissionsManager _clientMissionsManager;
    private IUIGameplayController _uiGameplayController;

    public bool initCallbackHide;

    /// <summary>
    /// Resolves services the same way the row model does, and both cached services are fetched once
    /// here.
    /// </summary>
    public MissionMoreInfoBoxModel()
    {
        Services services = Object.FindObjectOfType<Services>();

        if (services != null)
        {
            _services = services.GetComponent<IServices>();
        }
        else
        {
            Debug.Log("MissionMoreInfoBoxModel no finde Services");
        }

        _uiGameplayController = _services.GetService<IUIGameplayController>();
        _clientMissionsManager = _services.GetService<IClientMissionsManager>();
    }

    public bool Archive
    {
        get { return GetProperty<bool>(); }
        set { SetProperty(value); }
    }

    public bool EnableSkipButton
    {
        get { return GetProperty<bool>(); }
        set { SetProperty(value); }
    }

    public string Image
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }

    public string ImageCharacter
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }

    public string ImageReward
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }

    public CurrencyDefinition[] Price
    {
        get { return GetProperty<CurrencyDefinition[]>(); }
        set { SetProperty(value); }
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

    public string Discription
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }

    public string DiscriptionBubble
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }

    /// <summary>
    /// MissionItemModel.OnShowMoreInfo sets this to true, and Hide sets it back to false.
    /// </summary>
    public bool ShowHide
    {
        get { return GetProperty<bool>(); }
        set { SetProperty(value); }
    }

    /// <summary>
    /// ShowHide is cleared before the view is hidden, keeping the property in step with the view.
    /// </summary>
    public void Hide()
    {
        ShowHide = false;
        ViewManager.Instance.HideView<MissionMoreInfoBoxModel>();
    }

    /// <summary>
    /// Removes itself from the view's onDisableEvent, so each subscription of this handler fires
    /// only once.
    /// </summary>
    public void OnHideViewMissionMoreInfo()
    {
        ViewManager.Instance.GetView<MissionMoreInfoBoxModel>().transform.GetComponent<MonoBehaviourEvent>().onDisableEvent -= OnHideViewMissionMoreInfo;
    }

    /// <summary>
    /// Follows the same check-then-pay flow as the row's OnSkip. On success it sends the request
    /// with the mission's uniqueId and closes the box; on a shortage the box is left open while the
    /// dialog shows.
    /// </summary>
    public void OnSkip()
    {
        IPlayer player = _services.GetService<IPlayer>();
        IPlayerProfile profile = _services.GetService<IClientManager>().GetPlayerProfile(player.NetId);

        byte carencyNoEnough;

        if (profile.Inventory.СheckForCoins(missionDescription.SkipPrice, out carencyNoEnough))
        {
            foreach (var price in missionDescription.SkipPrice)
            {
                // Each price entry produces one notification with its amount negated, so a price
                // of 50 shows as -50.
                var currency = new CurrencyResource(price.Currency.CurrencyType, price.Amount * -1);
                NotificationManager.Instance.ShowResources(currency);
            }

            _services.GetService<IUIGameplayController>().IsSkipMission = true;

            _services.GetService<IClientTransmitter>().BuyItem(player.NetId, 0, 0, GameResourceTypes.None, -1, -1, "", true, null, missionDescription.uniqueId, StoreItemTypes.None);
            Hide();
        }
        else
        {
            DialogBoxModel.ShowDialog(LocalizationManager.GetTranslation("DialogBoxNoResources/Title"), LocalizationManager.GetTranslation("DialogBoxNoResources/Content"), "", DialogBoxModel.Buttons.YES_NO, null,
            () =>
            {
                HallModel hallModel = ModelManager.Instance.GetModel<HallModel>();
                // Routes to the shop for the currency the check reported missing; a Likes shortage
                // opens the shares screen only when GetItemLikes does not return -1.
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
