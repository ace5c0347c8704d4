/*
 * Runs sequences of Func<bool> steps. On each Update every schedule calls its current step, and a
 * step that returns true moves the schedule to the next one. A schedule is dropped once it has
 * passed its last step or once RemoveTask has nulled its callbacks. Adding a task during a tick is
 * refused, and clearing during a tick is deferred until the tick ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SYDENOR
{
    public class Scheduler : SGlobalSingleton<Scheduler>
    {
        public class Schedule
        {
            public string _key;
            public Func<bool>[] _callback;
            public int _currentFuncIndex;

            /// <summary>
            /// Returns true when finished. Example with steps [a, b]: tick 1, a returns true and
            /// the index becomes 1; tick 2, b returns false; tick 3, b returns true and the index
            /// becomes 2; tick 4 reports finished.
            /// </summary>
            public bool Update()
            {
                if (_callback != null)
                {
                    if (_currentFuncIndex >= _callback.Length)
                        return true;

                    if (_callback[_currentFuncIndex]())
                    {
                        _currentFuncIndex++;
                    }
                    return false;
                }
                return true;
            }
        }

        private List<Schedule> _executeList = new List<Schedule>();
        private bool _lockFlag = false;
        private bool _willClearTask = false;

        public void AddSequenceTask(string key, params Func<bool>[] funcs)
        {
            // A step that calls AddSequenceTask during a tick is rejected with an error.
            if (_lockFlag)
            {
                SLog.Error("执行过程中不能添加新任务");
                return;
            }

            Schedule schedule = new Schedule();
            schedule._key = key;
            schedule._callback = funcs;
            // With no funcs the array is empty, and the schedule finishes on its first tick.
            schedule._currentFuncIndex = 0;
            _executeList.Add(schedule);
        }

        public void RemoveTask(string key)
        {
            // Dropping the callbacks ends the schedule on its next Update, so this is safe during
            // a tick too.
            for (int i = 0; i < _executeList.Count; i++)
            {
                // Every schedule with a matching key is stopped.
                if (_executeList[i]._key == key)
                {
                    _executeList[i]._callback = null;
                }
            }
        }

        public void ClearTask()
        {
            // Called during a tick, the clear waits until all schedules in that tick have run.
            if (_lockFlag)
            {
                _willClearTask = true;
                return;
            }
            _executeList.Clear();
        }

        private void Update()
        {
            _lockFlag = true;

            // Runs backwards so RemoveAt doesn't skip entries; the newest schedules step first.
            for (int i = _executeList.Count-1; i >= 0; i--)
            {
                if (_executeList[i].Update())
                {
                    _executeList.RemoveAt(i);
                }
            }

            _lockFlag = false;

            if (_willClearTask)
            {
                _willClearTask = false;
                _executeList.Clear();
            }
        }
    }
}
