using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Health as a random range (x to y - 1) and the emoji that hurt the bot, each with its damage.
    /// </summary>
    [CreateAssetMenu(menuName = "Custom/Bots/DamageSettings", fileName = "BotDamageSettings_")]
    public class BotDamageSettings : ScriptableObject
    {
        [Serializable]
        public class DamageEmoji
        {
            public EmojiItem Emoji;
            public int Damage;
        }

        public Vector2Int Health;
        public List<DamageEmoji> DamageEmojies;
        public float DestroyDelay;
        public Sounds DamageSfx;
        public Vector2 DamageSfxMinMaxDistances;
        public Sounds DefeatSfx;
        public Vector2 DefeatSfxMinMaxDistances;
    }
}
