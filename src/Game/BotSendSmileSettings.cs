using UnityEngine;

namespace Game
{
    /// <summary>
    /// Emoji a bot sends at players within range, with a random delay between sends.
    /// </summary>
    [CreateAssetMenu(menuName = "Custom/Bots/SendSmileSettings", fileName = "BotSendSmileSettings_")]
    public class BotSendSmileSettings : ScriptableObject
    {
        public float SendSmileRange;
        public EmojiItem[] SendEmojies;
        public Vector2 SendSmileDelay;
        public Sounds SendSmileSfx;
        public Vector2 SendSfxMinMaxDistance;
    }
}
