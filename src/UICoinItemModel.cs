/*
 * Backs one coin-store entry, with StoreId and IndexInStore selecting the store item to buy.
 * OnClick chooses a path from the InAppId of the item's first purchase price. If the purchaser
 * knows the id, it runs an in-app purchase and tells the server on success. If the id is unknown
 * but non-empty, it shows an error. If the id is empty, it checks the inventory for the price,
 * then either reports analytics and sends BuyItem, or opens a no-resources dialog that leads to
 * the shop for the missing currency.
 */
using System;
using System.Collections.Generic;
using Game;

/// <summary>
/// OnClick uses _services, _purchaser and _clientTransmitter, which only the IServices constructor
/// sets.
/// </summary>
public class UICoinItemModel : EVLAVIK.DictionaryModel
{
    public int IndexInStore
    {
        get => GetProperty<int>();
        set => SetProperty(value);
    }

    public int StoreId
    {
        get => GetProperty<int>();
        set => SetProperty(value);
    }

    public string Title
    {
        get => GetProperty<string>();
        set => SetProperty(value);
    }
    
    private IServices _services;
    private IClientTransmitter _clientTransmitter;
    private IPurchaserIAP _purchaser;
    
    public UICoinItemModel() { }
    public UICoinItemModel(IServices services)
    {
        _services = services;
        // FindObjectOfType locates the scene's PurchaserIAP, so one must be present in the scene
        // when this constructor runs.
        _purchaser = UnityEngine.Object.FindObjectOfType<PurchaserIAP>().GetComponent<IPurchaserIAP>();
        _clientTransmitter = _services.GetService<IClientTransmitter>();
    }
    
    public void OnClick()
    {
        var storeManager = _services.GetService<IStoreManager>();
        var store = storeManager.GetStore(StoreId);
        var storeItem = store.GetData().GetItemOnIndex(IndexInStore);
        // These are the contents of the same store item, read only to build the analytics currency
        // list.
        var storeItemList = store.GetData().GetItemOnIndex(IndexInStore).Items;
        
        var _player = _services.GetService<IPlayer>();
        UnityEngine.Debug.Log("BUY COINS: " + storeItem.PurchasePrice[0].InAppId);
        // Only PurchasePrice[0] is examined to pick the purchase path.
        if (this._purchaser.HasItem(storeItem.PurchasePrice[0].InAppId))
        {
            // The server BuyItem, carrying the InAppId, runs only in the success callback; the
            // failure callback does nothing.
            this._purchaser.Buy(storeItem.PurchasePrice[0].InAppId,
                delegate(string x) { this._clientTransmitter.BuyItem(_player.NetId, StoreId, -1, GameResourceTypes.Сurrency, IndexInStore, -1, storeItem.PurchasePrice[0].InAppId); },
                
                delegate(string x) { }
            );
        }
        else if (storeItem.PurchasePrice[0].InAppId != "")
        {
            // A non-empty InAppId the purchaser does not have ends here with PurchaseFailed; only
            // an empty id reaches the currency branch.
            ErrorDialogBoxModel.ShowDialog(ErrorCodes.PurchaseFailed, "", ErrorDialogBoxModel.Buttons.Close);
            return;
        }
        else
        {
            // СheckForCoins returns through typeStoreNoCoins which currency fell short, and the
            // dialog callback uses it to pick a shop.
            if (_services.GetService<IClientManager>().GetPlayerProfile(_player.NetId).Inventory
                            .СheckForCoins(storeItem.PurchasePrice, out var typeStoreNoCoins))
            {
                var currencyDefinition = new List<CurrencyDefinition>();
                foreach (var itemContain in storeItemList)
                {
                    // Each item result is cast to Currency, and Dollar entries are left out of the
                    // analytics list; the count comes from OverrideCountInPack.
                    if (((Currency)itemContain.Item.Result).CurrencyType != CurrencyTypes.Dollar)
                    {
                        currencyDefinition.Add(new CurrencyDefinition((Currency)itemContain.Item.Result,
                            (int)itemContain.OverrideCountInPack));
                    }
                }

                _services.GetService<IGameAnalytics>().ReportBuyCoins(currencyDefinition, storeItem.PurchasePrice);
                // Unlike the in-app branch, this BuyItem is sent with an empty string as its last
                // argument.
                _clientTransmitter.BuyItem(_player.NetId, StoreId, -1, GameResourceTypes.Сurrency, IndexInStore, -1, "");
            }
            else
            {
                DialogBoxModel.ShowDialog(I2.Loc.LocalizationManager.GetTranslation("DialogBoxNoResources/Title"),
                    I2.Loc.LocalizationManager.GetTranslation("DialogBoxNoResources/Content"),
                    "", DialogBoxModel.Buttons.Ok | DialogBoxModel.Buttons.Cancel, null,
                    () =>
                    {
                        // Maps the missing currency to a hall shop screen; a currency type with no
                        // case leaves the callback with nothing to do.
                        var hallModel = EVLAVIK.Singleton<EVLAVIK.ModelManager>.Instance.GetModel<HallModel>();
                        switch ((Game.CurrencyTypes)typeStoreNoCoins)
                        {
                            case Game.CurrencyTypes.Coins:
                                hallModel.ShopGold();
                                break;
                            case Game.CurrencyTypes.Crystals:
                                hallModel.ShopCrystal();
                                break;
                            case Game.CurrencyTypes.Diamond:
                                hallModel.ShopRubin();
                                break;
                            case Game.CurrencyTypes.Like:
                                // If GetItemLikes returns -1, InitShares is skipped and a
                                // likes-specific no-resources dialog with an empty callback is
                                // shown instead.
                                int itemLikes = _services.GetService<ISharesManager>().GetItemLikes();
                                if (itemLikes != -1)
                                    hallModel.InitShares(itemLikes);
                                else
                                    DialogBoxModel.ShowDialog(
                                        I2.Loc.LocalizationManager.GetTranslation("DialogBoxNoResources/Title"),
                                        I2.Loc.LocalizationManager.GetTranslation(
                                            "DialogBoxNoResources/Content_Likes"), "",
                                        DialogBoxModel.Buttons.Ok | DialogBoxModel.Buttons.Cancel, null,
                                        () => { }, null, null);

                                break;
                        }
                    }, null, null);
            }
        }
    }
}
