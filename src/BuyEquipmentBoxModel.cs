/*
 * Backs a dialog that sells up to four equipment pieces (head, body, legs, vehicle) from the store
 * IdStore. Bound properties carry icons, labels and show flags, and the Id fields pick the store
 * entries the buy buttons use. Each single Buy method fetches its entry and hands it to
 * BuyProcess, while BuyAll sums the prices of every piece whose IsHideItem flag is set and sends
 * one combined purchase. Both paths check the inventory first, then report analytics, show
 * notifications and send the request through the client transmitter. On a shortfall they open a
 * dialog that leads to the shop for the missing currency.
 */
using Game;
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EVLAVIK;

public class BuyEquipmentBoxModel : DictionaryModel {

    /// <summary>
    /// Each bound property reads and writes an entry keyed by its own name through
    /// GetProperty/SetProperty.
    /// </summary>
    public string IconHead { get { return GetProperty<string>("IconHead"); } set{ SetProperty("IconHead", value); } }
    public string IconBody { get { return GetProperty<string>("IconBody"); } set { SetProperty("IconBody", value); } }
    public string IconLegs { get { return GetProperty<string>("IconLegs"); } set { SetProperty("IconLegs", value); } }
    public string IconVehicle { get { return GetProperty<string>("IconVehicle"); } set { SetProperty("IconVehicle", value); } }
    public string LableHeadButtonBuy { get { return GetProperty<string>("LableHeadButtonBuy"); } set { SetProperty("LableHeadButtonBuy", value); } }
    public string LableBodyButtonBuy { get { return GetProperty<string>("LableBodyButtonBuy"); } set { SetProperty("LableBodyButtonBuy", value); } }
    public string LableLegsButtonBuy { get { return GetProperty<string>("LableLegsButtonBuy"); } set { SetProperty("LableLegsButtonBuy", value); } }
    public string LableVehicleButtonBuy { get { return GetProperty<string>("LableVehicleButtonBuy"); } set { SetProperty("LableVehicleButtonBuy", value); } }
    public string LableVehicleInfo { get { return GetProperty<string>("LableVehicleInfo"); } set { SetProperty("LableVehicleInfo", value); } }
    public string LableHeadInfo { get { return GetProperty<string>("LableHeadInfo"); } set { SetProperty("LableHeadInfo", value); } }
    public string LableBodyInfo { get { return GetProperty<string>("LableBodyInfo"); } set { SetProperty("LableBodyInfo", value); } }
    public string LableLegsInfo { get { return GetProperty<string>("LableLegsInfo"); } set { SetProperty("LableLegsInfo", value); } }
    /// <summary>
    /// BuyAll sums and buys only the pieces whose flag is true, and the constructor starts all four
    /// at false.
    /// </summary>
    public bool IsHideItemHead { get { return GetProperty<bool>("IsHideItemHead"); } set { SetProperty("IsHideItemHead", value); } }
    public bool IsHideItemBody { get { return GetProperty<bool>("IsHideItemBody"); } set { SetProperty("IsHideItemBody", value); } }
    public bool IsHideItemLegs { get { return GetProperty<bool>("IsHideItemLegs"); } set { SetProperty("IsHideItemLegs", value); } }
    public bool IsHideItemVehicle { get { return GetProperty<bool>("IsHideItemVehicle"); } set { SetProperty("IsHideItemVehicle", value); } }
    public bool ShowHide { get { return GetProperty<bool>("ShowHide"); } set { SetProperty("ShowHide", value); } }


    /// <summary>
    /// Resolved once in the constructor from the scene's Services component and shared by every
    /// purchase path.
    /// </summary>
    private IServices _services;
    private IClientTransmitter _clientTransmitter;


    /// <summary>
    /// Container ids inside the store IdStore, which the Buy methods pass to GetItemOnConteiner.
    /// </summary>
    public int IdItemHead;
    public int IdItemBody;
    public int IdItemLegs;
    public int IdItemVehicle;
    public int IdStore;


