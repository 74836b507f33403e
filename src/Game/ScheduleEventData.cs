/*
 * Base for scheduled event assets: the type selects ScheduleManager's handler, and the tag groups
 * timers for DropAllByTag.
 */
using UnityEngine;

namespace Game
{
    public abstract class ScheduleEventData : UniqueObject
    {
        [SerializeField] private ScheduleEventTypes _scheduleEventType;
        [SerializeField] private string _eventTag;
        
        public ScheduleEventTypes ScheduleEventType => _scheduleEventType;
        public string EventTag => _eventTag;
    }
}
