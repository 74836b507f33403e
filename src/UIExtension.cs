/*
 * Converts screen points into positions relative to a UI object's pivot, optionally undoing a
 * holder's scale, and measures the distance between anchored positions.
 */
using UnityEngine;

public static class UIExtension
{
    public static Vector2 ScreenToAnchoredPoint(Vector2 screenPoint, RectTransform uiObject)
    {
        // On a 1920x1080 screen with pivot (0.5, 0.5), the point (960, 540) maps to (0, 0).
        return new Vector2(screenPoint.x - (Screen.width * uiObject.pivot.x), screenPoint.y - (Screen.height * uiObject.pivot.y));
    }
    public static Vector2 ScreenToAnchoredPoint(Vector2 screenPoint, RectTransform uiObject, Transform uiObjectHolder)
    {
        Vector2 point = ScreenToAnchoredPoint(screenPoint, uiObject);
        // A holder scale of 2 halves the point, and a zero scale gives infinite components.
        point.Scale(new Vector2(1f / uiObjectHolder.localScale.x, 1f / uiObjectHolder.localScale.y));
        return point;
    }
    
    public static float GetDistance(this RectTransform target, RectTransform value)
    {
        return (target.anchoredPosition - value.anchoredPosition).magnitude;
    }
    
}
