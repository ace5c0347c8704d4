/*
 * Fires after a random interval drawn between a start and an end value, then draws a new one; the
 * caller polls OverTime, which adds the time elapsed since the previous call. Setting a range only
 * marks the interval as undrawn (-1), so the draw happens on the next OverTime.
 */
using UnityEngine;

namespace SYDENOR
{
    /// <summary>
    /// timer with random interval
    /// </summary>
    public class SRandTimer
    {
        private bool _pauseFlag = false;

        public bool pause
        {
            get => _pauseFlag;
            set
            {
                // Unpausing resets the delta baseline, so the paused span is not counted.
                if (_pauseFlag && !value)
                {
                    _prevTime = Time.time;
                }
                _pauseFlag = value;
            }
        }

        private float _start;
        private float _end;
        private float _interval = -1;
        protected float _prevTime = -1.0f;
        float currentTime;

        public SRandTimer()
        {
        }

        public SRandTimer(float start, float end)
        {
            _start = start;
            _end = end;
            _interval = -1;
        }

        public void Restart()
        {
            currentTime = 0f;
            // Sets the baseline for DeltaTime, so time before the restart is not counted.
            _prevTime = Time.time;
        }

        public void SetIntervalRangeMinMax(float start, float end)
        {
            _start = start;
            _end = end;
            _interval = -1;
        }

        public void SetIntervalRange(float center, float delta)
        {
            // Covers center plus or minus delta, so center 2 and delta 0.5 give intervals from 1.5
            // to 2.5.
            _start = center - delta;
            _end = center + delta;
            _interval = -1;
        }

        public bool OverTime()
        {
            if (_pauseFlag)
                return false;

            if (_interval < 0f)
            {
                _interval = UnityEngine.Random.Range(_start, _end);
            }

            var dt = DeltaTime();
            currentTime += dt;
            var delta = currentTime - _interval;
            if (delta > 0)
            {
                // Any overshoot is dropped: with interval 2 and 2.3 seconds accumulated, it fires
                // and the next count starts at 0, not 0.3.
                currentTime = 0;
                _interval = UnityEngine.Random.Range(_start, _end);//re-init
                return true;
            }

            return false;
        }

        public virtual float DeltaTime()
        {
            var deltaPrevTime = Time.time - _prevTime;
            // A gap over 1000 seconds is logged and replaced by one frame's delta; the baseline is
            // not moved in this case.
            if (deltaPrevTime > 1000.0f)
            {
                SLog.Error("STimer", "delta is too big (delta = " + deltaPrevTime + ")");
                return Time.deltaTime;
            }

            _prevTime = Time.time;
            // Measures elapsed game time since the last call (Time.time is already scaled), so
            // polling rate does not change the count.
            return deltaPrevTime;
        }
    }
}
