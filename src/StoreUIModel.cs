/*
 * Holds the store window's four item lists and its tab flags. Setting a tab flag to true asks
 * HallModel to fill that shop, while false only stores the flag, which lets Hide reset every tab
 * without reloading anything. Hide also clears all lists and arms a one-shot handler that resets
 * HallModel's coin column count when the view is disabled.
 */
using Game;
using EVLAVIK;

/// <summary>
/// Store UI model.
/// </summary>
public class StoreUIModel : DictionaryModel
{
    private IServices _services;
    HallModel _hallModel;
    public void Init(IServices services)
    {
        _services = services;
    }

    /// <summary>
    /// HallModel is fetched from the ModelManager here, so it must be registered before this model
    /// is created; the lists start empty.
    /// </summary>
    public StoreUIModel()
    {
        GoldItems = new ListModel();
        CrystalItems = new ListModel();
        RubinItems = new ListModel();
        OfferItems = new ListModel();

        _hallModel = Singleton<ModelManager>.Instance.GetModel<HallModel>();
    }

    public ListModel GoldItems
    {
        get { return GetProperty<ListModel>("GoldItems"); }
        set { SetProperty("GoldItems", value); }
    }

    public ListModel CrystalItems
    {
        get { return GetProperty<ListModel>("CrystalItems"); }
        set { SetProperty("CrystalItems", value); }
    }

    public ListModel RubinItems
    {
        get { return GetProperty<ListModel>("RubinItems"); }
        set { SetProperty("RubinItems", value); }
    }

    public ListModel OfferItems
    {
        get { return GetProperty<ListModel>("OfferItems"); }
        set { SetProperty("OfferItems", value); }
    }

    public int ScrollShares
    {
        get { return GetProperty<int>("ScrollShares"); }
        set { SetProperty("ScrollShares", value); }
    }

    public bool TabGoldSelect
    {
        get { return GetProperty<bool>("TabGoldSelect"); }
        set
        {
            SetProperty("TabGoldSelect", value);

            if (value)
            {
                _hallModel.ShopGold();
            }
        }
    }

    public bool TabCrystalSelect
    {
        get { return GetProperty<bool>("TabCrystalSelect"); }
        set
        {
            SetProperty("TabCrystalSelect", value);
            if (value)
            { _hallModel.ShopCrystal(); }
        }
    }

    public bool TabRubinSelect
    {
        get { return GetProperty<bool>("TabRubinSelect"); }
        set { SetProperty("TabRubinSelect", value);
            if (value)
            { _hallModel.ShopRubin(); }
        }
    }

    public bool TabOfferSelect
    {
        get { return GetProperty<bool>("TabOfferSelect"); }
        set { SetProperty("TabOfferSelect", value);
            if (value)
            { _hallModel.InitShares(0); }
        }
    }

    /// <summary>
    /// Scans OfferItems for the first offer whose sharesItem has the given id and passes it to
    /// Remove. If nothing matches, a new item that is not in the list is passed instead.
    /// </summary>
    public void DeleteShares(int id)
    {
        UIOfferItemModel item = new UIOfferItemModel();
       foreach (UIOfferItemModel share in OfferItems)
            {
                if(share.sharesItem.Id == id)
                {
                    item = share;
                    break;
                }
            }
        OfferItems.Remove(item);
    }
    public void ShopGold()
    {
    }

    public void ShopCrystal()
    {
    }

    public void ShopRubin()
    {
    }

    public void ShopShares()
    {
    }

    public bool ShowHide
    {
        get { return GetProperty<bool>("ShowHide"); }
        set { SetProperty("ShowHide", value); }
    }

    /// <summary>
    /// The disable handler is attached before HideView so that it catches the disable. The tabs are
    /// then set to false, which triggers no HallModel calls, and the lists are cleared.
    /// </summary>
    public void Hide()
    {
        ViewManager.Instance.GetView<StoreUIModel>().transform.GetComponent<MonoBehaviourEvent>().onDisableEvent += OnHideViewEquipmentBox;
        ViewManager.Instance.HideView<StoreUIModel>();
        TabGoldSelect = false;
        TabCrystalSelect = false;
        TabRubinSelect = false;
        TabOfferSelect = false;
        GoldItems.Clear();
        CrystalItems.Clear();
        RubinItems.Clear();
        OfferItems.Clear();
        ShowHide = false;
    }

    /// <summary>
    /// Runs once per Hide. It sets HallModel's ColumnCountCoins to 1 and detaches itself. When the
    /// character customise screen has been entered and the emoji view is showing, it also queries
    /// the equipment view's showing state.
    /// </summary>
    public void OnHideViewEquipmentBox()
    {
        View view =          ViewManager.Instance.GetView<EmojiBuySellModel>();
        View view2 =          ViewManager.Instance.GetView<BuyEquipmentBoxModel>();
        Singleton<ModelManager>.Instance.GetModel<HallModel>().ColumnCountCoins = 1;
        ViewManager.Instance.GetView<StoreUIModel>().transform.GetComponent<MonoBehaviourEvent>().onDisableEvent -= OnHideViewEquipmentBox;
        if(CharacterCustomizeUIController.isEnter && view.IsShowing())
        {
            view2.IsShowing();
        }
    }
}
