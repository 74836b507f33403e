/*
 * Backs the emoji buy/sell panel. Callers set IdEmoji, IdStore and GameResourceType, and the view
 * binds the price and label properties. Buy and BuyPack check the inventory slot limit and ask for
 * confirmation when a purchase would overflow it. They then hand off to ProcessBuy or
 * ProcessBuyPack, which check currency, show local notifications, report analytics and send the
 * purchase to the server. Sell and SellPack send sales the same way. Hide attaches OnHideView to
 * the view's disable event, and OnHideView resets hall panel settings, detaches itself and starts
 * a delayed tutorial animation.
 */
using DG.Tweening;
using Game;
using I2.Loc;
using System.Collections.Generic;
using UnityEngine;

public class EmojiBuySellModel : EVLAVIK.DictionaryModel
{
    private IServices _services;
    private IClientTransmitter _clientTransmitter;
    /// <summary>
    /// Selects the emoji for every lookup, purchase and sale here, so it must be set before
    /// UpdateInfo, Buy or Sell run.
    /// </summary>
    public int IdEmoji;
    /// <summary>
    /// Store id sent with purchases and with purchase analytics.
    /// </summary>
    public int IdStore;
    public GameResourceTypes GameResourceType;

    private IPurchaserIAP _purchaser;
    public EmojiBuySellModel()
    {
        // Services and the purchaser are looked up in the scene at construction, so the model must
        // be created after both components exist.
        var serv = UnityEngine.Object.FindObjectOfType<Game.Services>();
        if (serv != null)
        {
            _services = serv.GetComponent<IServices>();
        }
        else
        {
            UnityEngine.Debug.Log("EmojiBuySellModel no finde Services");
        }
        _purchaser = UnityEngine.Object.FindObjectOfType<PurchaserIAP>().GetComponent<IPurchaserIAP>();
        _clientTransmitter = _services.GetService<IClientTransmitter>();
        IsHideButtonBuy = false;
        IsHideButtonBuyPack = false;
        IsHideButtonSell = false;
        IsHideButtonSellPack = false;
    }

    public void InitCallback() { }