    /// <summary>
    /// FindObjectOfType looks up the Services component in the loaded scene at the moment the model
    /// is created.
    /// </summary>
    public BuyEquipmentBoxModel()
    {
        Services ser = UnityEngine.Object.FindObjectOfType<Services>();
        if (ser != null)
        {
            _services = ser.GetComponent<IServices>();
        }
        else
        {
            Debug.Log("BuyEquipmentBoxModel no finde Services");
        }
        _clientTransmitter = _services.GetService <IClientTransmitter>();

        IsHideItemHead = false;
        IsHideItemBody = false;
        IsHideItemLegs = false;
        IsHideItemVehicle = false;
    }

    /// <summary>
    /// Clears the bound flag first, then hides the view registered for this model type.
    /// </summary>
    public void Hide()
    {
        ShowHide = false;
        Singleton<ViewManager>.Instance.GetView<BuyEquipmentBoxModel>().Hide();
    }

    public void OnHideView()
    {

    }

    /// <summary>
    /// Precondition: item.Item.Result must be an ItemBodyPart, or the casts below throw
    /// InvalidCastException.
    /// </summary>
    public void BuyProcess(StoreItem item)
    {
        IInventory inv = _services.GetService<IClientManager>().GetPlayerProfile(_services.GetService<IPlayer>().NetId).Inventory;
        byte typeStoreNoCoins;
        // СheckForCoins tests the whole price list against the inventory. On failure it reports
        // through typeStoreNoCoins which currency is short, and that value later picks the shop to
        // open.
        if (inv.СheckForCoins(item.OverridePurchasePrice, out typeStoreNoCoins))
        {
            ItemBodyPart bodyPart = (ItemBodyPart)item.Item.Result;
            // Hover items are reported as vehicle purchases, and everything else as equipment with
            // its type.
            if (bodyPart.EquipmentType == EquipmentTypes.Hover)
            {
                _services.GetService<IGameAnalytics>().ReportBuyVehicle(item.Item.Result.Name, item.OverridePurchasePrice, item.Item.Result.Id);
            }
            else
            {

                _services.GetService<IGameAnalytics>().ReportBuyEquipment(item.Item.Result.Name, ((ItemBodyPart)item.Item.Result).EquipmentType, item.OverridePurchasePrice, item.Item.Result.Id);
            }
            // Each price line is shown negated as a spent amount; for example, 100 Coins becomes a
            // -100 Coins notification.
            foreach (CurrencyDefinition a in item.OverridePurchasePrice)
            {
                CurrencyResource m = new CurrencyResource((CurrencyTypes)a.Currency.CurrencyType, a.Amount * -1);
                NotificationManager.Instance.ShowResources(m);
            }
            NotificationManager.Instance.ShowBuyEquipment(bodyPart.TextTagName);
            IPlayer player = _services.GetService<IPlayer>();
            // Sends a single item id and a null id array, while BuyAll does the reverse, passing
            // -1 and the array.
            _clientTransmitter.BuyItem(player.NetId, IdStore, item.Item.Result.Id, GameResourceTypes.Equipment, -1, -1,"",false,null, 0,StoreItemTypes.None);
        } else
        {
            // The callback receives the dialog's OK and opens the shop for the currency reported
            // short.
            DialogBoxModel.ShowDialog(
                LocalizationManager.GetTranslation("DialogBoxNoResources/Title"),
                LocalizationManager.GetTranslation("DialogBoxNoResources/Content"),
                "",
                DialogBoxModel.Buttons.OK
                ,
                null,
                new System.Action(() =>
                {
                    HallModel hallModel = Singleton<ModelManager>.Instance.GetModel<HallModel>();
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
                        // For Like, the shares manager supplies an item id to open; -1 instead
                        // leads to a second dialog with the Content_Likes text and an empty
                        // callback.
                        case CurrencyTypes.Like:

                            int idItem = _services.GetService<ISharesManager>().GetItemLikes();

                            if (idItem != -1)
                            {
                                hallModel.InitShares(idItem);
                            }
                            else
                            {
                                DialogBoxModel.ShowDialog(
                                   LocalizationManager.GetTranslation("DialogBoxNoResources/Title"),
                                   LocalizationManager.GetTranslation("DialogBoxNoResources/Content_Likes"),
                                   "",
                                   DialogBoxModel.Buttons.OK
                                   ,
                                   null,
                                   new System.Action(() =>
                                   {

                                   }),
                                   null, null
                               );
                            }

                            break;
                    }

                }
                ), null, null
            );
        }
    }


    /// <summary>
    /// The four Buy methods differ only in which Id field they look up, and each sends one piece
    /// through BuyProcess.
    /// </summary>
    public void BuyHead()
    {
        StoreItem item = _services.GetService<IStoreManager>().GetStore(IdStore).GetData().GetItemOnConteiner(IdItemHead);
        BuyProcess(item);
    }

    public void BuyBody()
    {
        StoreItem item = _services.GetService<IStoreManager>().GetStore(IdStore).GetData().GetItemOnConteiner(IdItemBody);
        BuyProcess(item);
    }

    public void BuyLegs()
    {
        StoreItem item = _services.GetService<IStoreManager>().GetStore(IdStore).GetData().GetItemOnConteiner(IdItemLegs);
        BuyProcess(item);
    }

    public void BuyVehicle()
    {
        StoreItem item = _services.GetService<IStoreManager>().GetStore(IdStore).GetData().GetItemOnConteiner(IdItemVehicle);
        BuyProcess(item);
    }

    /// <summary>
    /// Builds one combined order: t collects item ids, allIIII the body parts for notifications and
    /// analytics, and allHash the summed price per currency type.
    /// </summary>
    public void BuyAll()
    {
        IStore store = _services.GetService<IStoreManager>().GetStore(IdStore);
        IInventory inv = _services.GetService<IClientManager>().GetPlayerProfile(_services.GetService<IPlayer>().NetId).Inventory;
        List<int> t = new List<int>();
        Hashtable allHash = new Hashtable();
        List<CurrencyResource> all = new List<CurrencyResource>();

        List<ItemBodyPart> allIIII = new List<ItemBodyPart>();

        // Each of the four blocks has the same shape. A flag left false skips that piece, so with
        // no flag set the lists stay empty.
        if (IsHideItemHead)
        {
            StoreItem item = store.GetData().GetItemOnConteiner(IdItemHead);
            allIIII.Add((ItemBodyPart)item.Item.Result);
            t.Add(item.Item.Result.Id);
            foreach (CurrencyDefinition a in item.OverridePurchasePrice)
            {
                // Adds to an existing currency total or starts a new one. For example, head at 100
                // Coins and body at 50 Coins plus 20 Crystals give Coins 150 and Crystals 20.
                if (allHash.ContainsKey(a.Currency.CurrencyType))
                {
                    int b = (int)allHash[a.Currency.CurrencyType];
                    allHash[a.Currency.CurrencyType] = b + a.Amount;
                }
                else
                {
                    allHash.Add(a.Currency.CurrencyType, a.Amount);
                }

            }
        }
        if (IsHideItemBody)
        {
            StoreItem item = store.GetData().GetItemOnConteiner(IdItemBody);
            allIIII.Add((ItemBodyPart)item.Item.Result);
            t.Add(item.Item.Result.Id);
            foreach (CurrencyDefinition a in item.OverridePurchasePrice)
            {
                if (allHash.ContainsKey(a.Currency.CurrencyType))
                {
                    int b = (int)allHash[a.Currency.CurrencyType];
                    allHash[a.Currency.CurrencyType] = b + a.Amount;
                }
                else
                {
                    allHash.Add(a.Currency.CurrencyType, a.Amount);
                }

            }
        }
        if (IsHideItemLegs)
        {
            StoreItem item = store.GetData().GetItemOnConteiner(IdItemLegs);
            allIIII.Add((ItemBodyPart)item.Item.Result);
            t.Add(item.Item.Result.Id);
            foreach (CurrencyDefinition a in item.OverridePurchasePrice)
            {
                if (allHash.ContainsKey(a.Currency.CurrencyType))
                {
                    int b = (int)allHash[a.Currency.CurrencyType];
                    allHash[a.Currency.CurrencyType] = b + a.Amount;
                }
                else
                {
                    allHash.Add(a.Currency.CurrencyType, a.Amount);
                }

            }
        }
        if (IsHideItemVehicle)
        {
            StoreItem item = store.GetData().GetItemOnConteiner(IdItemVehicle);
            allIIII.Add((ItemBodyPart)item.Item.Result);
            t.Add(item.Item.Result.Id);
            foreach (CurrencyDefinition a in item.OverridePurchasePrice)
            {
                if (allHash.ContainsKey(a.Currency.CurrencyType))
                {
                    int b = (int)allHash[a.Currency.CurrencyType];
                    allHash[a.Currency.CurrencyType] = b + a.Amount;
                }
                else
                {
                    allHash.Add(a.Currency.CurrencyType, a.Amount);
                }
            }
        }
        // Turns the totals into CurrencyResource entries. Hashtable enumeration order is
        // unspecified, so the list order need not follow the pieces.
        foreach (DictionaryEntry c in allHash)
        {
            all.Add(new CurrencyResource((CurrencyTypes)c.Key, (int)c.Value));
        }

        byte typeStoreNoCoins;
        // A single check against the summed price means the purchase succeeds or fails as a whole,
        // not per piece.
        if (inv.СheckForCoins(all.ToArray(),out typeStoreNoCoins))
        {


            foreach (ItemBodyPart bb in allIIII)
            {
                NotificationManager.Instance.ShowBuyEquipment(bb.TextTagName);
                // Looks the store entry up again by the part's own Id to get its price for the
                // analytics report.
                StoreItem item = store.GetData().GetItemOnConteiner(bb.Id);
                if (bb.EquipmentType == EquipmentTypes.Hover)
                {
                    _services.GetService<IGameAnalytics>().ReportBuyVehicle(bb.Name, item.OverridePurchasePrice, bb.Id);
                }
                else
                {
                    _services.GetService<IGameAnalytics>().ReportBuyEquipment(bb.Name, bb.EquipmentType, item.OverridePurchasePrice, bb.Id);
                }
            }

            IPlayer player = _services.GetService<IPlayer>();
            // One request carries all selected ids in t, with -1 as the single-item id.
            _clientTransmitter.BuyItem(player.NetId, IdStore, -1, GameResourceTypes.Equipment, -1, -1,"",false,t.ToArray(), 0,StoreItemTypes.None);
        }
        else
        {
            // Handles a shortfall the same way as BuyProcess, driven by the currency that
            // СheckForCoins reported.
            DialogBoxModel.ShowDialog(
                LocalizationManager.GetTranslation("DialogBoxNoResources/Title"),
                LocalizationManager.GetTranslation("DialogBoxNoResources/Content"),
                "",
                DialogBoxModel.Buttons.OK
                ,
                null,
                new System.Action(() =>
                {
                    HallModel hallModel = Singleton<ModelManager>.Instance.GetModel<HallModel>();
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

                            int idItem = _services.GetService<ISharesManager>().GetItemLikes();

                            if (idItem != -1)
                            {
                                hallModel.InitShares(idItem);
                            }
                            else
                            {
                                DialogBoxModel.ShowDialog(
                                   LocalizationManager.GetTranslation("DialogBoxNoResources/Title"),
                                   LocalizationManager.GetTranslation("DialogBoxNoResources/Content_Likes"),
                                   "",
                                   DialogBoxModel.Buttons.OK
                                   ,
                                   null,
                                   new System.Action(() =>
                                   {

                                   }),
                                   null, null
                               );
                            }

                            break;
                    }

                }
                ), null, null
            );
        }
    }

}
