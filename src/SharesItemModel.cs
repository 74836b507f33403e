/*
 * Describes one entry in a shares list. Boolean flags mark which kind of reward it carries (emoji,
 * coins, vehicle, head, body or legs), and string properties hold icons, counts and speeds.
 * ShowInfoEmoji combines the attached emojiItem with the player's inventory to fill an
 * EmojiBuySellModel, creating one when none exists, and then shows that view. It needs the
 * constructor that takes services, since the parameterless one leaves _services null and
 * ShowInfoEmoji reads it first.
 */
using UnityEngine;

using EVLAVIK;
using Game;


public class SharesItemModel : DictionaryModel
{
    private IServices _services;

    public SharesItemModel()
    {
    }

    /// <summary>
    /// Besides storing services, this constructor clears IsVechicle; the parameterless one sets no
    /// properties at all.
    /// </summary>
    public SharesItemModel(IServices services)
    {
        _services = services;
        IsVechicle = false;
    }

    public string ImageBgItem
    {
        get { return GetProperty<string>("ImageBgItem"); }
        set { SetProperty("ImageBgItem", value); }
    }

    public bool IsInfinityEmoji
    {
        get { return GetProperty<bool>("IsInfinityEmoji"); }
        set { SetProperty("IsInfinityEmoji", value); }
    }

    public bool IsEmoji
    {
        get { return GetProperty<bool>("IsEmoji"); }
        set { SetProperty("IsEmoji", value); }
    }

    public string EmojiIcon
    {
        get { return GetProperty<string>("EmojiIcon"); }
        set { SetProperty("EmojiIcon", value); }
    }

    /// <summary>
    /// Stored as a string but parsed as an int in ShowInfoEmoji, so it must hold a plain whole
    /// number there.
    /// </summary>
    public string EmojiCount
    {
        get { return GetProperty<string>("EmojiCount"); }
        set { SetProperty("EmojiCount", value); }
    }

    public bool IsCoins
    {
        get { return GetProperty<bool>("IsCoins"); }
        set { SetProperty("IsCoins", value); }
    }

    public string CoinIcon
    {
        get { return GetProperty<string>("CoinIcon"); }
        set { SetProperty("CoinIcon", value); }
    }


    public string CoinCount
    {
        get { return GetProperty<string>("CoinCount"); }
        set { SetProperty("CoinCount", value); }
    }

    public bool IsVechicle
    {
        get { return GetProperty<bool>("IsVechicle"); }
        set { SetProperty("IsVechicle", value); }
    }

    public string VehicleIcon
    {
        get { return GetProperty<string>("VehicleIcon"); }
        set { SetProperty("VehicleIcon", value); }
    }

    public string VehicleSpeed
    {
        get { return GetProperty<string>("VehicleSpeed"); }
        set { SetProperty("VehicleSpeed", value); }
    }

    public bool IsHead
    {
        get { return GetProperty<bool>("IsHead"); }
        set { SetProperty("IsHead", value); }
    }

    public string HeadIcon
    {
        get { return GetProperty<string>("HeadIcon"); }
        set { SetProperty("HeadIcon", value); }
    }

    public string HeadSpeed
    {
        get { return GetProperty<string>("HeadSpeed"); }
        set { SetProperty("HeadSpeed", value); }
    }

    public bool IsBody
    {
        get { return GetProperty<bool>("IsBody"); }
        set { SetProperty("IsBody", value); }
    }

    public string BodyIcon
    {
        get { return GetProperty<string>("BodyIcon"); }
        set { SetProperty("BodyIcon", value); }
    }

    public string BodySpeed
    {
        get { return GetProperty<string>("BodySpeed"); }
        set { SetProperty("BodySpeed", value); }
    }


    public bool IsLegs
    {
        get { return GetProperty<bool>("IsLegs"); }
        set { SetProperty("IsLegs", value); }
    }

    public string LegsIcon
    {
        get { return GetProperty<string>("LegsIcon"); }
        set { SetProperty("LegsIcon", value); }
    }

