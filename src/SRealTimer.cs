/*
 * An STimer that adds one frame's unscaled time per OverTime call, so it ignores time scale; poll
 * it once per frame.
 */
using UnityEngine;

namespace SYDENOR
{
    /// <summary>
    /// use real interval
    /// </summary>
    public class SRealTimer : STimer
    {
        public SRealTimer()
        {
        }

        public SRealTimer(float time)
        {
            interval = time;
        }

        public override float DeltaTime()
        {
            return Time.unscaledDeltaTime;
        }
    }
}
