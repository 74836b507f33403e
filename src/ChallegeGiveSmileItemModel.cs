/*
 * Bound data for one give-smile entry: a bot icon, an emoji icon and whether the entry is done.
 */
using UnityEngine;
using EVLAVIK;

public class ChallegeGiveSmileItemModel : DictionaryModel
{
    public string IconBot { get { return GetProperty<string>("IconBot"); } set { SetProperty("IconBot", value); } }
    public string IconEmoji { get { return GetProperty<string>("IconEmoji"); } set { SetProperty("IconEmoji", value); } }

    public bool IsDone { get { return GetProperty<bool>("IsDone"); } set { SetProperty("IsDone", value); } }
}
