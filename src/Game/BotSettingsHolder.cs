using UnityEngine;

namespace Game
{
    /// <summary>
    /// Places a bot in the scene: BotsManager spawns one bot with these settings at this position.
    /// </summary>
    public class BotSettingsHolder : MonoBehaviour
    {
        [SerializeField] private BotSettings _settings;

        public BotSettings Settings => _settings;
    }
}
