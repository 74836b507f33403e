/*
 * Bound data for a give-smile challenge box: an item list, term, participant and coin counts, and
 * currency icon and color. Show and Hide update ShowHide before calling the matching method on the
 * view ViewManager holds for this model type, so the flag and the view change together.
 */
using UnityEngine;
using EVLAVIK;

public class ChallegeGiveSmileBoxModel : DictionaryModel, Game.IChallengeBoxModel
{
    public ListModel Items { get { return GetProperty<ListModel>("Items"); } set { SetProperty("Items", value); } }

    public string Term { get { return GetProperty<string>("Term"); } set { SetProperty("Term", value); } }
    public int CountUser { get { return GetProperty<int>("CountUser"); } set { SetProperty("CountUser", value); } }
    public int CountCoins { get { return GetProperty<int>("CountCoins"); } set { SetProperty("CountCoins", value); } }

    public string IconCurrency { get { return GetProperty<string>("IconCurrency"); } set { SetProperty("IconCurrency", value); } }
    public string ColorCurrency { get { return GetProperty<string>("ColorCurrency"); } set { SetProperty("ColorCurrency", value); } }


    public bool ShowHide { get { return GetProperty<bool>("ShowHide"); } set { SetProperty("ShowHide", value); } }

    public void Hide()
    {
        ShowHide = false;
        Singleton<ViewManager>.Instance.GetView<ChallegeGiveSmileBoxModel>().Hide();
    }

    public void Show()
    {
        ShowHide = true;
        Singleton<ViewManager>.Instance.GetView<ChallegeGiveSmileBoxModel>().Show();
    }
}
