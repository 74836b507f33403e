// Stand-in for the PlayerPrefsX community helper: a Vector2 kept in PlayerPrefs under one key.
using System.Globalization;
using UnityEngine;

public static class PlayerPrefsX
{
    public static void SetVector2(string key, Vector2 value)
    {
        PlayerPrefs.SetString(key, value.x.ToString(CultureInfo.InvariantCulture) + ";" + value.y.ToString(CultureInfo.InvariantCulture));
    }

    public static Vector2 GetVector2(string key)
    {
        string[] parts = PlayerPrefs.GetString(key, "").Split(';');
        if (parts.Length != 2)
            return Vector2.zero;
        return new Vector2(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture));
    }
}
