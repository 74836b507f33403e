using UnityEngine;

namespace Game
{
    /// <summary>
    /// Walking: speed, walk and wait times as random ranges (x to y), and the ids of the paths
    /// the bot may be put on.
    /// </summary>
    [CreateAssetMenu(menuName = "Custom/Bots/MovementSettings", fileName = "BotMovementSettings_")]
    public class BotMovementSettings : ScriptableObject
    {
        public Vector2 Speed;
        public Vector2 WalkDuration;
        public Vector2 WaitDuration;
        public int[] Path;
    }
}
