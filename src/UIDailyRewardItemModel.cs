/*
 * Backs one daily reward card. PickUp claims the bonus for timeBonusType and has DailyRewardsModel
 * play the pick-up animation with this card's prefab. It then reports the Daily bonus's chain id
 * and position to analytics. ChnageReward asks the bonus manager for the next slot-machine id.
 * When that id is non-zero, it fills the shared SlotMachineBoxModel with the pattern, a rich-text
 * spin price, the free-spin count and one reel item per reward weight, then shows the view and
 * starts its infinite scroll.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Game;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using EVLAVIK;

public class UIDailyRewardItemModel : DictionaryModel
{
    private IServices _services;
    private IClientTransmitter _clientTransmitter;
    private IClientBonusEventsManager _clientBonusEventsManager;
    private ICurrencyManager _currencyManager;

    /// <summary>
    /// Only its BonusIndex is read, and ChnageReward copies it to the slot machine's numBonus.
    /// </summary>
    public RandomBonus randomBonus;

    /// <summary>
    /// Selects which bonus TakeBonus claims, which slot-machine id is requested and whose spin
    /// count is shown.
    /// </summary>
    public TimeBonusTypes timeBonusType;

    public int index;

    public UIDailyRewardItemModel()
    {
        // Both constructors give the card the same 356 by 554 size.
        Size = new Vector2(356, 554);
    }

    public UIDailyRewardItemModel(IServices services)
    {
        Size = new Vector2(356, 554);
        _services = services;
        _clientTransmitter = _services.GetService<IClientTransmitter>();
        _clientBonusEventsManager = _services.GetService<IClientBonusEventsManager>();
        _currencyManager = _services.GetService<ICurrencyManager>();
    }

    public bool Complate2
    {
        get => GetProperty<bool>();
        set => SetProperty(value);
    }

    public bool CurrentDay
    {
        get => GetProperty<bool>();
        set => SetProperty(value);
    }

    public bool ShowSpinButton
    {
        get => GetProperty<bool>();
        set => SetProperty(value);
    }

    public Vector2 Size
    {
        get => GetProperty<Vector2>();
        set => SetProperty(value);
    }

    public string ContentPathPrefabs
    {
        get => GetProperty<string>();
        set => SetProperty(value);
    }

    public string ImagePathBg
    {
        get => GetProperty<string>();
        set => SetProperty(value);
    }

    public string NameDay
    {
        get => GetProperty<string>();
        set => SetProperty(value);
    }

    public void PickUp()
    {
        Debug.Log("PickUp");
        _clientBonusEventsManager.TakeBonus(timeBonusType);
        Singleton<ModelManager>.Instance.GetModel<DailyRewardsModel>().PrefabAnimationPickUpReward = ContentPathPrefabs;
        Singleton<ModelManager>.Instance.GetModel<DailyRewardsModel>().ShowAnimationPickUpReward = true;
        // Reads the Daily entry after TakeBonus has run, so analytics gets the chain id and
        // position as they stand after claiming.
        var thisDayBonus = this._clientBonusEventsManager.GetPlayerBonusEventsProfile.TimeBonuses.Where(o =>
            o.BonusType == (int)TimeBonusTypes.Daily).FirstOrDefault();
        _services.GetService<IGameAnalytics>().Action("take_reward_daily_bonus",
            new Dictionary<string, object>()
            {
                {"id_chain", thisDayBonus.BonusChainId},
                {"id_card", thisDayBonus.Position}
            });
    }

    public void ChnageReward()
    {
        var clientBonusEvents = _services.GetService<IClientManager>().GetClientSettings.BonusEventsSettings;
        var numRand = _clientBonusEventsManager.GetNextBonusSlotMachineId(timeBonusType);
        // A zero id means there is no slot machine to open, and the method does nothing.
        if (numRand != 0)
        {
            var slotMachine = Singleton<ModelManager>.Instance.GetModel<SlotMachineBoxModel>();
            // numRand is used directly as the index into Descriptions.
            var randomBonusPatternDescription = clientBonusEvents.RandomBonusCollection.Descriptions[numRand];
            // The user's position replaces the literal "[{0}]" in the footer translation; for
            // example, a position of 3 puts "3" where "[{0}]" stood.
            var positionUser = _clientBonusEventsManager.PositionByCollectedBonuses(timeBonusType);
            slotMachine.numBonus = this.randomBonus.BonusIndex;
            // The slot machine is given Daily here, not this card's timeBonusType field.
            slotMachine.timeBonusType = TimeBonusTypes.Daily;
            slotMachine.randomBonusPatternDescription = randomBonusPatternDescription;
            slotMachine.InteractableButtonSpin = true;
            slotMachine.isRandom = false;
            slotMachine.FooterTitle =
                LocalizationManager.GetTranslation("Slotmachine/titile_footer").Replace("[{0}]",
                    positionUser.ToString());

            var countCuret = 0;
            var stringCuret = "";
            // Each price has x as a currency id, mapped through GetCurrencyTypes to a currency
            // definition, and y as the amount. Each price is written as a colored amount followed
            // by a sprite tag. A comma goes between entries but not after the last, so two prices
            // give "A,B".
            foreach (var price in randomBonusPatternDescription.SlotPrice)
            {
                var currencyDef = _currencyManager.GetCurrency((CurrencyTypes)
                    (byte)_currencyManager.GetCurrencyTypes(price.x));
                stringCuret +=
                    $"<color=#{UtilityUI.ColorToHex(currencyDef.TextColor)}>{price.y}</color><sprite=\"{currencyDef.TextTagName}\" index=0>";
                countCuret++;
                if (countCuret != randomBonusPatternDescription.SlotPrice.Length)
                {
                    stringCuret += ",";
                }
            }

            slotMachine.PriceSpin = stringCuret;

            var countSpins = _clientBonusEventsManager.GetPlayerBonusEventsProfile.TimeBonuses.Where(
                o => o.BonusType == (int)timeBonusType).FirstOrDefault();

            // CountFreeSpeen shows the spin count; any spins above 0 replace the price text with
            // "FREE".
            slotMachine.CountFreeSpeen = countSpins.Spins.ToString();
            if (countSpins.Spins > 0)
            {
                slotMachine.PriceSpin = "FREE";
            }

            var items = clientBonusEvents.RandomBonusCollection.Descriptions[numRand].RewardResourceWeights;
            // The old list is cleared before a new ListModel replaces it.
            if (slotMachine.Items != null)
            {
                slotMachine.Items.Clear();
            }

            slotMachine.Items = new ListModel();
            // Builds one reel cell per reward weight; all cells share one background and differ
            // only by content prefab.
            for (var i = 0; i < items.Count; i++)
            {
                var uiItemModel = new UISlotMachineItemModel();
                uiItemModel.ImagePathBg = "Textures/UI/SlotMachine/block_usual_reward";
                uiItemModel.ContentPathPrefabs = items[i].PathPrefabsContent;
                slotMachine.Items.Add(uiItemModel);
            }

            Debug.Log("lotMachine.Items " + slotMachine.Items.Count);
            Singleton<ViewManager>.Instance.ShowView<SlotMachineBoxModel>();
            slotMachine.InitInfiniteScroll();
        }
    }
}
