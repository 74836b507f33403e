using UnityEngine;

/// <summary>
/// Text helpers for the UI's rich-text strings.
/// </summary>
public static class UtilityUI
{
    /// <summary>
    /// The colour as "RRGGBB" for a rich-text colour tag; alpha is left out.
    /// </summary>
    public static string ColorToHex(this Color32 color)
    {
        return color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
    }
}
