/*
 * Schedule event data that spawns one bot per settings entry, scattered around a shared position.
 */
using UnityEngine;

namespace Game
{
    [CreateAssetMenu(menuName = "Custom/Schedule/BotsSpawn", fileName = "ScheduleBotsSpawnEvent_")]
    public class ScheduleBotsSpawnEvent : ScheduleEventData
    {
        public BotSettings[] Settings;
        public Vector2 Position;
        public Vector2 Scatter;
    }
}
