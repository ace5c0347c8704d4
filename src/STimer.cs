/*
 * Counts elapsed time toward an interval and reports through OverTime when it is passed,
 * restarting the count each time. Time only accumulates inside OverTime, so it must be polled; the
 * overTime property calls it too, so reading it advances the timer. With once set, firing pauses
 * the timer until Restart.
 */
using UnityEngine;

namespace SYDENOR
{
    /**
     * use for timer
     */
    public class STimer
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

        private float _interval;

        public float interval
        {
            get => _interval;
            set => _interval = value;
        }

        public float Interval => interval;
        private float _timeRate;
        public float CurrentTime => currentTime;

        float currentTime;
        public bool _flag;

        bool _once;

        public bool once
        {
            get => _once;
            set => _once = value;
        }

        public STimer()
        {
        }

        public STimer(float interval)
        {
            this.interval = interval;
        }

        public STimer(float interval, bool once)
        {
            this.interval = interval;
            this.once = once;
        }

        public void SetRandomInterval(float start, float end)
        {
            interval = UnityEngine.Random.Range(start, end);
        }

        /// <summary>
        /// A negative argument keeps the current interval; the restart also unpauses the timer and
        /// moves the baseline so earlier time is not counted.
        /// </summary>
        public void Restart(float interval = -1f)
        {
            currentTime = 0f;
            _timeRate = -1f;
            _pauseFlag = false;
            if (interval >= 0f)
            {
                this.interval = interval;
            }

            _prevTime = Time.time;
        }

        public bool overTime => OverTime();

        /// <summary>
        /// Same as OverTime() but scales each added delta, so scale 2 reaches an interval of 1
        /// second after 0.5 seconds of game time.
        /// </summary>
        public bool OverTime(float scale)
        {
            if (_pauseFlag)
                return false;
            //获得当前的时间，并且和timer的时间比较
            currentTime += DeltaTime() * scale;
            var delta = currentTime - interval;
            _timeRate = delta / interval;
            if (delta > 0)
            {
                currentTime = 0;
                _timeRate = -1f;
                if (_once)
                {
                    Stop();
                }

                return true;
            }

            return false;
        }

        public bool OverTime()
        {
            if (_pauseFlag)
                return false;
            //获得当前的时间，并且和timer的时间比较
            currentTime += DeltaTime();
            var delta = currentTime - interval;
            _timeRate = delta / interval;
            if (delta > 0)
            {
                // Overshoot is dropped, so the next count starts at 0 rather than at the surplus.
                currentTime = 0;
                _timeRate = -1f;
                if (_once)
                {
                    Stop();
                }

                return true;
            }

            return false;
        }

        protected float _prevTime = -1.0f;

        public virtual float DeltaTime()
        {
            var deltaPrevTime = Time.time - _prevTime;
            // A gap over 10000 seconds is logged and replaced by one frame's delta, leaving the
            // baseline unchanged.
            if (deltaPrevTime > 10000.0f)
            {
                SLog.Error("STimer", "delta is too big (delta = " + deltaPrevTime + ")");
                return Time.deltaTime;
            }

            _prevTime = Time.time;
            return deltaPrevTime;
        }

        public float GetTimeRate()
        {
            // Gives currentTime / interval as of the last OverTime: with interval 4 and 1 second
            // counted, _timeRate is -0.75 and this returns 0.25; right after firing or Restart it
            // returns 0.
            return 1f + _timeRate;
        }

        public void Stop()
        {
            _pauseFlag = true;
        }
    }
}
