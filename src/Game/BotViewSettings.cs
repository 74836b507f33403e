using UnityEngine;

namespace Game
{
    /// <summary>
    /// How a bot is drawn: offsets of its view parts, name colour, counter icon, selection sprite
    /// and range circle.
    /// </summary>
    [CreateAssetMenu(menuName = "Custom/Bots/ViewSettings", fileName = "BotViewSettings_")]
    public class BotViewSettings : ScriptableObject
    {
        public Vector3 TopInfoShift;
        public bool HideTopData;
        public EmojiItem EmojiCounter;
        public Color NameColor;
        public string SelectionObject;
        public Vector3 SelectionObjectOffset;
        public bool ShowRadius;
        public Vector3 LegsPivotShift;
        public Vector3 ViewShift;
        public Vector3 SmilePivotPos;
    }
}