    public bool ShowFingerButtonBuy
    {
        get { return GetProperty<bool>(); }
        set { SetProperty(value); }
    }
    /// <summary>
    //  Меню медленной покупки
    /// </summary>
    public int CountBuy
    {
        get { return GetProperty<int>(); }
        set { SetProperty(value); }
    }
    public int CountCoins
    {
        get { return GetProperty<int>(); }
        set { SetProperty(value); }
    }
    public string ColorCoins
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }
    public string CoinsIcon
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }

    public string CoinsIconPack
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }
    /// <summary>
    //  Меню быстрой покупки
    /// </summary>
    public int CountBuyPack
    {
        get { return GetProperty<int>(); }
        set { SetProperty(value); }
    }
    public int CountCoinsPack
    {
        get { return GetProperty<int>(); }
        set { SetProperty(value); }
    }
    public string ColorCoinsPack
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }
    /// <summary>
    /// Rich-text limit label filled by UpdateInfo; it is left empty when the emoji has no positive
    /// limit.
    /// </summary>
    public string CountMax
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }
    /// <summary>
    //  Меню продажи
    /// </summary>
    public string IconEmoji
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }
    public string DescriptionEmoji
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }
    public string EmojiName
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }

    public string EmojiCount
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }
    public string IconCurencyYou
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }
    public string IconCurrencyHim
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }
    public string ValueAddCountYou
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }
    public string ValueAddCountHim
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }

    public bool IsHideButtonBuy
    {
        get { return GetProperty<bool>(); }
        set { SetProperty(value); }
    }
    public bool IsHideButtonBuyPack
    {
        get { return GetProperty<bool>(); }
        set { SetProperty(value); }
    }
    public bool IsHideButtonSell
    {
        get { return GetProperty<bool>(); }
        set { SetProperty(value); }
    }
    public bool IsHideButtonSellPack
    {
        get { return GetProperty<bool>(); }
        set { SetProperty(value); }
    }
    /// <summary>
    /// Builds the count label only for emojis with a positive CountMax. With no slot for the emoji
    /// the held count is 0, so a limit of 10 reads 0/10 in three colored segments.
    /// </summary>
    public void UpdateInfo(IInventory inventory)
    {
        var slot = inventory.GetSlotOnEmojiId(IdEmoji);
        var emoji = _services.GetService<IEmojiManager>().GetEmoji(IdEmoji);
        CountMax = "";
        if (emoji.CountMax > 0)
        {
            int count = 0;
            if (slot != null)
            {
                count = slot.Emoji.Count;
            }
            CountMax = string.Format("<color=#FFFF00>{0}</color><color=#FFFFFF>/</color><color=#00CC00>{1}</color>", count, emoji.CountMax);
        }

    }
    /// <summary>
    //  Действия medium buy
    /// </summary>
    public void Buy()
    {
        var player = _services.GetService<IPlayer>();
        EmojiItem emoji = _services.GetService<IEmojiManager>().GetEmoji(IdEmoji);
        IInventory inventory = _services.GetService<IClientManager>().GetPlayerProfile(player.NetId).Inventory;
        // The limit check applies only when CountMax is positive and the player already has a slot
        // for this emoji. In every other case ProcessBuy runs at once.
        if (emoji.CountMax > 0)
        {
            SlotInventoryResource res = inventory.GetSlotOnEmojiId(emoji.Id);
            if (res != null)
            {
                // Overflow test for a single purchase of CountDefault. For example, holding 8 with
                // CountDefault 5 and CountMax 10 gives 13 > 10, so diff = 10 - 8 = 2 is the room
                // left, and it goes into the dialog text.
                if (res.Emoji.Count + emoji.CountDefault > emoji.CountMax)
                {
                    int count = res.Emoji.Count;
                    int diff = (int)emoji.CountMax - count;
                    string content = LocalizationManager.GetTranslation("EmojiBuySell/ContentBoxDialogFull");
                    content = content.Replace("{[MAX_COUNT]}", emoji.CountMax.ToString());
                    content = content.Replace("{[NAME_SMILE]}", emoji.Name);
                    content = content.Replace("{[CUR_COUNT_SMILE]}", count.ToString());
                    content = content.Replace("{[ADD_COUNT_SMILE]}", diff.ToString());
                    // With room left, the dialog gets a custom button title and ProcessBuy is
                    // registered as its confirm callback. With no room (diff 0), the dialog only
                    // shows a close button and nothing is bought.
                    if (diff != 0)
                    {
                        DialogBoxModel.ShowDialog(LocalizationManager.GetTranslation("EmojiBuySell/TitleBoxDialogFull"), content, "ВСЕ РАВНО КУПИТЬ",
                          DialogBoxModel.Buttons.Close,
                          null, () => { ProcessBuy(); });

                    }
                    else
                    {
                        DialogBoxModel.ShowDialog(LocalizationManager.GetTranslation("EmojiBuySell/TitleBoxDialogFull"), "СЛОТ ПЕРЕПОЛНЕН", "",
                          DialogBoxModel.Buttons.Close,
                          null, null, null, null);
                    }
                    return;
                }
            }
            ProcessBuy();
            return;
        }
        ProcessBuy();
    }
    /// <summary>
    /// Runs the purchase once limits are settled. СheckForCoins reports whether the player can pay
    /// PurchasePrice and, when not, which currency type is short through typeStoreNoCoins.
    /// </summary>
    private void ProcessBuy()
    {

        var player = _services.GetService<IPlayer>();
        EmojiItem emoji = _services.GetService<IEmojiManager>().GetEmoji(IdEmoji);
        IInventory inventory = _services.GetService<IClientManager>().GetPlayerProfile(player.NetId).Inventory;
        var purch = emoji.PurchasePrice;
        var inAppId = purch[0].InAppId;
        byte typeStoreNoCoins;
        bool checkCoins = inventory.СheckForCoins(emoji.PurchasePrice, out typeStoreNoCoins);
        if (checkCoins)
        {
            foreach (var row in emoji.PurchasePrice)
            {
                // Amounts are negated so that the notification shows each price row as spent
                // currency.
                CurrencyResource res = new CurrencyResource(row.Currency.CurrencyType, row.Amount * (-1));
                NotificationManager.Instance.ShowResources(res);
            }
            _services.GetService<IGameAnalytics>().ReportBuyEmoji(emoji.localizedName.mTerm, (int)emoji.CountDefault, emoji.PurchasePrice, emoji.Id, IdStore);
            NotificationManager.Instance.ShowBuySellEmoji(emoji.TextTagName, (int)emoji.CountDefault);
            // The final false argument marks a single purchase; ProcessBuyPack passes true
            // instead.
            _clientTransmitter.BuyItem(player.NetId, IdStore, IdEmoji, GameResourceType, -1, -1, "", false);

            // Only the single-purchase path closes the panel after buying; ProcessBuyPack leaves
            // it open.
            Hide();
        }
        else
        {
            var model = EVLAVIK.Singleton<EVLAVIK.ModelManager>.Instance.GetModel<HallModel>();
            // Type code 3 is handled at once, without the shortage dialog. A likes value from the
            // shares manager opens the hall's shares offer, and -1 shows a no-likes dialog
            // instead.
            if (typeStoreNoCoins == 3)
            {
                int value = _services.GetService<ISharesManager>().GetItemLikes();
                if (value != -1)
                {
                    model.InitShares(value);
                }
                else
                {
                    DialogBoxModel.ShowDialog(LocalizationManager.GetTranslation("DialogBoxNoResources/Title"), LocalizationManager.GetTranslation("DialogBoxNoResources/Content_Likes"), "",
                       DialogBoxModel.Buttons.Close | DialogBoxModel.Buttons.Confirm,
                       null, () => { });
                }

                return;
            }
            // For other shortages, the dialog's confirm callback opens the hall shop for the
            // missing currency. Types outside the three cases do nothing on confirm.
            DialogBoxModel.ShowDialog(LocalizationManager.GetTranslation("DialogBoxNoResources/Title"), LocalizationManager.GetTranslation("DialogBoxNoResources/Content"), "",
                  DialogBoxModel.Buttons.Close | DialogBoxModel.Buttons.Confirm,
                  null, () =>
                  {
                      switch ((CurrencyTypes)typeStoreNoCoins)
                      {
                          case CurrencyTypes.Coins:
                              model.ShopGold();
                              break;
                          case CurrencyTypes.Crystals:
                              model.ShopCrystal();
                              break;
                          case CurrencyTypes.Diamond:
                              model.ShopRubin();
                              break;
                      }

                  });
        }


    }
    /// <summary>
    //  Actions fast buy
    /// </summary>
    public void BuyPack()
    {
        var player = _services.GetService<IPlayer>();
        EmojiItem emoji = _services.GetService<IEmojiManager>().GetEmoji(IdEmoji);
        IInventory inventory = _services.GetService<IClientManager>().GetPlayerProfile(player.NetId).Inventory;
        // As in Buy, ProcessBuyPack runs at once unless a positive limit exists and a slot is
        // already held.
        if (emoji.CountMax > 0)
        {
            SlotInventoryResource res = inventory.GetSlotOnEmojiId(emoji.Id);
            if (res != null)
            {
                // Same overflow test as Buy, but against CountInPack, the count a pack purchase
                // reports and notifies.
                if (res.Emoji.Count + emoji.CountInPack > emoji.CountMax)
                {
                    int count = res.Emoji.Count;
                    int diff = (int)emoji.CountMax - count;
                    string content = LocalizationManager.GetTranslation("EmojiBuySell/ContentBoxDialogFull");
                    content = content.Replace("{[MAX_COUNT]}", emoji.CountMax.ToString());
                    content = content.Replace("{[NAME_SMILE]}", emoji.Name);
                    content = content.Replace("{[CUR_COUNT_SMILE]}", count.ToString());
                    content = content.Replace("{[ADD_COUNT_SMILE]}", diff.ToString());
                    if (diff != 0)
                    {
                        DialogBoxModel.ShowDialog(LocalizationManager.GetTranslation("EmojiBuySell/TitleBoxDialogFull"), content, "ВСЕ РАВНО КУПИТЬ",
                          DialogBoxModel.Buttons.Close,
                          null, () => { ProcessBuyPack(); Debug.Log("ProcessBuyPack"); });

                    }
                    else
                    {
                        DialogBoxModel.ShowDialog(LocalizationManager.GetTranslation("EmojiBuySell/TitleBoxDialogFull"), "СЛОТ ПЕРЕПОЛНЕН", "",
                          DialogBoxModel.Buttons.Close,
                          null, null, null, null);
                    }
                    return;
                }
            }
            ProcessBuyPack();
            return;
        }
        ProcessBuyPack();
    }


    /// <summary>
    /// Pack version of ProcessBuy: it checks and shows PurchasePricePack, reports CountInPack and
    /// sends BuyItem with the pack flag set. Unlike ProcessBuy, it keeps the panel open and handles
    /// a likes shortage only after the player confirms the dialog.
    /// </summary>
    private void ProcessBuyPack()
    {
        var player = _services.GetService<IPlayer>();
        EmojiItem emoji = _services.GetService<IEmojiManager>().GetEmoji(IdEmoji);
        IInventory inventory = _services.GetService<IClientManager>().GetPlayerProfile(player.NetId).Inventory;
        byte typeStoreNoCoins;
        bool checkCoins = inventory.СheckForCoins(emoji.PurchasePricePack, out typeStoreNoCoins);

        if (checkCoins)
        {
            foreach (var row in emoji.PurchasePricePack)
            {
                CurrencyResource res = new CurrencyResource(row.Currency.CurrencyType, row.Amount * (-1));
                NotificationManager.Instance.ShowResources(res);
            }
            NotificationManager.Instance.ShowBuySellEmoji(emoji.TextTagName, (int)emoji.CountInPack);
            _services.GetService<IGameAnalytics>().ReportBuyEmoji(emoji.localizedName.mTerm, (int)emoji.CountInPack, emoji.PurchasePricePack, emoji.Id, IdStore);
            _clientTransmitter.BuyItem(player.NetId, IdStore, IdEmoji, GameResourceType, -1, -1, "", true);

        }
        else
        {
            DialogBoxModel.ShowDialog(LocalizationManager.GetTranslation("DialogBoxNoResources/Title"), LocalizationManager.GetTranslation("DialogBoxNoResources/Content"), "",
                 DialogBoxModel.Buttons.Close | DialogBoxModel.Buttons.Confirm,
                 null, () =>
                 {
                     // The hall model is fetched inside the callback, when the player confirms,
                     // rather than before the dialog opens.
                     var model = EVLAVIK.Singleton<EVLAVIK.ModelManager>.Instance.GetModel<HallModel>();
                     CurrencyTypes typeNoCoins = (CurrencyTypes)typeStoreNoCoins;
                     switch (typeNoCoins)
                     {
                         case CurrencyTypes.Coins:
                             model.ShopGold();
                             break;
                         case CurrencyTypes.Crystals:
                             model.ShopCrystal();
                             break;
                         case CurrencyTypes.Diamond:
                             model.ShopRubin();
                             break;
                         case CurrencyTypes.Like:
                             int value = _services.GetService<ISharesManager>().GetItemLikes();
                             if (value != -1)
                             {
                                 model.InitShares(value);
                             }
                             else
                             {
                                 DialogBoxModel.ShowDialog(LocalizationManager.GetTranslation("DialogBoxNoResources/Title"), LocalizationManager.GetTranslation("DialogBoxNoResources/Content_Likes"), "",
                                       DialogBoxModel.Buttons.Close | DialogBoxModel.Buttons.Confirm,
                                       null, () => { });
                             }
                             break;

                     }
                 });
        }
    }

    /// <summary>
    /// Sends one unit for sale and shows, locally, -1 of the emoji and the positive SalePrice gain.
    /// The single price is wrapped in a list so the same array can feed analytics, which records a
    /// count of 1.
    /// </summary>
    public void Sell()
    {

        var player = _services.GetService<IPlayer>();
        EmojiItem emoji = _services.GetService<IEmojiManager>().GetEmoji(IdEmoji);
        _clientTransmitter.SellItem(player.NetId, IdEmoji, false);
        NotificationManager.Instance.ShowBuySellEmoji(emoji.TextTagName, -1);
        List<CurrencyDefinition> cur = new List<CurrencyDefinition>();
        cur.Add(emoji.SalePrice);
        foreach (var row in cur)
        {
            CurrencyResource res = new CurrencyResource(row.Currency.CurrencyType, row.Amount);
            NotificationManager.Instance.ShowResources(res);
        }
        // Closes the panel only when the emoji's CountInPack is zero; otherwise the panel stays
        // open for further sales.
        if (emoji.CountInPack == 0)
        {
            Hide();
        }
        _services.GetService<IGameAnalytics>().ReportSellEmoji(emoji.localizedName.mTerm, 1, cur.ToArray(), emoji.Id);
        Debug.Log("Sell button action.");
    }

    public void SellPack()
    {

        var player = _services.GetService<IPlayer>();
        EmojiItem emoji = _services.GetService<IEmojiManager>().GetEmoji(IdEmoji);
        var inventory = _services.GetService<IClientManager>().GetPlayerProfile(player.NetId).Inventory;
        // The held count is read before the sell request is sent, so analytics records the count
        // held at that moment.
        int count = inventory.GetResourceCount(IdEmoji);
        List<CurrencyDefinition> cur = new List<CurrencyDefinition>();
        cur.Add(emoji.SalePrice);
        _services.GetService<IGameAnalytics>().ReportSellEmoji(emoji.localizedName.mTerm, count, cur.ToArray(), emoji.Id);
        // Unlike Sell, no local currency notification is shown here, and the panel always closes.
        _clientTransmitter.SellItem(player.NetId, IdEmoji, true);
        Hide();
        Debug.Log("Sell pakc");
    }

    public bool ShowHide
    {
        get { return GetProperty<bool>(); }
        set { SetProperty(value); }
    }
    /// <summary>
    /// Clears ShowFingerButtonBuy and ShowHide before hiding. OnHideView is attached to the disable
    /// event first so that it runs when the view turns off.
    /// </summary>
    public void Hide()
    {
        ShowFingerButtonBuy = false;
        ShowHide = false;
        EVLAVIK.Singleton<EVLAVIK.ViewManager>.Instance.GetView<EmojiBuySellModel>().transform.GetComponent<MonoBehaviourEvent>().onDisableEvent += OnHideView;
        EVLAVIK.Singleton<EVLAVIK.ViewManager>.Instance.GetView<EmojiBuySellModel>().Hide();
    }

    public void OnShowView()
    {
    }

    public void OnHideView()
    {
        // Restores the hall coin panel to one column with no sorting override once this panel
        // closes.
        EVLAVIK.Singleton<EVLAVIK.ModelManager>.Instance.GetModel<HallModel>().ColumnCountCoins = 1;
        EVLAVIK.Singleton<EVLAVIK.ModelManager>.Instance.GetModel<HallModel>().OverrideSortingPanelCoins = false;
        var view = EVLAVIK.Singleton<EVLAVIK.ViewManager>.Instance.GetView<EmojiBuySellModel>().transform.GetComponent<MonoBehaviourEvent>();
        // Both handlers are detached so repeated show/hide cycles do not stack them. Removing
        // OnShowView leaves the event unchanged if it was never attached.
        view.onDisableEvent -= OnHideView;
        view.onEnableEvent -= OnShowView;

        // The tutorial drag animation starts half a second after the panel closes, through a
        // DOTween delayed call.
        DOVirtual.DelayedCall(0.5f, () =>
        {
            (_services.GetService<ITutorialManager>() as TutorialManager).ShowAnimEmojiDrag();
        });
    }
}
