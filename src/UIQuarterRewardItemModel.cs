/*
 * Backs one hourly reward card. PickUp claims the bonus, reports the Hour bonus's chain id and
 * position to analytics, and has QuarterBonusBoxModel play the pick-up animation. ChnageReward
 * fills the shared SlotMachineBoxModel the same way the daily card does, but passes this card's
 * timeBonusType. QuarterTimerStarting counts down once per second into Timer. When the countdown
 * ends, it checks the Hour bonus times and either shows the pick button or starts a new countdown.
 * SetTimer and UpdateTimer only format a time into Timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Game;
using UnityEngine;
using UnityEngine.UI;
using EVLAVIK;

public class UIQuarterRewardItemModel : DictionaryModel
{
    private IServices _services;
    private IClientTransmitter _clientTransmitter;
    private IClientBonusEventsManager _clientBonusEventsManager;
    private ICurrencyManager _currencyManager;
    public RandomBonus randomBonus;
    public TimeBonusTypes timeBonusType;
    /// <summary>
    /// Holds the runner returned by CoroutineRunner.RunCoroutine when QuarterTimerStarting restarts
    /// itself.
    /// </summary>
    private CoroutineRunner _objTimerCoroutine;
    private Coroutine _timerCoroutine;

    public UIQuarterRewardItemModel()
    {
        // Both constructors set the same 356 by 554 card size.
        Size = new Vector2(356, 554);
    }

    public UIQuarterRewardItemModel(IServices services)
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

    public bool ShowButtonPick
    {
        get => GetProperty<bool>();
        set => SetProperty(value);
    }

    public bool CurrentDay
    {
        get => GetProperty<bool>();
        set => SetProperty(value);
    }

    public bool ShowWait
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

    public string Timer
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
        // Reads the Hour entry after TakeBonus, so the reported chain id and position reflect the
        // claim.
        var countQuarter = this._clientBonusEventsManager.GetPlayerBonusEventsProfile.TimeBonuses.Where(o =>
            o.BonusType == (int)TimeBonusTypes.Hour).FirstOrDefault();
        _services.GetService<IGameAnalytics>().Action("take_reward_hourly_bonus",
            new Dictionary<string, object>()
            {
                {"id_chain", countQuarter.BonusChainId},
                {"id_card", countQuarter.Position}
            });
        // The prefab path is set before the flag that triggers the animation.
        Singleton<ModelManager>.Instance.GetModel<QuarterBonusBoxModel>().PrefabAnimationPickUpReward = ContentPathPrefabs;
        Singleton<ModelManager>.Instance.GetModel<QuarterBonusBoxModel>().ShowAnimationPickUpReward = true;
    }

    public void ChnageReward()
    {
        var clientBonusEvents = _services.GetService<IClientManager>().GetClientSettings.BonusEventsSettings;
        var numRand = _clientBonusEventsManager.GetNextBonusSlotMachineId(timeBonusType);
        // A zero id opens no slot machine.
        if (numRand != 0)
        {
            var slotMachine = Singleton<ModelManager>.Instance.GetModel<SlotMachineBoxModel>();
            var randomBonusPatternDescription = clientBonusEvents.RandomBonusCollection.Descriptions[numRand];

            slotMachine.numBonus = this.randomBonus.BonusIndex;
            // Uses this card's timeBonusType, where the daily card uses a fixed Daily value.
            slotMachine.timeBonusType = timeBonusType;
            slotMachine.randomBonusPatternDescription = randomBonusPatternDescription;
            slotMachine.InteractableButtonSpin = true;
            slotMachine.isRandom = false;
            if (slotMachine.Items != null)
            {
                slotMachine.Items.Clear();
            }

            var count = 0;
            var stringCuret = "";
            // Same format as the daily card: a colored amount plus a sprite tag for each price,
            // with commas only between entries.
            foreach (var price in randomBonusPatternDescription.SlotPrice)
            {
                var currencyDef = _currencyManager.GetCurrency((CurrencyTypes)
                    (byte)_currencyManager.GetCurrencyTypes(price.x));
                stringCuret +=
                    $"<color=#{UtilityUI.ColorToHex(currencyDef.TextColor)}>{price.y}</color><sprite=\"{currencyDef.TextTagName}\" index=0>";
                count++;
                if (count != randomBonusPatternDescription.SlotPrice.Length)
                {
                    stringCuret += ",";
                }
            }

            slotMachine.PriceSpin = stringCuret;
            var countSpins = this._clientBonusEventsManager.GetPlayerBonusEventsProfile.TimeBonuses.Where(
                o => o.BonusType == (int)timeBonusType).FirstOrDefault();
            slotMachine.CountFreeSpeen = countSpins.Spins.ToString();
            // Any free spins left make the price read "FREE".
            if (countSpins.Spins > 0)
            {
                slotMachine.PriceSpin = "FREE";
            }
            var items = clientBonusEvents.RandomBonusCollection.Descriptions[numRand].RewardResourceWeights;

            // Each reward weight becomes one reel cell with a common background and its own
            // content prefab.
            slotMachine.Items = new ListModel();
            for (var i = 0; i < items.Count; i++)
            {
                var uiItemModel = new UISlotMachineItemModel();
                uiItemModel.ImagePathBg = "Textures/UI/SlotMachine/block_usual_reward";
                uiItemModel.ContentPathPrefabs = items[i].PathPrefabsContent;
                slotMachine.Items.Add(uiItemModel);
            }

            Singleton<ViewManager>.Instance.ShowView<SlotMachineBoxModel>();
            slotMachine.InitInfiniteScroll();
        }
    }

    /// <summary>
    /// Writes the display once and does not start a countdown.
    /// </summary>
    public void SetTimer(int seconds)
    {
        UpdateTimer(seconds);
    }

    /// <summary>
    /// Counts from duration down to 1, writing each value to the model and waiting one second. A
    /// duration of 3 shows 00:03, 00:02 and 00:01, and a duration of 0 or less skips the loop. The
    /// model argument must be a UIQuarterRewardItemModel because of the cast.
    /// </summary>
    IEnumerator QuarterTimerStarting(int duration, Model model)
    {
        UIQuarterRewardItemModel modelReward = (UIQuarterRewardItemModel) model;
        var delaySec = new WaitForSeconds(1f);
        for (int counter = duration; counter > 0; counter--)
        {
            modelReward.UpdateTimer(counter);
            yield return delaySec;
        }

        if (_timerCoroutine != null)
            _objTimerCoroutine.StopCoroutine(_timerCoroutine);

        // Re-reads both waits after the countdown rather than relying on the counted value.
        var time1 = _services.GetService<IClientBonusEventsManager>().TimeToTakeBonus(TimeBonusTypes.Hour);
        var time2 = _services.GetService<IClientBonusEventsManager>().TimeToNextLink(TimeBonusTypes.Hour);
        var time3 = _services.GetService<IClientBonusEventsManager>().GetTimeToNextChain(TimeBonusTypes.Hour);

        // With no wait left to take the bonus, the pick button replaces the waiting state.
        if (time1 == 0)
        {
            ShowButtonPick = true;
            ShowWait = false;
        }

        // A new countdown starts for the take wait if one remains, otherwise for the next-link
        // wait; if both are 0 or less, no countdown follows.
        if (time1 > 0)
        {
            _objTimerCoroutine =
                CoroutineRunner.RunCoroutine(
                    QuarterTimerStarting(_services.GetService<IClientBonusEventsManager>()
                        .TimeToTakeBonus(TimeBonusTypes.Hour), this));
        }
        else if (time2 > 0)
        {
            _objTimerCoroutine =
                CoroutineRunner.RunCoroutine(
                    QuarterTimerStarting(
                        _services.GetService<IClientBonusEventsManager>().TimeToNextLink(TimeBonusTypes.Hour),
                        this));
        }
    }

    /// <summary>
    /// Splits the seconds into whole minutes and the remainder, so 125 gives "02:05"; "00" pads to
    /// two digits but allows more, so 6000 gives "100:00".
    /// </summary>
    public void UpdateTimer(float time)
    {
        int minutes = Mathf.FloorToInt(time / 60);
        int seconds = Mathf.FloorToInt(time - minutes * 60);
        Timer = string.Format("{0:00}:{1:00}", minutes, seconds);
    }
    
}
