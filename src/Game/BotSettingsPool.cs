using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Every bot's settings by id, so a client can set up a bot from the settings id the server
    /// sends.
    /// </summary>
    public class BotSettingsPool : MonoBehaviour, IBotSettingsPool
    {
        [SerializeField] private List<BotSettings> _botSettings;

        private Dictionary<int, BotSettings> _settingsById;

        void IBotSettingsPool.Init(IServices services)
        {
            // ToDictionary throws if two settings share an id.
            _settingsById = _botSettings.ToDictionary(x => x.UniqueId);
        }

        /// <summary>
        /// Null for an unknown id.
        /// </summary>
        BotSettings IBotSettingsPool.GetBotSettingsById(int id)
        {
            _settingsById.TryGetValue(id, out var settings);
            return settings;
        }
    }
}
