using System;
using I2.Loc;
using UnityEngine;

/// <summary>
/// The language picker: switching the language tells the screens that build text themselves.
/// </summary>
public class UISetLanguageDropdown : MonoBehaviour
{
    public static event Action OnChnageLanguage;

    /// <summary>
    /// Called by the dropdown with the chosen language.
    /// </summary>
    public void SetLanguage(string language)
    {
        LocalizationManager.CurrentLanguage = language;
        OnChnageLanguage?.Invoke();
    }
}
