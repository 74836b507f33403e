/*
 * Drives a slot-machine bonus popup. A spin click either spends a free spin or buys one, and the
 * server's answer comes back through bonus-manager events. The model then refreshes the price
 * label, points the wheel view at the winning index, spins it and reports analytics. When the
 * wheel animation ends, OnFinishAnimation shows the reward prefab for the index stored on the
 * view, and for random bonuses it also claims that reward. Init must run first, and the caller
 * sets timeBonusType, isRandom and randomBonusPatternDescription before any spin. The wheel view
 * component is looked up lazily and cached, and its toIndex is the state shared between the spin
 * step and the finish step.
 */
using Game;
using I2.Loc;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI.Extensions;
using EVLAVIK;

/// <summary>
/// SlotMachine box popup window model.
/// </summary>
public class SlotMachineBoxModel : DictionaryModel
{
    private IServices _services;
    private IClientTransmitter _clientTransmitter;
    private IClientBonusEventsManager _clientBonusEventsManager;
    private UI_InfiniteScroll _infiniteScroll;
    private UIWindowsSpinDayBonus _uiWindowsSpinDayBonus;
    public int numBonus;
    public TimeBonusTypes timeBonusType;
    public RandomBonusPatternDescription randomBonusPatternDescription;
    private ICurrencyManager _currencyManager;
    /// <summary>
    /// Set true once a spin result has been applied, and reset to false on each spin click.
    /// </summary>
    private bool _spin;
    public bool isRandom;
    public bool autoSpin;
    /// <summary>
    /// Asset id and bonus index from the last random-bonus result, kept for the take-reward
    /// analytics event sent in OnFinishAnimation.
    /// </summary>
    int prevAssets = 0;
    int prevIndex = 0;
    /// <summary>
    /// Each bound property keeps its value in the DictionaryModel bag under the string key given
    /// here, so the key string, not the property name, selects the stored value.
    /// </summary>
    public string PrefabAnimationPickUpReward
    {
        get { return GetProperty<string>("PrefabAnimationPickUpReward"); }
        set { SetProperty("PrefabAnimationPickUpReward", value); }
    }
    public int CurrencyCrystals
    {
        get { return GetProperty<int>("CurrencyCrystals"); }
        set { SetProperty("CurrencyCrystals", value); }
    }
    public int CurrencyRubins
    {
        get { return GetProperty<int>("CurrencyRubins"); }
        set { SetProperty("CurrencyRubins", value); }
    }
    public int CurrencyGold
    {
        get { return GetProperty<int>("CurrencyGold"); }
        set { SetProperty("CurrencyGold", value); }
    }
    public bool ShowAnimationPickUpReward
    {
        get { return GetProperty<bool>("ShowAnimationPickUpReward"); }
        set { SetProperty("ShowAnimationPickUpReward", value); }
    }
    public bool HideButtonCloseWindow
    {
        get { return GetProperty<bool>("HideButtonCloseWindow"); }
        set { SetProperty("HideButtonCloseWindow", value); }
    }
    public string FooterTitle
    {
        get { return GetProperty<string>("FooterTitle"); }
        set { SetProperty("FooterTitle", value); }
    }
    /// <summary>
    /// Clears the flag that OnFinishAnimation raises to show the pick-up reward animation.
    /// </summary>
    public void EndAnaimtionReward()
    {
        ShowAnimationPickUpReward = false;
    }
    public bool InteractableButtonSpin
    {
        get { return GetProperty<bool>("InteractableButtonSpin"); }
        set { SetProperty("InteractableButtonSpin", value); }
    }
    public string PriceSpin
    {
        get { return GetProperty<string>("PriceSpin"); }
        set { SetProperty("PriceSpin", value); }
    }
    /// <summary>
    /// Free spins left, as text; it is set to "0" whenever the price label shows a currency cost.
    /// </summary>
    public string CountFreeSpeen
    {
        get { return GetProperty<string>("CountFreeSpeen"); }
        set { SetProperty("CountFreeSpeen", value); }
    }
    /// <summary>
    /// Must run before any spin, because spin results reach this model only through the three
    /// bonus-manager events subscribed here.
    /// </summary>
    public void Init(IServices services)
    {
        _services = services;
        _clientTransmitter = _services.GetService<IClientTransmitter>();
        _clientBonusEventsManager = _services.GetService<IClientBonusEventsManager>();
        _clientBonusEventsManager.OnRandomBonusReceived += OnRandomBonusReceived;
        _services.GetService<IClientBonusEventsManager>().OnBonusRewardChanged += OnBonusRewardChanged;
        _clientBonusEventsManager.OnProfileReceived += BonusProfileReceived;
        _currencyManager = _services.GetService<ICurrencyManager>();
    }
    /// <summary>
    /// The pick-up button is shown only for the time-bonus variants; for random bonuses the reward
    /// is claimed in OnFinishAnimation instead.
    /// </summary>
    public void ButtonsShow()
    {
        if (_uiWindowsSpinDayBonus != null)
        {
            if (!isRandom)
            {
                _uiWindowsSpinDayBonus.showButtonPickUp = true;
            }
            else
            {
                _uiWindowsSpinDayBonus.showButtonPickUp = false;
            }
        }
    }
    /// <summary>
    /// Refreshes the price label when the bonus profile arrives. Both the profile entry for this
    /// window's timeBonusType and the pattern must be present, otherwise the labels stay unchanged;
    /// this covers a profile that arrives before the window is configured.
    /// </summary>
    private void BonusProfileReceived()
    {

        var bonusData = _clientBonusEventsManager.GetPlayerBonusEventsProfile.TimeBonuses.Where(o => o.BonusType == (int)timeBonusType).FirstOrDefault();
        if (bonusData != null && randomBonusPatternDescription != null)
        {
            // With free spins left, the label reads FREE and shows the remaining count; otherwise
            // it lists the slot price.
            if (bonusData.Spins > 0)
            {
                PriceSpin = "FREE";
                CountFreeSpeen = bonusData.Spins.ToString();

            }
            else
            {
                int i = 0;
                string priceSring = "";
                // Builds one rich-text colour and sprite tag pair per price entry, where x is a
                // currency id and y the amount, with commas in between. For a two-entry price the
                // counter reaches 1 after the first entry, which is not 2, so a comma follows;
                // after the second entry it reaches 2 and no comma is added. An empty SlotPrice
                // gives an empty label.
                foreach (var item in randomBonusPatternDescription.SlotPrice)
                {
                    // The currency id is mapped to a currency type through a byte cast, and that
                    // currency supplies the text colour and the sprite tag name.
                    var curency = _currencyManager.GetCurrency((CurrencyTypes)(byte)_currencyManager.GetCurrencyTypes(item.x));
                    priceSring += string.Format("<color=#{0}>{1}</color><sprite=\"{2}\" index=0>", UtilityUI.ColorToHex(curency.TextColor), item.y.ToString(), curency.TextTagName);
                    if (++i != randomBonusPatternDescription.SlotPrice.Length)
                    {
                        priceSring += ",";
                    }
                }
                PriceSpin = priceSring;
                CountFreeSpeen = 0.ToString();
            }
        }
    }
    /// <summary>
    /// Runs when the server has changed a time-bonus reward. It refreshes the price label the same
    /// way BonusProfileReceived does, points the wheel at bonusNum and starts it. It also locks the
    /// spin button until OnFinishAnimation and reports the spin.
    /// </summary>
    private void OnBonusRewardChanged(TimeBonusTypes type, int idAsset, int bonusNum)
    {
        Debug.Log("OnBonusRewardChanged" + bonusNum + "  " + idAsset);
        // The profile entry is matched on this window's own timeBonusType field.
        var bonusData = _clientBonusEventsManager.GetPlayerBonusEventsProfile.TimeBonuses.Where(o => o.BonusType == (int)timeBonusType).FirstOrDefault();
        if (bonusData.Spins > 0)
        {
            PriceSpin = "FREE";
            CountFreeSpeen = bonusData.Spins.ToString();

        }
        else
        {
            int i = 0;
            string priceSring = "";
            foreach (var item in randomBonusPatternDescription.SlotPrice)
            {
                var curency = _currencyManager.GetCurrency((CurrencyTypes)(byte)_currencyManager.GetCurrencyTypes(item.x));
                priceSring += string.Format("<color=#{0}>{1}</color><sprite=\"{2}\" index=0>", UtilityUI.ColorToHex(curency.TextColor), item.y.ToString(), curency.TextTagName);
                if (++i != randomBonusPatternDescription.SlotPrice.Length)
                {
                    priceSring += ",";
                }
            }
            PriceSpin = priceSring;
            CountFreeSpeen = 0.ToString();
        }
        // SetWinIndex must come first, because it resolves and caches the wheel view that
        // spinWheel is then called on.
        SetWinIndex(bonusNum);
        _uiWindowsSpinDayBonus.spinWheel();
        InteractableButtonSpin = false;
        // The slot price is reported as the cost only when the profile shows no free spins;
        // otherwise an empty price array is sent. Other bonus types send no report here.
        if (timeBonusType == TimeBonusTypes.Hour)
        {
            if (bonusData.Spins == 0)
            {
                _services.GetService<IGameAnalytics>().ReportSpinSlotMachine("choose_reward_hourly_bonus", idAsset, bonusNum, randomBonusPatternDescription.SlotPrice);
            }
            else
            {
                _services.GetService<IGameAnalytics>().ReportSpinSlotMachine("choose_reward_hourly_bonus", idAsset, bonusNum, new Vector2Int[0]);
            }
        }
        else if (timeBonusType == TimeBonusTypes.Daily)
        {
            if (bonusData.Spins == 0)
            {
                _services.GetService<IGameAnalytics>().ReportSpinSlotMachine("choose_reward_daily_bonus", idAsset, bonusNum, randomBonusPatternDescription.SlotPrice);
            }
            else
            {
                _services.GetService<IGameAnalytics>().ReportSpinSlotMachine("choose_reward_daily_bonus", idAsset, bonusNum, new Vector2Int[0]);
            }
        }
        _spin = true;
    }

