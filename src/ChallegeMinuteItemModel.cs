/*
 * Bound data for one minute-challenge entry, holding just its icon.
 */
using UnityEngine;
using EVLAVIK;

public class ChallegeMinuteItemModel : DictionaryModel {

    public string Icon { get { return GetProperty<string>("Icon"); } set { SetProperty("Icon", value); } }
}
