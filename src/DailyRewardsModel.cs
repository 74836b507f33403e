/*
 * Holds the daily-rewards screen state for data binding: the reward list, countdown text, currency
 * amounts and animation flags. Init must run first, because it supplies the services used by the
 * navigation methods and creates the Items list. GoToQuarterBonus and Hide both go through the
 * view manager and hand off to another gameplay UI panel. GoToQuarterBonus opens the bonus box
 * before hiding this view, while Hide hides it first.
 */
using Game;
using UnityEngine;
using DG.Tweening;

public class DailyRewardsModel : EVLAVIK.DictionaryModel
{
    private IServices _services;

    public void Init(IServices services)
    {
        _services = services;
        Items = new EVLAVIK.ListModel();
    }
    public EVLAVIK.ListModel Items
    {
        get { return GetProperty<EVLAVIK.ListModel>(); }
        set { SetProperty(value); }
    }
    public string Timer
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }

    public string PrefabAnimationPickUpReward
    {
        get { return GetProperty<string>(); }
        set { SetProperty(value); }
    }

    public bool ShowAnimationPickUpReward
    {
        get { return GetProperty<bool>(); }
        set { SetProperty(value); }
    }
    public bool ShowTitlePickUp
    {
        get { return GetProperty<bool>(); }
        set { SetProperty(value); }
    }
    public bool HideLeftMenu
    {
        get { return GetProperty<bool>(); }
        set { SetProperty(value); }
    }
    public int StartIndex
    {
        get { return GetProperty<int>(); }
        set { SetProperty(value); }
    }
    public void GoToQuarterBonus()
    {
        _services.GetService<IUIGameplayController>().ShowQuarterBonusBox();
        EVLAVIK.Singleton<EVLAVIK.ViewManager>.Instance.HideView<DailyRewardsModel>();
    }
    public void EndAnaimtionReward()
    {
        ShowAnimationPickUpReward = false;
    }
    public void Hide()
    {
        EVLAVIK.Singleton<EVLAVIK.ViewManager>.Instance.HideView<DailyRewardsModel>();
        _services.GetService<IUIGameplayController>().ShowStartRobotInfo();
    }
    public void UpdateTimer(float time)
    {
        // Splits seconds into whole minutes and whole seconds, dropping fractions. For example,
        // 125.7 gives minutes 2 and seconds floor(5.7) = 5, so Timer reads "02:05". A value of
        // 6000 or more shows three-digit minutes ("100:00"), because {0:00} only sets a minimum
        // width.
        int minutes = Mathf.FloorToInt(time / 60F);
        int seconds = Mathf.FloorToInt(time - minutes * 60);
        Timer = string.Format("{0:00}:{1:00}", minutes, seconds);
    }
    public int CurrencyCrystals
    {
        get { return GetProperty<int>(); }
        set { SetProperty(value); }
    }

    public int CurrencyRubins
    {
        get { return GetProperty<int>(); }
        set { SetProperty(value); }
    }

    public int CurrencyGold
    {
        get { return GetProperty<int>(); }
        set { SetProperty(value); }
    }

}
