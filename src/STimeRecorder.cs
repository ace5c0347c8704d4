/*
 * Measures wall-clock time since Start in DateTime ticks of 100 ns; EndMS divides by 10000 ticks
 * per millisecond, so 25000 ticks read as 2.5.
 */
using System;

namespace SYDENOR
{
    public class STimeRecorder
    {
        long _startTime;
        public void Start()
        {
            _startTime = DateTime.Now.Ticks;
        }

        public long End()
        {
            return DateTime.Now.Ticks - _startTime;
        }

        public float EndMS()
        {
            return (DateTime.Now.Ticks - _startTime)/10000.0f;
        }
    }
}
