/*
 * Event handlers that ScheduleManager maps by type; each casts the event data to its concrete
 * type, ignores any other type, and has the bots manager prepare bots. Init must run first.
 */
using UnityEngine;

namespace Game
{
    public class ScheduleActions : IInitalizable
    {
        private IServices _services;
        
        void IInitalizable.Init(IServices services)
        {
            _services = services;
        }
        
        public void SummonBot(ScheduleEventData data)
        {
            var botSettings = data as ScheduleBotSpawnEvent;
            if (botSettings != null)
            {
                _services.GetService<IBotsManager>().PrepareBot(botSettings.Settings, botSettings.Position);
            }
        }
        
        public void SummonBots(ScheduleEventData data)
        {
	        var botSettings = data as ScheduleBotsSpawnEvent;
	        if (botSettings != null)
	        {
		        for (int i = 0; i < botSettings.Settings.Length; i++)
		        {
			        // Each bot gets its own offset within ±Scatter on each axis; Position (10, 5)
			        // with Scatter (2, 0) puts every bot at y 5 and x between 8 and 12.
			        Vector2 position = botSettings.Position + new Vector2(
				        Random.Range(-botSettings.Scatter.x, botSettings.Scatter.x),
				        Random.Range(-botSettings.Scatter.y, botSettings.Scatter.y));
			        _services.GetService<IBotsManager>().PrepareBot(botSettings.Settings[i], position);
		        }
	        }
        }
    }
}
