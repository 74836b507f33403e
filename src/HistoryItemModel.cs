/*
 * Bindable model for one history entry, holding only its Text.
 */
using UnityEngine;
using EVLAVIK;

public class HistoryItemModel : DictionaryModel
{
    public string Text
    {
        get {return GetProperty<string>("Text");}
        set {SetProperty("Text", value);}
    }
}
