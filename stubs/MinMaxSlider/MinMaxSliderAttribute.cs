// Stand-in for the MinMaxSlider inspector attribute (an editor helper): it only marks a Vector2 field as
// a range between min and max in the inspector, which does not exist here.
using UnityEngine;

public sealed class MinMaxSliderAttribute : PropertyAttribute
{
    public MinMaxSliderAttribute(float min, float max)
    {
    }
}
