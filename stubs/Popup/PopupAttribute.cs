// Stand-in for the Popup inspector attribute: marks a field edited through a list of choices.
using UnityEngine;

public class PopupAttribute : PropertyAttribute
{
    public PopupAttribute(params object[] list)
    {
    }
}
