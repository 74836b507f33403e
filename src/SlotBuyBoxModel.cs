/*
 * Runs the purchase of an extra inventory slot. Buy takes the slot price from the first item of
 * the store the store manager names as the slot store and checks it against the player's
 * inventory. On success it reports analytics, shows notifications, sends the purchase for IdStore,
 * IdItem and GameResourceType, scrolls the hall inventory to its end and hides the box. When funds
 * fall short, a dialog offers cancel and a callback that opens the shop for the missing currency.
 */
using Game;
using I2.Loc;
using UnityEngine;
using EVLAVIK;

public class SlotBuyBoxModel : DictionaryModel
{
    private IServices _services;
    private IClientTransmitter _clientTransmitter;

    /// <summary>
    /// These three identify the purchase sent to the server in Buy, the only place in this class
    /// that reads them.
    /// </summary>
    public int IdItem;
    public int IdStore;
    public GameResourceTypes GameResourceType;

    public SlotBuyBoxModel()
    {
        // Takes IServices from the same GameObject as the scene's Services object, then fetches
        // the transmitter right after.
        Services _srv = UnityEngine.Object.FindObjectOfType<Services>();
        if (_srv != null)
        {
            _services = _srv.GetComponent<IServices>();
        }
        else
        {
            Debug.Log("SlotBuyBoxModel no finde Services");
        }

        _clientTransmitter = _services.GetService<IClientTransmitter>();
        IsHideButtonBuy = false;
        IsHideButtonBuyPack = false;
    }

    public string LableButtonBuy
    {
        get { return GetProperty<string>("LableButtonBuy"); }
        set { SetProperty("LableButtonBuy", value); }
    }

    public string LableButtonBuyPack
    {
        get { return GetProperty<string>("LableButtonBuyPack"); }
        set { SetProperty("LableButtonBuyPack", value); }
    }

    public string Icon
    {
        get { return GetProperty<string>("Icon"); }
        set { SetProperty("Icon", value); }
    }

    public bool IsHideButtonBuy
    {
        get { return GetProperty<bool>("IsHideButtonBuy"); }
        set { SetProperty("IsHideButtonBuy", value); }
    }

    public bool IsHideButtonBuyPack
    {
        get { return GetProperty<bool>("IsHideButtonBuyPack"); }
        set { SetProperty("IsHideButtonBuyPack", value); }
    }

    public void Buy()
    {
        IPlayer player = _services.GetService<IPlayer>();
        IClientManager manager = _services.GetService<IClientManager>();
        IPlayerProfile playerProfile = manager.GetPlayerProfile(player.NetId);

        IInventory inv = playerProfile.Inventory;
        IStoreManager stroreManager = _services.GetService<IStoreManager>();
        int storeSlot = stroreManager.GetSlotStore();
        // Only the first item of the first container is read, so that entry's price counts as the
        // slot price.
        IStoreItem slot = stroreManager.GetStore(storeSlot).GetData().ItemsConteiner[0].Items[0].Item.Result;

        byte typeStoreNoCoins;
        // Besides the result, the check writes into typeStoreNoCoins which currency is short; the
        // failure callback reads it.
        if (inv.СheckForCoins(slot.PurchasePrice, out typeStoreNoCoins))
        {
            IGameAnalytics _gameAnalytics = _services.GetService<IGameAnalytics>();
            _gameAnalytics.ReportBuySlotInventory(slot.PurchasePrice);
            foreach (CurrencyDefinition item in slot.PurchasePrice)
            {
                // Each price entry appears as a negative change; for example, a price of 100 coins
                // shows -100.
                var resource = new CurrencyResource(item.Currency.CurrencyType, item.Amount * -1);
                NotificationManager.Instance.ShowResources(resource);
            }
            NotificationManager.Instance.ShowBuySlot();
            _clientTransmitter.BuyItem(player.NetId, IdStore, IdItem, GameResourceType, -1, -1, "", false);

            HallModel _hallModel = ModelManager.Instance.GetModel<HallModel>();
            _hallModel.ScrolInventoryToEnd = true;
            Hide();
        }
        else
        {
            // The dialog calls the callback later, and it captures typeStoreNoCoins, which already
            // holds the short currency by then.
            DialogBoxModel.ShowDialog(LocalizationManager.GetTranslation("DialogBoxNoResources/Title"), LocalizationManager.GetTranslation("DialogBoxNoResources/Content"), "", DialogBoxModel.Buttons.Cancel, null, delegate ()
            {
                HallModel hallModel = ModelManager.Instance.GetModel<HallModel>();
                // The byte is cast to CurrencyTypes, and any value not listed falls to default and
                // opens nothing.
                switch ((CurrencyTypes)typeStoreNoCoins)
                {
                    case CurrencyTypes.Coins:
                        hallModel.ShopGold();
                        break;
                    case CurrencyTypes.Crystals:
                        hallModel.ShopCrystal();
                        break;
                    case CurrencyTypes.Diamond:
                        hallModel.ShopRubin();
                        break;
                    case CurrencyTypes.Like:
                        // A result of -1 means there is no likes offer, so a second dialog with an
                        // empty callback appears instead of the shares view.
                        int sharesPosition = _services.GetService<ISharesManager>().GetItemLikes();
                        if (sharesPosition != -1)
                        {
                            hallModel.InitShares(sharesPosition);
                        }
                        else
                        {
                            DialogBoxModel.ShowDialog(LocalizationManager.GetTranslation("DialogBoxNoResources/Title"), LocalizationManager.GetTranslation("DialogBoxNoResources/Content_Likes"), "", DialogBoxModel.Buttons.Cancel, null, delegate ()
                            {
                            });
                        }

                        break;
                    default:
                        break;
                }


            });
        }


        // This log runs after either branch, whether or not the purchase went through.
        Debug.Log("Click Credits button action.");
    }

    public void BuyPack()
    {
        Debug.Log("Click Credits button action.");
    }

    public bool ShowHide
    {
        get { return GetProperty<bool>("ShowHide"); }
        set { SetProperty("ShowHide", value); }
    }




    /// <summary>
    /// Clears ShowHide before asking ViewManager to hide the view.
    /// </summary>
    public void Hide()
    {
        ShowHide = false;
        ViewManager.Instance.HideView<SlotBuyBoxModel>();
    }
}
