/*
 * Bound data for a minute challenge box: an item list, term, coin amount and its icon. Show and
 * Hide set ShowHide and then call the same method on the view ViewManager holds for this model
 * type.
 */
using UnityEngine;
using EVLAVIK;

public class ChallegeMinuteBoxModel : DictionaryModel, Game.IChallengeBoxModel
{
    public ListModel Items { get { return GetProperty<ListModel>("Items"); } set { SetProperty("Items", value); } }

    public string Term { get { return GetProperty<string>("Term"); } set { SetProperty("Term", value); } }
    public int Coins { get { return GetProperty<int>("Coins"); } set { SetProperty("Coins", value); } }
    public string IconCoins { get { return GetProperty<string>("IconCoins"); } set { SetProperty("IconCoins", value); } }

    public bool ShowHide { get { return GetProperty<bool>("ShowHide"); } set { SetProperty("ShowHide", value); } }

    public void Hide()
    {
        ShowHide = false;
        Singleton<ViewManager>.Instance.GetView<ChallegeMinuteBoxModel>().Hide();
    }

    public void Show()
    {
        ShowHide = true;
        Singleton<ViewManager>.Instance.GetView<ChallegeMinuteBoxModel>().Show();
    }
}
