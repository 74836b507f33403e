/*
 * Actions are scheduled with their data, a string tag and a DateTime; adding one returns an int
 * id. The schedule is pruned by id or by tag and rebuilt on request. ScheduleEventTypes has two
 * members, SpawnBot and SpawnBots.
 */
using System;

namespace Game
{
    public enum ScheduleEventTypes
    {
        SpawnBot,
        SpawnBots
    }
    public interface IScheduleManager : IInitalizable
    {
        int AddActionToSchedule(Action<ScheduleEventData> action, ScheduleEventData actionData, string tag, DateTime executionTime);
        /// <summary>
        /// Takes the int returned by AddActionToSchedule, so callers must keep that id to drop a
        /// single entry.
        /// </summary>
        void DropScheduleAction(int actionId);
        void DropAllByTag(string tag);
        void RebuildSchedule();
    }
}
