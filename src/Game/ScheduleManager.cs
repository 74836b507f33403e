/*
 * Runs a daily event schedule with Unity coroutines. Init builds the handler map and rebuilds the
 * schedule. Each rebuild stops every coroutine on this object, starts one delayed timer for each
 * schedule entry whose time today is still ahead, and starts a timer that rebuilds again at the
 * next local midnight. Reloading the schedule asset also triggers a rebuild through the assets
 * manager listener. Other code can add one-off timers, which get ids, and cancel them by id or by
 * tag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class ScheduleManager : MonoBehaviour, IScheduleManager, IInitalizable
    {
        /// <summary>
        /// Bookkeeping for one pending timer; Process is set to null once dropped, so a second drop
        /// does nothing.
        /// </summary>
        private class ScheduleEventTimer
        {
            public int Id;
            public Coroutine Process;
            public string Tag;

            public ScheduleEventTimer(int id, Coroutine process, string tag)
            {
                Id = id;
                Process = process;
                Tag = tag;
            }
        }

        [SerializeField] private ScheduleData _scheduleData;
        [SerializeField] private ScheduleEventsPool _scheduleEventsPool;
        
        private IServices _services;
        private ILoadableAssetsManager _loadableAssetsManager;
        
        private List<ScheduleEventTimer> _scheduleEventTimers;
        private Dictionary<ScheduleEventTypes, Action<ScheduleEventData>> _scheduleEventActions;

        private ScheduleActions _scheduleActions;
        
        void IInitalizable.Init(IServices services)
        {
            _services = services;
            
            _loadableAssetsManager = _services.GetService<ILoadableAssetsManager>();
            _loadableAssetsManager.AddListener(_scheduleData.uniqueId, x =>
            {
                RebuildSchedule();
            });
         
            _scheduleActions = new ScheduleActions();
            ((IInitalizable)_scheduleActions).Init(services);
            
            _scheduleEventTimers = new List<ScheduleEventTimer>();
            // Only SpawnBot and SpawnBots have handlers; an entry of another type makes
            // RebuildSchedule's dictionary lookup throw KeyNotFoundException.
            _scheduleEventActions = new Dictionary<ScheduleEventTypes, Action<ScheduleEventData>>()
            {
                {ScheduleEventTypes.SpawnBot, _scheduleActions.SummonBot},
                {ScheduleEventTypes.SpawnBots, _scheduleActions.SummonBots},
            };
            // Must follow the handler map and timer list setup, since rebuilding reads both.
            RebuildSchedule();
        }

        /// <summary>
        /// Returns -1 without scheduling when executionTime is not in the future.
        /// </summary>
        int IScheduleManager.AddActionToSchedule(Action<ScheduleEventData> action, ScheduleEventData actionData, string timerTag, DateTime executionTime)
        {
            return AddScheduleTimer(action, actionData, executionTime, timerTag);
        }
        
        /// <summary>
        /// Stops the timer but keeps its entry in the list, so ids handed out later still count it.
        /// </summary>
        void IScheduleManager.DropScheduleAction(int actionId)
        {
            for (int i = 0; i < _scheduleEventTimers.Count; i++)
            {
                var timer = _scheduleEventTimers[i];
                if (timer.Id == actionId && timer.Process != null)
                {
                    StopCoroutine(timer.Process);
                    timer.Process = null;
                }
            }
        }
        
        void IScheduleManager.DropAllByTag(string timerTag)
        {
            for (int i = 0; i < _scheduleEventTimers.Count; i++)
            {
                var timer = _scheduleEventTimers[i];
                if (timer.Tag == timerTag && timer.Process != null)
                {
                    StopCoroutine(timer.Process);
                    timer.Process = null;
                }
            }
        }
        
        void IScheduleManager.RebuildSchedule()
        {
            RebuildSchedule();
        }
        
        private IEnumerator ActionTimer(Action<ScheduleEventData> action, ScheduleEventData actionData, float delay)
        {
            yield return new WaitForSeconds(delay);
            action.Invoke(actionData);
        }
        
        private IEnumerator ActionTimer(Action action, float delay)
        {
            yield return new WaitForSeconds(delay);
            action.Invoke();
        }

        private int AddScheduleTimer(Action<ScheduleEventData> action, ScheduleEventData actionData, DateTime executionTime, string timerTag)
        {
            var delay = DateTimeToDelay(executionTime);
            // A time that has already passed today is skipped rather than run late; at 14:00 an
            // entry for 09:30 gives a negative delay, while one for 18:00 gives 14400 seconds.
            if(delay <= 0)
                return -1;
            // Ids run 1, 2, 3 in the order timers are added since the last rebuild cleared the
            // list.
            int id = _scheduleEventTimers.Count + 1;
            var coroutine = StartCoroutine(ActionTimer(action, actionData, delay));
            var scheduleTimer = new ScheduleEventTimer(id, coroutine, timerTag);
            _scheduleEventTimers.Add(scheduleTimer);
            return id;
        }
        
        private void RebuildSchedule()
        {
            // Also stops the pending midnight rebuild and any one-off timers added from outside,
            // so only one rebuild timer stays pending.
            StopAllCoroutines();
            
            for (int i = 0; i < _scheduleEventTimers.Count; i++)
            {
                var timer = _scheduleEventTimers[i];
                if (timer.Process != null)
                    StopCoroutine(timer.Process);
            }
            
            _scheduleEventTimers.Clear();
            int idx2 = _scheduleData.ScheduleEvents.Length;
            // Walks entries from last to first, so the last entry that is still ahead receives id
            // 1.
            while(--idx2>-1)
            {
                var se = _scheduleData.ScheduleEvents[idx2];
                var time = GetActionTime(se.Hours, se.Minutes);

                if (_scheduleEventsPool.ScheduleEventsDict.TryGetValue(se.EventDataId, out var scheduleEventData))
                {
                    AddScheduleTimer(_scheduleEventActions[scheduleEventData.ScheduleEventType], scheduleEventData, time, scheduleEventData.EventTag);
                }
            }

            // Uses local time; at 23:00:00.5 the delay truncates to 3600 seconds.
            var idleDelay = (DateTime.Today.AddDays(1) - DateTime.Now);
            var rebuildTimer = ActionTimer(RebuildSchedule, (int) idleDelay.TotalSeconds);
            StartCoroutine(rebuildTimer);
            Debug.Log($"Schedule rebuilded, events count::{_scheduleEventTimers.Count}");
        }

        private void OnDisable()
        {
            // The null check covers a disable that happens before Init ran.
            _loadableAssetsManager?.RemoveListener(_scheduleData.uniqueId);
        }

        private DateTime GetActionTime(int hours, int minutes)
        {
            // 25 hours becomes 1 and 75 minutes becomes 15, but a negative value stays negative
            // and the DateTime constructor throws ArgumentOutOfRangeException.
            return new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, hours%24, minutes%60, 0);
        }
        
        private float DateTimeToDelay(DateTime dateTime)
        {
            var delay = dateTime.Subtract(DateTime.Now);
            return (float) delay.TotalSeconds;
        }
    }
}