    /// <summary>
    /// Handles a random-bonus result from the server. Windows configured for hourly or daily
    /// bonuses return at once, so only a Random window reacts. The asset and index are kept for the
    /// take-reward analytics, and rndSpins decides between the FREE label and the currency price.
    /// </summary>
    public void OnRandomBonusReceived(int idAsset, int bonusIndex, int rndSpins)
    {
        Debug.Log("OnRandomBonusReceived" + bonusIndex);
        if (timeBonusType != TimeBonusTypes.Random)
        {
            return;
        }
        prevAssets = idAsset;
        prevIndex = bonusIndex;
        if (rndSpins > 0)
        {
            PriceSpin = "FREE";
            CountFreeSpeen = rndSpins.ToString();
        }
        else
        {
            int i = 0;
            string priceSring = "";
            foreach (var item in randomBonusPatternDescription.SlotPrice)
            {
                var curency = _currencyManager.GetCurrency((CurrencyTypes)(byte)_currencyManager.GetCurrencyTypes(item.x));
                priceSring += string.Format("<color=#{0}>{1}</color><sprite=\"{2}\" index=0>", UtilityUI.ColorToHex(curency.TextColor), item.y.ToString(), curency.TextTagName);
                if (++i != randomBonusPatternDescription.SlotPrice.Length)
                {
                    priceSring += ",";
                }
            }
            PriceSpin = priceSring;
            CountFreeSpeen = 0.ToString();
        }
        SetWinIndex(bonusIndex);
        _uiWindowsSpinDayBonus.spinWheel();
        if (rndSpins == 0)
        {
            _services.GetService<IGameAnalytics>().ReportSpinSlotMachine("choose_reward_slot_machine", idAsset, bonusIndex, randomBonusPatternDescription.SlotPrice);
        }
        else
        {
            _services.GetService<IGameAnalytics>().ReportSpinSlotMachine("choose_reward_slot_machine", idAsset, bonusIndex, new Vector2Int[0]);
        }

        InteractableButtonSpin = false;
        _spin = true;
    }

