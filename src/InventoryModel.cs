/*
 * View model for the inventory panel. It owns the Items list of InventoryItemModel slots and
 * applies group actions to them: interactability, edit mode on or off, and starting cooldowns by
 * emoji id. Assigning Items subscribes ElementAdded, which hides the add-slot button once the list
 * reaches 30 entries. ShowBoxBuySlot fills the slot-purchase box from the store's slot offer and
 * opens it.
 */
using UnityEngine;
using UnityEngine.UI;
using EVLAVIK;
using DG.Tweening;
using Game;

public class InventoryModel : DictionaryModel
{
    HallModel _hallModel;
    IServices _services;
    
    /// <summary>
    /// Needs HallModel to already exist in ModelManager and a Services component in the scene; the
    /// add-slot button starts visible.
    /// </summary>
    public InventoryModel()
    {
        _hallModel = ModelManager.Instance.GetModel<HallModel>();
        
        Services service = UnityEngine.Object.FindObjectOfType<Services>();
        if (service != null)
        {
            _services = service.GetComponent<IServices>();
        }
        else
        {
            Debug.Log("HallModel no finde Services");
        }

	    IsShowButtonAddSlot = true;
    }

	public bool IsShowButtonAddSlot
	{
		get { return GetProperty<bool>("IsShowButtonAddSlot"); }
		set { SetProperty("IsShowButtonAddSlot", value); }
	}

    /// <summary>
    /// Every entry in Items must be an InventoryItemModel, since each loop here casts its elements
    /// to that type.
    /// </summary>
    public void InteractableItems(bool value)
    {
        foreach(InventoryItemModel item in Items)
        {
            item.Interactable = value;
        }
    }

    /// <summary>
    /// At 30 or more items the slot limit is reached: any open slot-buy box is closed and the add
    /// button is hidden. Below that, the button is shown again.
    /// </summary>
    protected void ElementAdded(IModel model)
    {
		if(Items.Count >= 30)
		{
			if(ViewManager.Instance.GetView<SlotBuyBoxModel>().IsShowing())
			{
				ModelManager.Instance.GetModel<SlotBuyBoxModel>().ShowHide = false;
			}
			IsShowButtonAddSlot = false;
			Debug.Log(IsShowButtonAddSlot);
			return;
		}
		
		IsShowButtonAddSlot = true;
    }

    public ListModel Items
    {
        get {return GetProperty<ListModel>("Items");}
        // Subscribes ElementAdded to whichever list is assigned, so slot-limit checks run as items
        // are added to it.
        set 
        {
            SetProperty("Items", value);
            Items.elementAdded += ElementAdded;
        }
    }

    public bool IsEditMode
	{
		get {return GetProperty<bool>("IsEditMode");}
		set {SetProperty("IsEditMode", value);}
	}

    /// <summary>
    /// Every slot enters edit mode, but only non-empty slots get the info button.
    /// </summary>
    public void StartEditMode()
    {
        IsEditMode = true;
        foreach(InventoryItemModel item in Items)
        {
            item.IsEdit = true;
            if(!item.IsEmpty)
            {
                item.IsShowButtonInfo = true;
            }
        }
    }

    /// <summary>
    /// Clears edit state and the info button on every slot, empty or not.
    /// </summary>
    public void StopEditMode()
    {
        IsEditMode = false;
        foreach(InventoryItemModel item in Items)
        {
            item.IsEdit = false;
            item.IsShowButtonInfo = false;
        }
    }

    /// <summary>
    /// Every slot whose Id matches starts its own cooldown, so one emoji in several slots cools
    /// down in all of them.
    /// </summary>
    public void StartCoolDownItem(int idEmoji)
    {
        foreach(InventoryItemModel item in Items)
        {
            if(item.Id == idEmoji)
            {
                item.StartCooldown();
            }
        }
    }

	public void ShowBoxBuySlot()
	{
		SlotBuyBoxModel slotBuyBox = ModelManager.Instance.GetModel<SlotBuyBoxModel>();
		// The store id comes from the store manager's slot store, and the offer shown is that
		// store's first item in its first container.
		int idStore = _services.GetService<IStoreManager>().GetSlotStore();
        IStore store = _services.GetService<IStoreManager>().GetStore(idStore);

		slotBuyBox.IdStore = idStore;
		slotBuyBox.IsHideButtonBuy = true;
		

		var storeItem = store.GetData().ItemsConteiner[0].Items[0].Item.Result;

        slotBuyBox.GameResourceType = storeItem.GameResourceType;
        slotBuyBox.IdItem = storeItem.Id;
		// The localized label gets {[COUNT]} replaced by 1, then one colored amount and currency
		// sprite per purchase price. Commas separate prices, with none after the last; two prices
		// give "… 100<sprite>, 5<sprite>".
		string labelBuy = I2.Loc.LocalizationManager.GetTranslation("BuySlotInventory/Button_Buy");
		labelBuy = labelBuy.Replace("{[COUNT]}", "1");
		int cicleCount = 0;
		foreach(var item in storeItem.PurchasePrice)
		{
			labelBuy += string.Format(" <color=#{0}>{1}</color><sprite=\"{2}\" index=0>", UtilityUI.ColorToHex(item.Currency.TextColor), item.Amount, item.Currency.TextTagName);
			cicleCount++;
			if(cicleCount != storeItem.PurchasePrice.Length)
			{
				labelBuy += ",";
			}
		}

		slotBuyBox.LableButtonBuy = labelBuy;

		// ShowHide is set before the view is shown, so the box opens with the label and ids
		// already filled.
		slotBuyBox.ShowHide = true;
		ViewManager.Instance.ShowView<SlotBuyBoxModel>();


	}
}
