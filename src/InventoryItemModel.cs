/*
 * View model for one inventory slot holding an emoji item, with bindable state for icon, count,
 * cooldown and edit mode. ShowInfoEmoji looks up the emoji definition and the player's inventory
 * slot for Id. It fills a shared EmojiBuySellModel with prices, the owned/max count and a
 * localized effect description, then shows that view. StartCooldown drives the Cooldown property
 * from 1 down to 0 with a DOTween tween and clears IsWorkCooldown when the tween completes.
 * InventoryModel calls StartCooldown by emoji id and toggles IsEdit and IsShowButtonInfo when edit
 * mode starts or stops.
 */
using Barebones.MasterServer;
using DG.Tweening;
using I2.Loc;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using EVLAVIK;
using Game;
using Barebones.Networking;

public class InventoryItemModel : DictionaryModel
{

    IServices _services;
    private IEmojiManager _emojiManager;
    EmojiItem _emojiData;

    /// <summary>
    /// Plain field, not a bound property, so changing it raises no property update.
    /// </summary>
    public int SiblingIndex;

    /// <summary>
    /// Needs a services container that can resolve IEmojiManager. IsWorkCooldown starts false so a
    /// new slot is usable at once.
    /// </summary>
    public InventoryItemModel(IServices services)
    {
        _services = services;
        _emojiManager = _services.GetService<IEmojiManager>();
        IsWorkCooldown = false;
    }
  
    public bool Interactable
	{
		get {return GetProperty<bool>("Interactable");}
		set {SetProperty("Interactable", value);}
	}

    public bool Finger
    {
        get { return GetProperty<bool>("Finger"); }
        set { SetProperty("Finger", value); }
    }

    public Vector2 FingerPosTarget
    {
        get { return GetProperty<Vector2>("FingerPosTarget"); }
        set { SetProperty("FingerPosTarget", value); }
    }

    /// <summary>
    /// True while the cooldown tween started by StartCooldown is running.
    /// </summary>
    public bool IsWorkCooldown
    {
        get { return GetProperty<bool>("IsWorkCooldown"); }
        set { SetProperty("IsWorkCooldown", value); }
    }
    public int SlotOrder
    {
        get { return GetProperty<int>("SlotOrder"); }
        set { SetProperty("SlotOrder", value); }
    }

    public int Id
    {
        get { return GetProperty<int>("Id"); }
        set { SetProperty("Id", value); }
    }

    public string Icon
    {
        get { return GetProperty<string>("Icon"); }
        set { SetProperty("Icon", value); }
    }

    /// <summary>
    /// A fraction from 1 (cooldown just started) down to 0 (finished), written by UpdateCooldown,
    /// not a count of seconds.
    /// </summary>
    public float Cooldown
    {
        get { return GetProperty<float>("Cooldown"); }
        set { SetProperty("Cooldown", value); }
    }

    public int Count
	{
		get {return GetProperty<int>("Count");}
		set {SetProperty("Count", value);}
	}

    public string Name
    {
        get { return GetProperty<string>("Name"); }
        set { SetProperty("Name", value); }
    }

    public string Description
    {
        get { return GetProperty<string>("Description"); }
        set { SetProperty("Description", value); }
    }

    public bool IsEdit
    {
        get { return GetProperty<bool>("IsEdit"); }
        set { SetProperty("IsEdit", value); }
    }

    public bool IsInfinity
    {
        get { return GetProperty<bool>("IsInfinity"); }
        set { SetProperty("IsInfinity", value); }
    }

    public bool IsPortal
    {
        get { return GetProperty<bool>("IsPortal"); }
        set { SetProperty("IsPortal", value); }
    }

    /// <summary>
    /// Edit mode reads this so empty slots never show the info button.
    /// </summary>
    public bool IsEmpty
    {
        get { return GetProperty<bool>("IsEmpty"); }
        set { SetProperty("IsEmpty", value); }
    }

    public bool IsShowButtonInfo
    {
        get { return GetProperty<bool>("IsShowButtonInfo"); }
        set { SetProperty("IsShowButtonInfo", value); }
    }

