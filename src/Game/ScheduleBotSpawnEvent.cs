/*
 * Schedule event data for spawning one bot with given settings at a fixed position.
 */
using UnityEngine;

namespace Game
{
    [CreateAssetMenu(menuName = "Custom/Schedule/BossEvent", fileName = "ScheduleBossEvent_")]
    public class ScheduleBotSpawnEvent : ScheduleEventData
    {
        public BotSettings Settings;
        public Vector2 Position;
    }
}
