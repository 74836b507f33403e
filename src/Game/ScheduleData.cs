/*
 * Asset listing daily schedule entries, each pointing at event data by id with a local time of day
 * that ScheduleManager reduces modulo 24 hours and 60 minutes.
 */
using System;
using UnityEngine;

namespace Game
{
    [CreateAssetMenu(menuName = "Custom/ScheduleData", fileName = "ScheduleData_")]
    public class ScheduleData : UniqueObject
    {
        [Serializable]
        public class ScheduleEvent
        {
            [Unique("Schedule data", typeof(ScheduleEventData), 50)] public int EventDataId;
            public int Hours;
            public int Minutes;
        }

        [SerializeField] private ScheduleEvent[] _scheduleEvents;

        public ScheduleEvent[] ScheduleEvents => _scheduleEvents;
    }
}
