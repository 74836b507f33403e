/*
 * Bound data for one check-in entry: its icon and whether it is done.
 */
using UnityEngine;
using EVLAVIK;

public class ChallegeCheckinItemModel : DictionaryModel {
    public string Icon { get { return GetProperty<string>("Icon"); } set { SetProperty("Icon", value); } }
    public bool IsDone { get { return GetProperty<bool>("IsDone"); } set { SetProperty("IsDone", value); } }
}
