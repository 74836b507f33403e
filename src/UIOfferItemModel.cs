/*
 * Backs a shares offer card bound to sharesItem, with display text and a list of resource items.
 * OnBuy chooses its path by the product name. An empty name sends BuyItem straight away. Otherwise
 * it runs an in-app purchase, and on success it sends BuyItem, hides the share in the shares
 * manager, deletes it from the store UI, and applies UseSpecial to it. The IServices constructor
 * must be used, since OnBuy relies on the fields it sets.
 */
using System;
using DG.Tweening;
using Game;
using I2.Loc;
using UnityEngine;
using DateTime = System.DateTime;

public class UIOfferItemModel : EVLAVIK.DictionaryModel
{
    public SharesItem sharesItem;

    public string Title
    {
        get => GetProperty<string>();
        set => SetProperty(value);
    }

    public string Cost
    {
        get => GetProperty<string>();
        set => SetProperty(value);
    }

    public string Date
    {
        get => GetProperty<string>();
        set => SetProperty(value);
    }

    public EVLAVIK.ListModel ResourceItems
    {
        get => GetProperty<EVLAVIK.ListModel>();
        set => SetProperty(value);
    }

    public void OnBuy()
    {
        IPlayer _player = _services.GetService<IPlayer>();
        IInventory inventory = _services.GetService<IClientManager>().GetPlayerProfile(_player.NetId)
            .Inventory;
        if (sharesItem.ProductData.Name == "")
        {
            // Unlike the success callback below, this path does not hide, delete or apply the
            // share.
            _clientTransmitter.BuyItem(_player.NetId, -1, -1, GameResourceTypes.None, -1, sharesItem.Id,sharesItem.ProductData.Name);
        }
        else
        {
            // The product name serves as the in-app id, and nothing happens on failure.
            this._purchaser.Buy(sharesItem.ProductData.Name,
                delegate(string x)
                {
                    _clientTransmitter.BuyItem(_player.NetId, -1, -1, GameResourceTypes.None, -1,
                        sharesItem.Id, sharesItem.ProductData.Name);
                    _services.GetService<ISharesManager>().HideShares(sharesItem.Id);
                    EVLAVIK.Singleton<EVLAVIK.ModelManager>.Instance.GetModel<StoreUIModel>().DeleteShares(sharesItem.Id);

                    _services.GetService<ISharesManager>().UseSpecial(sharesItem);
                },

                delegate(string x) { }
            );
        }
    }

    private IServices _services;
    private IClientTransmitter _clientTransmitter;
    private IPurchaserIAP _purchaser;

    public UIOfferItemModel()
    {
    }

    public UIOfferItemModel(IServices services)
    {
        _services = services;
        // As in the coin item, a PurchaserIAP must exist in the scene when this runs.
        _purchaser = UnityEngine.Object.FindObjectOfType<PurchaserIAP>().GetComponent<IPurchaserIAP>();
        _clientTransmitter = _services.GetService<IClientTransmitter>();
    }
    
}
