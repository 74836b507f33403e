using System;
using System.Collections.Generic;
using System.Globalization;

public static class GameExtensions
{
    /// <summary>
    /// Runs the action for each element; a null collection runs nothing.
    /// </summary>
    public static void SafetyForEach<T>(this IEnumerable<T> collection, Action<T> action)
    {
        if (collection == null)
        {
            return;
        }
        foreach (var item in collection)
        {
            action(item);
        }
    }

    public static string GetDigits(this int value)
    {
        return value.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Seconds as minutes and seconds: 90 gives "01:30".
    /// </summary>
    public static string GetTimeMinSec(this float seconds)
    {
        var total = (int)seconds;
        return $"{total / 60:00}:{total % 60:00}";
    }
}