    /// <summary>
    /// On first use, finds the wheel view by this model's type name and subscribes
    /// OnFinishAnimation to it once. It then writes the item count and the target index that the
    /// spin animation uses. OnFinishAnimation reads RewardResourceWeights at this same index, so
    /// the index should lie between 0 and Count-1.
    /// </summary>
    public void SetWinIndex(int index)
    {
        Debug.Log("SetWinIndex " + index);
        if (_uiWindowsSpinDayBonus == null)
        {
            _uiWindowsSpinDayBonus = ViewManager.Instance.GetView(GetType().Name).transform.GetComponent<UIWindowsSpinDayBonus>();
            _uiWindowsSpinDayBonus.OnFinishAnimation += OnFinishAnimation;
        }
        if (!isRandom)
        {
            _uiWindowsSpinDayBonus.showButtonPickUp = true;
        }
        else
        {
            _uiWindowsSpinDayBonus.showButtonPickUp = false;
        }
        _uiWindowsSpinDayBonus.countItems = randomBonusPatternDescription.RewardResourceWeights.Count;
        _uiWindowsSpinDayBonus.toIndex = index;
    }

    /// <summary>
    /// Runs when the wheel stops. Random windows claim the reward here because they hide the
    /// pick-up button. Then the prefab path for the landed index is published, the pick-up
    /// animation is shown and the spin button is re-enabled.
    /// </summary>
    public void OnFinishAnimation()
    {
        Debug.Log("OnFinishAnimation");
        if (isRandom)
        {
            _clientBonusEventsManager.TakeBonus(timeBonusType);
            _services.GetService<IGameAnalytics>().Action("take_reward_slot_machine", new Dictionary<string, object>() { { "id_chain", prevAssets }, { "id_card", prevIndex } });
        }
        PrefabAnimationPickUpReward = randomBonusPatternDescription.RewardResourceWeights[_uiWindowsSpinDayBonus.toIndex].PathPrefabsContent;
        ShowAnimationPickUpReward = true;
        InteractableButtonSpin = true;
    }