    /// <summary>
    /// An Id of 0 means the slot has no emoji, so no info box opens.
    /// </summary>
    public void ShowInfoEmoji()
    {
        if(Id == 0)
        {
            return;
        }

        IPlayer player = _services.GetService<IPlayer>();

        // Inventory comes from the client manager's profile for the local player's NetId, not from
        // this slot's own fields.
        IInventory playerInventory = _services.GetService<IClientManager>().GetPlayerProfile(player.NetId).Inventory;

        
        
        IEmojiManager emojiManager = _services.GetService<IEmojiManager>();

        _emojiData = emojiManager.GetEmoji(Id);

        SlotInventoryResource slot = playerInventory.GetSlotOnEmojiId(_emojiData.Id);

        // The buy/sell model is reused if it already exists and created only when missing, so
        // every field below is written on each call to clear values left by the previous emoji.
        EmojiBuySellModel emojiBuySell = ModelManager.Instance.GetModel<EmojiBuySellModel>();
		HallModel hallModel = ModelManager.Instance.GetModel<HallModel>();
		// Tells the hall to override its coin panel sorting while this box is open.
		hallModel.OverrideSortingPanelCoins = true;
		

		if(emojiBuySell == null)
		{
			emojiBuySell = ModelManager.Instance.CreateModel<EmojiBuySellModel>();
		}



		emojiBuySell.IconEmoji = _emojiData.Image;
        emojiBuySell.EmojiName = _emojiData.Name;
        emojiBuySell.IdEmoji = _emojiData.Id;
        emojiBuySell.GameResourceType = _emojiData.GameResourceType;
        // All four hide flags are reset to shown first; the CountDefault branches below then hide
        // the sell buttons.
        emojiBuySell.IsHideButtonSell = false;
        emojiBuySell.IsHideButtonBuyPack = false;
        emojiBuySell.IsHideButtonBuy = false;
        emojiBuySell.IsHideButtonSellPack = false;

        // CountMax stays blank unless the emoji has a cap. With 2 owned and a cap of 5 it shows
        // 2/5 in yellow, white and green; with no slot the owned count is 0.
        emojiBuySell.CountMax = "";
        if(_emojiData.CountMax > 0)
        {
            int countMylsteEmoji = 0;
            if(slot != null)
            {
                countMylsteEmoji = slot.Emoji.Count;
            }
            emojiBuySell.CountMax = string.Format("<color=#FFFF00>{0}</color><color=#FFFFFF>/</color><color=#00CC00>{1}</color>", countMylsteEmoji, _emojiData.CountMax);
        }

        // CountDefault 0: sold one at a time at SalePrice with an infinite count shown, and the
        // sell button hidden.
        if(_emojiData.CountDefault == 0)
        {
            emojiBuySell.CoinsIcon = _emojiData.SalePrice.Currency.TextTagName;

            emojiBuySell.ColorCoins = "#" + Barebones.Utils.BmHelper.ColorToHex(_emojiData.SalePrice.Currency.TextColor);
            emojiBuySell.CountBuy = 1;
            emojiBuySell.CountCoins = _emojiData.SalePrice.Amount;
            emojiBuySell.IsHideButtonSell = true;
            emojiBuySell.EmojiCount = "∞";
        }

        // CountDefault above 0: offers a single buy and a pack of Count items, and hides both sell
        // buttons.
        if(_emojiData.CountDefault > 0)
        {
            emojiBuySell.CoinsIcon = _emojiData.SalePrice.Currency.TextTagName;

            emojiBuySell.ColorCoins = "#" + Barebones.Utils.BmHelper.ColorToHex(_emojiData.SalePrice.Currency.TextColor);
       
            emojiBuySell.CountBuy = 1;
            emojiBuySell.CountCoins = _emojiData.SalePrice.Amount;
            emojiBuySell.IsHideButtonSell = true;

            // Pack price is the unit price times this slot's Count, for example 10 × 3 = 30.
            int totalPriceDefault = _emojiData.SalePrice.Amount * Count;

            emojiBuySell.CoinsIconPack = _emojiData.SalePrice.Currency.TextTagName;

            emojiBuySell.ColorCoinsPack = "#" + Barebones.Utils.BmHelper.ColorToHex(_emojiData.SalePrice.Currency.TextColor);
        
            emojiBuySell.CountBuyPack = Count;
            emojiBuySell.CountCoinsPack = totalPriceDefault;
            emojiBuySell.IsHideButtonSellPack = true;

            emojiBuySell.EmojiCount = "";
        }

        // Shows the currency and amount that using the emoji changes for the user ("You") and for
        // the target ("Him").
        emojiBuySell.IconCurencyYou = _emojiData.ChangeYouCoin.Currency.Image ;
        emojiBuySell.ValueAddCountYou = _emojiData.ChangeYouCoin.Amount.ToString();

        emojiBuySell.IconCurrencyHim = _emojiData.ChangeHimCoin.Currency.Image;
        emojiBuySell.ValueAddCountHim = _emojiData.ChangeHimCoin.Amount.ToString();
        

        // Description lines are appended in a fixed order: cooldown, self-use, effect type, then
        // speed change. Each line ends with a newline.
        string info = "";

        if(_emojiData.Cooldown != 0)
        {
            // {[COUNT]} in the localized text is replaced by the cooldown value.
            string labelCooldown = LocalizationManager.GetTranslation("EmojiBuySell/LabelCooldown").Replace("{[COUNT]}", _emojiData.Cooldown.ToString());
            info += labelCooldown + "\n";
        }

        if(_emojiData.UseOneSelf)
        {
            string labelSelf = LocalizationManager.GetTranslation("EmojiBuySell/LabelSelf");
            info += labelSelf + "\n";
        }

        if(_emojiData.Effect != null)
        {
            string labelEffect = "";
            // An effect type not listed here leaves labelEffect empty, so only a blank line is
            // added.
            switch(_emojiData.Effect.TypeOfEffect)
            {
                case TypeOfEffect.Pfx:
                    labelEffect = LocalizationManager.GetTranslation("EmojiBuySell/LablePostEffect");
                break;
                case TypeOfEffect.Vfx:
                    labelEffect = LocalizationManager.GetTranslation("EmojiBuySell/LabelVisualEffect");
                break;
                case TypeOfEffect.Teleport:
                    labelEffect = LocalizationManager.GetTranslation("EmojiBuySell/LabelTeleport");
                break;
                case TypeOfEffect.TeleportToPoint:
                    // For teleport-to-point, the localized text gets the target zone name in place
                    // of {[NAME]}.
                    labelEffect = LocalizationManager.GetTranslation("EmojiBuySell/LabelTeleportToPoint").Replace("{[NAME]}", _emojiData.Effect.ZoneName.ToString());
                break;
                case TypeOfEffect.Push:
                    labelEffect = LocalizationManager.GetTranslation("EmojiBuySell/LabelPush");
                break;
                case TypeOfEffect.Plate:
                    labelEffect = LocalizationManager.GetTranslation("EmojiBuySell/LabelPlate");
                break;
           }
            info += labelEffect + "\n";
        }  

      
      // A speed change of 0 adds no line. The sign picks the up or down label, and the value is
      // inserted as is, so a slowdown keeps its minus sign.
      if(_emojiData.Effect != null && _emojiData.Effect.SpeedAdd !=0)
        {
            string labeSpeedl = "";
            if(_emojiData.Effect.SpeedAdd > 0)
            {
                labeSpeedl = LocalizationManager.GetTranslation("EmojiBuySell/LabelSpeedUp").Replace("{[COUNT]}", _emojiData.Effect.SpeedAdd.ToString());
            }
            else
            {        
                labeSpeedl = LocalizationManager.GetTranslation("EmojiBuySell/LabelSpeedDown").Replace("{[COUNT]}", _emojiData.Effect.SpeedAdd.ToString());
            }
            info += labeSpeedl + "\n";
        } 

        emojiBuySell.DescriptionEmoji = info;
      
        // ShowHide is set before the view is shown, so the view opens with the fields already
        // filled.
        emojiBuySell.ShowHide = true;
        ViewManager.Instance.ShowView<EmojiBuySellModel>();
    }
    
    /// <summary>
    /// A default-stock emoji on its last item (CountDefault &gt; 0 and Count 1) gets no cooldown;
    /// IsWorkCooldown is forced false and the method returns.
    /// </summary>
    public void StartCooldown()
    {
		EmojiItem emoji = _services.GetService<IEmojiManager>().GetEmoji(Id);
		if(emoji.CountDefault > 0 && Count == 1)
		{
			IsWorkCooldown = false;
            return;
		}
		
        IsWorkCooldown = true;

        int countTime = 0;

        // The cast truncates, so a cooldown of 2.7 gives a 2-second tween, and any value under 1
        // gives a zero-length tween.
        countTime = (int)emoji.Cooldown;

        // Tweens from 1 to 0 over countTime seconds, writing each step through UpdateCooldown.
        // Completion clears IsWorkCooldown.
        DOTween.To(UpdateCooldown, 1, 0, countTime).OnComplete(()=>
        {
            IsWorkCooldown = false;
        });

    }

    /// <summary>
    /// Setter callback for the tween: stores each tweened value in the bound Cooldown property.
    /// </summary>
    void UpdateCooldown(float value)
    {
        Cooldown = value;
    }

    }
