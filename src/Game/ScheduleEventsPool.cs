/*
 * Asset that indexes its event data by uniqueId when enabled, so that ScheduleManager can resolve
 * a schedule entry's EventDataId.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    [CreateAssetMenu(menuName = "Custom/Schedule/ScheduleEventsPool", fileName = "ScheduleEventsPool_")]
    public class ScheduleEventsPool : ScriptableObject
    {
        [SerializeField] private ScheduleEventData[] _scheduleEvents;

        private Dictionary<int, ScheduleEventData> _scheduleEventsDict;

        public Dictionary<int, ScheduleEventData> ScheduleEventsDict => _scheduleEventsDict;
        
        private void OnEnable()
        {
            _scheduleEventsDict = new Dictionary<int, ScheduleEventData>();
            for (int i = 0; i < _scheduleEvents.Length; i++)
            {
                // Dictionary.Add throws on a repeated uniqueId, and a null array entry throws, so
                // each event must be present and unique.
                _scheduleEventsDict.Add(_scheduleEvents[i].uniqueId, _scheduleEvents[i]);
            }
        }
    }
}
