/*
 * Cooldown flag driven by an STimer: StartCoolDown or ResetCoolDown sets the flag and restarts the
 * timer, and the flag is cleared lazily when isCooling or isReady is read after the timer reports
 * overTime.
 */
namespace SYDENOR 
{
    using UnityEngine;

    public class CoolTimer
    {
        private STimer _timerCD = new STimer();
        private bool _coolFlag = false;
        private float _coolTime;

        public bool isCooling
        {
            get
            {
                updateCoolDownTimer();
                return _coolFlag;
            }
        }
        public bool isReady
        {
            get
            {
                updateCoolDownTimer();
                return !_coolFlag;
            }
        }

        public CoolTimer() { }
        public CoolTimer( float coolTime )
        {
            _timerCD.interval = _coolTime = coolTime;
        }
        public void ResetCoolDown()
        {
            _coolFlag = true;
            _timerCD.Restart( -1 );
        }

        /// <summary>
        /// A negative time uses the constructor's cool time, which is 0 after the parameterless
        /// constructor; a non-negative time applies to this cooldown only.
        /// </summary>
        public void StartCoolDown( float time = -1 )
        {
            _coolFlag = true;
            if ( time < 0 ) 
            {
                _timerCD.Restart( _coolTime );
            }
            else 
            {
                _timerCD.Restart( time );
            }
        }

        /// <summary>
        /// Called only from the two properties, so the flag changes only while one of them is read.
        /// </summary>
        private void updateCoolDownTimer()
        {
            if ( _coolFlag && _timerCD.overTime )
            {
                _coolFlag = false;
            }
        }
    }
}
