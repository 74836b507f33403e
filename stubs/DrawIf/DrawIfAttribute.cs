// Stand-in for the DrawIf inspector attribute (an editor helper): it only hides or greys out a field in
// the inspector unless another field has a given value; there is no inspector here.
using UnityEngine;

public sealed class DrawIfAttribute : PropertyAttribute
{
    public enum DisablingType
    {
        DontDraw
    }

    public DrawIfAttribute(string comparedPropertyName, object comparedValue, DisablingType disablingType = DisablingType.DontDraw)
    {
    }
}
