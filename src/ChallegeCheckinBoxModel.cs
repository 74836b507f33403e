/*
 * Bound data for a check-in challenge box: Items holds the entries, alongside name, term,
 * participant and coin counts, and currency styling. Show and Hide set the ShowHide flag first and
 * then show or hide the view ViewManager holds for this model type, which keeps the bound flag and
 * the view in step.
 */
using UnityEngine;
using EVLAVIK;

public class ChallegeCheckinBoxModel : DictionaryModel, Game.IChallengeBoxModel
{
    public ListModel Items { get { return GetProperty<ListModel>("Items"); } set { SetProperty("Items", value); } }

    public string Name { get { return GetProperty<string>("Name"); } set { SetProperty("Name", value); } }
    public string Term { get { return GetProperty<string>("Term"); } set { SetProperty("Term", value); } }
    public int CountUser { get { return GetProperty<int>("CountUser"); } set { SetProperty("CountUser", value); } }
    public int CountCoins { get { return GetProperty<int>("CountCoins"); } set { SetProperty("CountCoins", value); } }

    public string IconCurrency { get { return GetProperty<string>("IconCurrency"); } set { SetProperty("IconCurrency", value); } }
    public string ColorCurrency { get { return GetProperty<string>("ColorCurrency"); } set { SetProperty("ColorCurrency", value); } }


    public bool ShowHide { get { return GetProperty<bool>("ShowHide"); } set { SetProperty("ShowHide", value); } }

    public void Hide()
    {
        ShowHide = false;
        Singleton<ViewManager>.Instance.GetView<ChallegeCheckinBoxModel>().Hide();
    }

    public void Show()
    {
        ShowHide = true;
        Singleton<ViewManager>.Instance.GetView<ChallegeCheckinBoxModel>().Show();
    }


}
