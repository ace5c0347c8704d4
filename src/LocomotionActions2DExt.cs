/*
 * Holds side-view movement actions that LocomotionBase runs each frame like the other actions:
 * moving to an X position, moving at a fixed X speed, vertical motion with acceleration and a
 * speed cap, and following a Bezier curve. Each setup method reads the bound locomotion or its
 * transform, so the action is bound before it is configured. The X and Y actions move through the
 * CharacterController when one is present and otherwise through the transform. MoveBezier2 writes
 * the position directly.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

namespace SYDENOR
{
    public class LocomotionActions2DExt
    {
        /// <summary>
        /// move to x position
        /// </summary>
        public class ActionMoveXTo : LocomotionBase.LocomotionAction
        {
            STimer _timer = new STimer();

            bool _rotateFlag;
            float _targetX;
            float _velo;

            /// <summary>
            /// When rotateFlag is set, the facing is taken from the direction to the target, and
            /// the speed is signed toward the target. The timer runs for |dir / velo|; for example,
            /// a target 6 units left at velo 3 gives a speed of -3 and a 2 second timer. A target
            /// at the current x takes the negative branch with a zero-length timer. velo must be
            /// non-zero.
            /// </summary>
            public ActionMoveXTo SetTargetAndVelo( float targetX, float velo, bool rotateFlag )
            {
                float dir = targetX - targetTrans.position.x;
                _rotateFlag = rotateFlag;
                _velo = Mathf.Abs( velo );

                if( dir > 0 )
                {
                    if( rotateFlag )
                        _locomotion._faceLeft = false;
                }
                else
                {
                    if( _rotateFlag )
                        _locomotion._faceLeft = true;
                    _velo = -_velo;
                }
                // Divides by the raw velo; its sign does not matter, since the interval is taken
                // as an absolute value.
                float time = dir / velo;

                _timer.interval = Mathf.Abs( time );
                _timer.Restart();
                return this;
            }

            /// <summary>
            /// Moves by the signed speed each frame and ends only on the timer, not on reaching
            /// targetX. The end position therefore comes from the speed times the frame times that
            /// elapsed.
            /// </summary>
            public override bool Action()
            {
                var ct = _locomotion.characterController;
                Transform targ = targetTrans;
                Vector3 frameMoveVelo = new Vector3( _velo, 0, 0 ) * Time.deltaTime;

                if( ct != null )
                {
                    ct.Move( frameMoveVelo );
                }
                else
                    targ.position += frameMoveVelo;

                if( _timer.OverTime() )
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// x 直接移动
        /// </summary>
        public class ActionMoveDirectX : LocomotionBase.LocomotionAction
        {
            STimer _timer = new STimer();

            float _vx;

            /// <summary>
            /// vx is in units per second along world X. A negative time pauses the timer, so the
            /// move continues until it is removed. Otherwise it ends when the timer with that
            /// interval runs out.
            /// </summary>
            public ActionMoveDirectX SetVeloX( float vx, float time = -1 )
            {
                _vx = vx;

                if( time < 0 )
                {
                    _timer.pause = true;
                }
                else
                {
                    _timer.interval = time;
                    _timer.Restart();
                }
                return this;
            }


            public override void Exit()
            {
            }

            public override bool Action()
            {
                Vector3 frameMoveVelo = new Vector3( _vx, 0, 0 ) * Time.deltaTime;
                var ct = _locomotion.characterController;
                if( ct != null )
                {
                    ct.Move( frameMoveVelo );
                }
                else
                    targetTrans.position += frameMoveVelo;


                if( !_timer.pause && _timer.OverTime() )
                {
                    return true;
                }
                return false;
            }


        }

        public class ActionMoveY : LocomotionBase.LocomotionAction
        {
            STimer _timer = new STimer();
            float _vy;
            float _ay;
            float _maxVelo;

            /// <summary>
            /// vy is the starting vertical speed and ay the acceleration per second. A maxVelo
            /// above zero caps the speed in both directions; zero or less leaves it unbounded. A
            /// negative time runs until removed.
            /// </summary>
            public ActionMoveY SetArgs( float vy, float ay, float time = -1, float maxVelo = -1 )
            {
                _vy = vy;
                _ay = ay;
                _maxVelo = maxVelo;
                if( time < 0 )
                {
                    _timer.pause = true;
                }
                else
                {
                    _timer.interval = time;
                    _timer.Restart();
                }
                return this;
            }


            public override void Exit()
            {
            }

            public override bool Action()
            {
                // The speed is updated before the move, so the first frame already includes one
                // step of acceleration. Example: vy 0, ay -10 and maxVelo 5 reach the -5 cap after
                // half a second.
                _vy += _ay * Time.deltaTime;

                if( _maxVelo > 0 )//限制最大速度
                {
                    if( _vy < -_maxVelo )
                    {
                        _vy = -_maxVelo;
                    }
                    else if( _vy > _maxVelo )
                    {
                        _vy = _maxVelo;
                    }
                }


                Vector3 frameMoveVelo = new Vector3( 0, _vy, 0 ) * Time.deltaTime;
                var ct = _locomotion.characterController;
                if( ct != null )
                {
                    ct.Move( frameMoveVelo );
                }
                else
                    targetTrans.position += frameMoveVelo;


                if( !_timer.pause && _timer.OverTime() )
                {
                    return true;
                }
                return false;
            }


        }

        public class MoveBezier2 : LocomotionBase.LocomotionAction
        {
            SBezier2Info _bezier2;
            float _timeScale;
            float _stopTime;
            /// <summary>
            /// Setting true stops once GetT reaches 1. Setting false stores -1, which Action treats
            /// as never stopping.
            /// </summary>
            public bool stopWhenFinalPoint
            {
                set
                {
                    if( value )
                    {
                        _stopTime = 1;
                    }
                    else
                    {
                        _stopTime = -1;
                    }
                }
            }

            public float stopTime
            {
                get { return _stopTime; }
                set { _stopTime = value; }
            }

            /// <summary>
            /// Builds the curve from the current position with p1 and p2. timeScale multiplies the
            /// time passed to GetNextPoint each frame, so 2 advances the curve twice as fast.
            /// </summary>
            public void SetBezier( Vector2 p1, Vector2 p2, float stopTime=1 ,float timeScale = 1)
            {
                _timeScale = timeScale;
                _stopTime = stopTime;
                _bezier2 = SBezierUtils.CreateBezier2( _locomotion.targetTrans.position, p1, p2 );
            }


            /// <summary>
            /// Without a curve it ends at once. A negative _stopTime keeps the position following
            /// the curve until the action is removed.
            /// </summary>
            public override bool Action()
            {
                if( _bezier2 != null )
                {
                    // Advances by the frame's delta time, since Action runs from Update.
                    var pos = _bezier2.GetNextPoint( Time.deltaTime * _timeScale );
                    _locomotion.targetTrans.position = pos;
                    if( _stopTime >= 0 && _bezier2.GetT() >= _stopTime )
                    {
                        return true;
                    }
                    return false;
                }
                return true;
            }
        }
    }
}