    public string LegsSpeed
    {
        get { return GetProperty<string>("LegsSpeed"); }
        set { SetProperty("LegsSpeed", value); }
    }

    public bool TitleSpeedHead
    {
        get { return GetProperty<bool>("TitleSpeedHead"); }
        set { SetProperty("TitleSpeedHead", value); }
    }

    public bool TitleSpeedBody
    {
        get { return GetProperty<bool>("TitleSpeedBody"); }
        set { SetProperty("TitleSpeedBody", value); }
    }

    public bool TitleSpeedLegs
    {
        get { return GetProperty<bool>("TitleSpeedLegs"); }
        set { SetProperty("TitleSpeedLegs", value); }
    }

    public bool TitleSpeedVechicle
    {
        get { return GetProperty<bool>("TitleSpeedVechicle"); }
        set { SetProperty("TitleSpeedVechicle", value); }
    }

    /// <summary>
    /// Must be assigned before ShowInfoEmoji, which reads its price, limits, currency changes and
    /// effect.
    /// </summary>
    public EmojiItem emojiItem;

    public void ShowInfoEmoji()
    {
        IPlayer player = _services.GetService<IPlayer>();
        IClientManager _clientManager = _services.GetService<IClientManager>();
        // Checked for null below; when no slot is found, the owned count shows as 0.
        SlotInventoryResource _resourceInventory = _clientManager.GetPlayerProfile(player.NetId).Inventory.GetSlotOnEmojiId(emojiItem.Id);
        // An existing model is reused, so any field not set below keeps the value it had before.
        EmojiBuySellModel model = ModelManager.Instance.GetModel<EmojiBuySellModel>();
        if (model == null)
        {
            model = ModelManager.Instance.CreateModel<EmojiBuySellModel>();
        }

        // int.Parse throws FormatException when EmojiCount is not a whole number.
        int _countEmojiPack = int.Parse(EmojiCount);
        model.IconEmoji = emojiItem.Image;
        model.EmojiName = emojiItem.Name;
        model.IdEmoji = emojiItem.Id;
        model.GameResourceType = emojiItem.GameResourceType;
        model.IsHideButtonSell = false;
        model.IsHideButtonBuyPack = false;
        model.IsHideButtonBuy = false;
        model.IsHideButtonSellPack = false;
        // Reset to empty so a limit from an earlier emoji does not remain. With CountMax 10 and 3
        // owned, it becomes a coloured 3/10.
        model.CountMax = "";
        if (emojiItem.CountMax > 0)
        {
            int count = 0;
            if (_resourceInventory != null)
            {
                count = _resourceInventory.Emoji.Count;
            }
            model.CountMax = string.Format("<color=#FFFF00>{0}</color><color=#FFFFFF>/</color><color=#00CC00>{1}</color>", count, emojiItem.CountMax);
        }

        // A CountDefault of 0 shows a single-unit price and an infinity count, and above 0 a pack
        // price is added as well. A negative CountDefault matches neither branch and leaves the
        // price fields from the reused model.
        if (emojiItem.CountDefault == 0)
        {
            model.CoinsIcon = emojiItem.SalePrice.Currency.TextTagName;
            model.ColorCoins = "#" + UtilityUI.ColorToHex(emojiItem.SalePrice.Currency.TextColor);
            model.CountBuy = 1;
            model.CountCoins = emojiItem.SalePrice.Amount;
            model.EmojiCount = "∞";
        }

        if (emojiItem.CountDefault > 0)
        {
            model.CoinsIcon = emojiItem.SalePrice.Currency.TextTagName;
            model.ColorCoins = "#" + UtilityUI.ColorToHex(emojiItem.SalePrice.Currency.TextColor);
            model.CountBuy = 1;
            model.CountCoins = emojiItem.SalePrice.Amount;

            // Pack price is unit price times pack size; for example, 5 per emoji with EmojiCount
            // "10" gives 50.
            int Coins = (emojiItem.SalePrice.Amount) * (_countEmojiPack);
            model.CoinsIconPack = emojiItem.SalePrice.Currency.TextTagName;
            model.ColorCoinsPack = "#" + UtilityUI.ColorToHex(emojiItem.SalePrice.Currency.TextColor);
            model.CountBuyPack = _countEmojiPack;
            model.CountCoinsPack = Coins;
            model.EmojiCount = "";
        }

        // Both currency changes come from ChangeYouCoin and ChangeHimCoin and are set whatever
        // CountDefault is.
        model.IconCurencyYou = emojiItem.ChangeYouCoin.Currency.Image;
        model.ValueAddCountYou = emojiItem.ChangeYouCoin.Amount.ToString();

        model.IconCurrencyHim = emojiItem.ChangeHimCoin.Currency.Image;
        model.ValueAddCountHim = emojiItem.ChangeHimCoin.Amount.ToString();

        // Description lines are appended in a fixed order, each ending in a newline: cooldown,
        // self use, effect type, then speed change. With Cooldown 5, UseOneSelf true and no
        // effect, there are two lines, and 5 replaces {[COUNT]} in the first.
        string desc = "";
        if (emojiItem.Cooldown > 0)
        {
            string _text = I2.Loc.LocalizationManager.GetTranslation("EmojiBuySell/LabelCooldown").Replace("{[COUNT]}", emojiItem.Cooldown.ToString());
            desc += _text + "\n";
        }
        if (emojiItem.UseOneSelf)
        {
            string _text = I2.Loc.LocalizationManager.GetTranslation("EmojiBuySell/LabelSelf");
            desc += _text + "\n";
        }

        if (emojiItem.Effect != null)
        {
            string _text = "";
            // An effect type not listed here leaves _text empty, so only a blank line is added.
            switch (emojiItem.Effect.TypeOfEffect)
            {
                case TypeOfEffect.Pfx:
                    _text = I2.Loc.LocalizationManager.GetTranslation("EmojiBuySell/LablePostEffect");
                    break;
                case TypeOfEffect.Vfx:
                    _text = I2.Loc.LocalizationManager.GetTranslation("EmojiBuySell/LabelVisualEffect");
                    break;
                case TypeOfEffect.Teleport:
                    _text = I2.Loc.LocalizationManager.GetTranslation("EmojiBuySell/LabelTeleport");
                    break;
                case TypeOfEffect.TeleportToPoint:
                    _text = I2.Loc.LocalizationManager.GetTranslation("EmojiBuySell/LabelTeleportToPoint").Replace("{[NAME]}", emojiItem.Effect.ZoneName.ToString());
                    break;
                case TypeOfEffect.Push:
                    _text = I2.Loc.LocalizationManager.GetTranslation("EmojiBuySell/LabelPush");
                    break;
                case TypeOfEffect.Plate:
                    _text = I2.Loc.LocalizationManager.GetTranslation("EmojiBuySell/LabelPlate");
                    break;
            }
            desc += _text + "\n";
        }

        // A zero speed adds no line. A positive value uses the speed-up text, a negative one the
        // speed-down text, and the signed value is inserted as ToString writes it.
        if (emojiItem.Effect != null && emojiItem.Effect.SpeedAdd != 0.0f)
        {
            string _text = "";
            if (emojiItem.Effect.SpeedAdd > 0.0f)
            {
                _text = I2.Loc.LocalizationManager.GetTranslation("EmojiBuySell/LabelSpeedUp").Replace("{[COUNT]}", emojiItem.Effect.SpeedAdd.ToString());
            }
            else
            {
                _text = I2.Loc.LocalizationManager.GetTranslation("EmojiBuySell/LabelSpeedDown").Replace("{[COUNT]}", emojiItem.Effect.SpeedAdd.ToString());
            }
            desc += _text + "\n";
        }

        model.DescriptionEmoji = desc;

        // Visibility is set and the view shown only after every field above is filled.
        model.ShowHide = true;
        ViewManager.Instance.ShowView<EmojiBuySellModel>();
    }

    public void Buy()
    {
    }

}
