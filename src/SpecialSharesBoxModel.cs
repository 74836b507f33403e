/*
 * Backs a special-offer popup for one SharesItem. Buy sends the purchase to the server, and goes
 * through the in-app purchaser first when the item has a product name. After a successful store
 * purchase it removes the offer from the shares manager and the store list, then hides the window.
 * Services and the purchaser are found in the scene when the model is constructed.
 */
using Game;
using UnityEngine;
using EVLAVIK;

/// <summary>
/// Shares box model.
/// </summary>
public class SpecialSharesBoxModel : DictionaryModel
{
    private IServices _services;
    private IClientTransmitter _clientTransmitter;
    private IPurchaserIAP _purchaser;

    public SharesItem sharesItem;

    /// <summary>
    /// Services and PurchaserIAP are located with FindObjectOfType; a missing Services object is
    /// reported only with an error log.
    /// </summary>
    public SpecialSharesBoxModel()
    {
        var serv = Object.FindObjectOfType<Services>();
        if (serv != null)
        {
            _services = serv.GetComponent<IServices>();
        }
        else
        {
            Debug.LogError("SpecialSharesBoxModel no finde Services");
        }
        _purchaser = Object.FindObjectOfType<PurchaserIAP>().GetComponent<IPurchaserIAP>();
        _clientTransmitter = _services.GetService<IClientTransmitter>();
    }

    public string Name
    {
        get { return GetProperty<string>("Name"); }
        set { SetProperty("Name", value); }
    }

    public string Info
    {
        get { return GetProperty<string>("Info"); }
        set { SetProperty("Info", value); }
    }

    public string UrlImage
    {
        get { return GetProperty<string>("UrlImage"); }
        set { SetProperty("UrlImage", value); }
    }

    public string ButtonBuyLabel
    {
        get { return GetProperty<string>("ButtonBuyLabel"); }
        set { SetProperty("ButtonBuyLabel", value); }
    }

    public ListModel Items
    {
        get { return GetProperty<ListModel>("Items"); }
        set { SetProperty("Items", value); }
    }

    public bool ShowHide
    {
        get { return GetProperty<bool>("ShowHide"); }
        set { SetProperty("ShowHide", value); }
    }


    /// <summary>
    /// OnHideView is attached to the view's disable event before hiding and removes itself when it
    /// runs, so it acts as a one-shot handler.
    /// </summary>
    public void Hide()
    {
        ShowHide = false;
        ViewManager.Instance.GetView<SpecialSharesBoxModel>().transform.GetComponent<MonoBehaviourEvent>().onDisableEvent += OnHideView;
        ViewManager.Instance.HideView<SpecialSharesBoxModel>();
    }
    public void OnHideView()
    {
        ViewManager.Instance.GetView<SpecialSharesBoxModel>().transform.GetComponent<MonoBehaviourEvent>().onDisableEvent -= OnHideView;
    }

    public void Buy()
    {
        var _player = _services.GetService<IPlayer>();
        IPlayerProfile _profile = _services.GetService<IClientManager>().GetPlayerProfile(_player.NetId);
        IInventory _inventoryManager = _profile.Inventory;

        // An offer with an empty product name is sent straight to the server, with no store
        // purchase, no window hide and no removal of the offer.
        if (sharesItem.ProductData.Name == "")
        {
            _clientTransmitter.BuyItem(_player.NetId, -1, -1, GameResourceTypes.None, -1, sharesItem.Id, sharesItem.ProductData.Name);
            return;
        }

        // The success callback notifies the server, hides the offer in the shares manager and in
        // the store's offer list, applies it as used and closes the window. The failure callback
        // does nothing.
        _purchaser.Buy(sharesItem.ProductData.Name, x =>
        {
            _clientTransmitter.BuyItem(_player.NetId, -1, -1, GameResourceTypes.None, -1, sharesItem.Id, sharesItem.ProductData.Name);
            _services.GetService<ISharesManager>().HideShares(sharesItem.Id);
            Model<StoreUIModel>().DeleteShares(sharesItem.Id);
            _services.GetService<ISharesManager>().UseSpecial(sharesItem);          
            Hide();
        }, x =>
        {

        });
    }

    public void ShowAllShares()
    {
        _services.GetService<IGameAnalytics>().Action("special_offer_other_btb_clk", null);
        Model<HallModel>().InitShares(0);
    }

}
