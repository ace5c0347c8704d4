/*
 * Moves a float between 0 and 1 through four states: resting at 0, rising, resting at 1 and
 * falling. ChangeState_0 and ChangeState_1 only pick a direction. UpdateState must be called every
 * step to change the value by _changeRate times Time.deltaTime, clamp it and settle into the
 * matching rest state. Init sets the state and the starting value that fits it. Callers read the
 * result through currentStateValue.
 */
using UnityEngine;
using SYDENOR;

namespace SYDENOR
{
    /// <summary>
    ///通用2状态切换机
    /// </summary>
    public class S2StateMachine
    {
        // 基础状态:当前状态,状态变化率
        int _state = ST_0;
        /// <summary>
        /// While rising or falling, this can overshoot by up to one step before the next
        /// UpdateState clamps it. For example, with a value of 0.99, a rate of 1 and a delta of
        /// 0.02, it reads 1.01 until the following call sets it to 1.
        /// </summary>
        float _currentStateValue;
        float _changeRate = 1f;

        public float currentStateValue { get { return _currentStateValue; } }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init(int state,float changeRate)
        {
            // Starting in ST_To_1 rises from 0, starting in ST_To_0 falls from 1.
            _state = state;
            _changeRate = changeRate;
            // A state outside the four constants is stored, but the value keeps whatever it held
            // before.
            switch (_state)
            {
                case ST_0:
                case ST_To_1:
                    _currentStateValue = 0f;
                    break;
                case ST_To_0:
                case ST_1:
                    _currentStateValue = 1;
                    break;
            }
        }

        /// <summary>
        /// Only the value changes here. In ST_0 or ST_1, the next UpdateState overwrites it with 0
        /// or 1. In the two moving states, movement carries on from this value.
        /// </summary>
        public void SetCurrentStateValue(float alpha)
        {
            _currentStateValue = alpha;
        }

        /// <summary>
        /// 切换状态为imgMin
        /// </summary>
        public void ChangeState_0()
        {
            // Calls made while already at 0 or falling are ignored. Reversing in the middle of a
            // rise keeps the current value, so the fall starts from where the rise stopped.
            switch (_state)
            {
                case ST_To_1:
                case ST_1:
                    _state = ST_To_0;
                    break;
            }
        }

        /// <summary>
        /// 切换状态为imgMax
        /// </summary>
        public void ChangeState_1()
        {
            switch (_state)
            {
                case ST_0:
                case ST_To_0:
                    _state = ST_To_1;
                    break;
            }
        }
        /// <summary>
        /// FixedUpdate来更新状态机:fixed默认0.02秒
        /// </summary>
        public void UpdateState()
        {
            switch (_state)
            {
                case ST_To_1:
                    // The clamp and the switch to ST_1 happen on the call after the value reaches
                    // 1, so arriving at the end takes one extra UpdateState.
                    if (_currentStateValue >= 1f)
                    {
                        _currentStateValue = 1f;
                        _state = ST_1;
                    }
                    else
                    {
                        // Inside FixedUpdate, Unity returns the fixed step from Time.deltaTime, so
                        // the rate is in units per second either way.
                        _currentStateValue += _changeRate * Time.deltaTime;
                    }
                    break;
                case ST_1:
                    _currentStateValue = 1f;
                    break;
                case ST_To_0:
                    if (_currentStateValue <= 0f)
                    {
                        _currentStateValue = 0f;
                        _state = ST_0;
                    }
                    else
                    {
                        _currentStateValue -= _changeRate * Time.deltaTime;
                    }
                    break;
                case ST_0:
                    _currentStateValue = 0f;
                    break;
            }
        }
        /// <summary>
        /// ST_1 is 2, not 1, so compare states against these constants and never against raw
        /// numbers.
        /// </summary>
        public const int ST_0 = 0;     // 初始状态，切换状态为imgMax时，从此状态开始
        public const int ST_To_1 = 1;  // 由ST_0开始变化
        public const int ST_1 = 2;     // 经过ST_To变化为完成，默认维持这个状态
        public const int ST_To_0 = 3;  // 由ST_1开始变化
    }
}