    /// <summary>
    /// Caches the infinite scroll from the view on the first call and initialises it on every call.
    /// </summary>
    public void InitInfiniteScroll()
    {
        if (_infiniteScroll == null)
        {
            _infiniteScroll = ViewManager.Instance.GetView(GetType().Name).transform.GetComponent<UIWindowsSpinDayBonus>().InfiniteScroll;
        }
        _infiniteScroll.Init();
    }


    public ListModel Items
    {
        get { return GetProperty<ListModel>("Items"); }
        set { SetProperty("Items", value); }
    }

    /// <summary>
    /// Hides the view, then calls ChnageToLatt on the wheel component only if a spin has already
    /// resolved it.
    /// </summary>
    public void Hide()
    {
        ViewManager.Instance.HideView<SlotMachineBoxModel>();
        if (_uiWindowsSpinDayBonus != null)
        {
            _uiWindowsSpinDayBonus.ChnageToLatt();
        }
    }

    /// <summary>
    /// Spends a free spin when one is available, otherwise tries to buy one. Random windows read
    /// the profile-wide RndSpins counter, while time-bonus windows read Spins from their own entry.
    /// The result arrives later through the bonus-manager events.
    /// </summary>
    public void OnClickSpin()
    {
        if (isRandom)
        {
            var bonusData = _services.GetService<IClientBonusEventsManager>().GetPlayerBonusEventsProfile;
            if (bonusData.RndSpins > 0)
            {
                _clientBonusEventsManager.RandomBonusRequest();
            }
            else
            {
                Buy();
            }
        }
        else
        {

            var bonusData = _clientBonusEventsManager.GetPlayerBonusEventsProfile.TimeBonuses.Where(o => o.BonusType == (int)timeBonusType).FirstOrDefault();
            Debug.Log(timeBonusType);
            if (bonusData.Spins > 0)
            {
                _clientBonusEventsManager.ChangeTimeBonusReward(timeBonusType);
            }
            else
            {
                Buy();
            }
        }
        _spin = false;
    }

    public void PickUp()
    {
        Debug.Log("PickUp");
        Hide();
    }

    public void ChnageReward()
    {
    }

    /// <summary>
    /// Returns true after sending a purchase request when the inventory check passes. Otherwise it
    /// shows a no-resources dialog and returns false, and the out value names the currency that was
    /// short.
    /// </summary>
    public bool Buy()
    {
        byte typeStoreNoCoins;
        var _player = _services.GetService<IPlayer>();
        IPlayerProfile _profile = _services.GetService<IClientManager>().GetPlayerProfile(_player.NetId);
        if (_profile.Inventory.СheckForCoins(randomBonusPatternDescription.SlotPrice, out typeStoreNoCoins))
        {
            // Each price entry is shown as a negative resource notification, so an amount of 50
            // appears as -50.
            foreach (var item in randomBonusPatternDescription.SlotPrice)
            {
                CurrencyResource resourceCoins = new CurrencyResource(item.x, item.y * -1);
                NotificationManager.Instance.ShowResources(resourceCoins);
            }
            // The bonus manager is told about the bought spin, and the purchase goes to the server
            // with the bonus type number and the pattern's unique id.
            _clientBonusEventsManager.ChangeTimeBonusRewardBuy(timeBonusType);
            _clientTransmitter.BuyItem(_player.NetId, (int)timeBonusType, randomBonusPatternDescription.uniqueId, GameResourceTypes.SpinSlotMachine, -1, -1);
            return true;
        }
        else
        {
            // The dialog callback opens the shop for the currency the check reported as short. In
            // the likes case it opens shares only when GetItemLikes returns something other than
            // -1; otherwise it shows a likes-specific dialog whose callback does nothing.
            DialogBoxModel.ShowDialog(LocalizationManager.GetTranslation("DialogBoxNoResources/Title"), LocalizationManager.GetTranslation("DialogBoxNoResources/Content"), "",
                DialogBoxModel.Buttons.OK | DialogBoxModel.Buttons.Cancel, null, () =>
                {
                    var hallModel = Model<HallModel>();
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
                            var likes = _services.GetService<ISharesManager>().GetItemLikes();
                            if (likes != -1)
                            {
                                hallModel.InitShares(likes);
                            }
                            else
                            {
                                DialogBoxModel.ShowDialog(LocalizationManager.GetTranslation("DialogBoxNoResources/Title"), LocalizationManager.GetTranslation("DialogBoxNoResources/Content_Likes"), "",
                                         DialogBoxModel.Buttons.OK | DialogBoxModel.Buttons.Cancel, null, () =>
                                         {
                                         }
                                            , null);
                            }
                            break;
                    }
                }
                , null);
        }
        return false;
    }
}
