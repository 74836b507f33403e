/*
 * Backs the quarter bonus window with bindable currency amounts, a title, an item list, and flags
 * for the left menu and a reward pickup animation. Init stores the services, resolves the gameplay
 * UI controller and starts Items as an empty list. Init must run before Hide or GoToDaily, because
 * both use that controller. Each of them hides this view and then opens another screen: Hide shows
 * the start robot info, and GoToDaily shows the daily bonus box.
 */
using UnityEngine;
using EVLAVIK;

namespace Game
{
    public class QuarterBonusBoxModel : DictionaryModel
    {

        private IServices _services;
        private IUIGameplayController _uiGameplayController;

        public void Init(IServices services)
        {
            _services = services;
            _uiGameplayController = _services.GetService<IUIGameplayController>();
            Items = new ListModel();
        }
        public ListModel Items
        {
            get { return GetProperty<ListModel>("Items"); }
            set { SetProperty("Items", value); }
        }

        public void Hide()
        {
            Singleton<ViewManager>.Instance.HideView<QuarterBonusBoxModel>();
            _uiGameplayController.ShowStartRobotInfo();
        }

        public bool HideLeftMenu
        {
            get { return GetProperty<bool>("HideLeftMenu"); }
            set { SetProperty("HideLeftMenu", value); }
        }
        public void GoToDaily()
        {
            Singleton<ViewManager>.Instance.HideView<QuarterBonusBoxModel>();
            _uiGameplayController.ShowDailyBonusBox();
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
        public string Title
        {
            get { return GetProperty<string>("Title"); }
            set { SetProperty("Title", value); }
        }
        public string PrefabAnimationPickUpReward
        {
            get { return GetProperty<string>("PrefabAnimationPickUpReward"); }
            set { SetProperty("PrefabAnimationPickUpReward", value); }
        }
        public bool ShowAnimationPickUpReward
        {
            get { return GetProperty<bool>("ShowAnimationPickUpReward"); }
            set { SetProperty("ShowAnimationPickUpReward", value); }
        }
        
        /// <summary>
        /// Only clears ShowAnimationPickUpReward; PrefabAnimationPickUpReward keeps whatever value
        /// it was given.
        /// </summary>
        public void EndAnaimtionReward()
        {
            ShowAnimationPickUpReward = false;
        }
    }
}
