/*
 * Holds the movement actions that a LocomotionBase runs one frame at a time: moving to a point,
 * moving at a fixed horizontal velocity, turning about the up axis to a heading, following a
 * NavMeshAgent path, and falling under gravity. Each setup method reads the bound locomotion, so
 * the action must be bound through AddLocomotionAction or AddLocomotion before it is configured.
 * runActions then calls Action every frame until it returns true, after which the action is
 * removed and onEnd calls Exit and the end callback. Positional moves go through the nav agent,
 * the CharacterController or the transform, depending on the flags and on which components exist.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

namespace SYDENOR
{
    public class LocomotionActions
    {
        /// <summary>
        /// 移动到某点
        /// </summary>
        public class ActionMoveTo : LocomotionBase.LocomotionAction
        {
            /// <summary>
            /// Arrival is decided by this timer reaching the travel time, not by checking the
            /// distance to the target.
            /// </summary>
            STimer _timer = new STimer();
            /// <summary>
            /// Full velocity toward the target, fixed in SetTargetAndVelo; the direction is not
            /// re-aimed during the move.
            /// </summary>
            Vector3 _veloV3;

            bool _rotateFlag;
            public float _lerpRate;
            /// <summary>
            /// Called at most once: with true when the timer ends in Action, or with false from
            /// Exit if the action ends before that.
            /// </summary>
            Action<bool> _arrivedCallback;
            bool _stopPathFind;
            /// <summary>
            /// lerpRate is the fraction of the way the facing turns toward the move direction each
            /// frame; Vector3.Lerp clamps it to 0..1.
            /// </summary>
            public ActionMoveTo SetRotate( bool rotateFlag, float lerpRate )
            {
                _rotateFlag = rotateFlag;
                _lerpRate = lerpRate;
                return this;
            }

            /// <summary>
            /// Disables the nav agent when stopPathFind is set, then derives the velocity and
            /// travel time from the current position. Example: target 10 units away at velo 5 gives
            /// a 2 second timer and a velocity of length 5. A target at the current position gives
            /// a zero velocity and arrives on the first frame; velo must be non-zero.
            /// </summary>
            public ActionMoveTo SetTargetAndVelo( Vector3 target, float velo, bool stopPathFind = true, Action<bool> arrivedCallback = null)
            {
                _arrivedCallback = arrivedCallback;
                _stopPathFind = stopPathFind;
                if( _stopPathFind )
                {
                    var agent = _locomotion.navMeshAgent;
                    if( agent )
                    {
                        agent.enabled = false;
                    }
                }

                Vector3 dir = target - targetTrans.position;
                float dist = dir.magnitude;
                Vector3 normaldir = dist > 0 ? dir / dist : Vector3.zero;
                float time = dist / velo;
                _timer.interval = time;
                _timer.Restart();
                _veloV3 = normaldir * velo;
                return this;
            }


            /// <summary>
            /// Exit runs through onEnd on every end, including success. A successful arrival has
            /// already cleared the callback by then, so false is reported only for an interrupted
            /// move.
            /// </summary>
            public override void Exit()
            {
                if( _arrivedCallback != null )
                {
                    _arrivedCallback( false );
                    _arrivedCallback = null;
                }
            }

            public override bool Action()
            {
                Vector3 frameMoveVelo = _veloV3 * Time.smoothDeltaTime;
                var ct = _locomotion.characterController;
                Transform targ = targetTrans;
                // Only when path finding is kept does it move through the agent, which must exist;
                // otherwise the CharacterController, else the transform.
                if( !_stopPathFind )
                {
                    _locomotion.navMeshAgent.Move( frameMoveVelo );
                }
                else if( ct != null )
                {
                    ct.Move( frameMoveVelo );
                }
                else
                    targ.position += frameMoveVelo;

                if( _rotateFlag )
                {
                    Vector3 forward = targ.forward;
                    // The facing is blended toward the move direction and then flattened onto the
                    // XZ plane. With lerpRate 0.5, the new facing lies halfway between the old
                    // facing and the move direction before y is zeroed.
                    forward = Vector3.Lerp( forward, frameMoveVelo.normalized, _lerpRate );
                    forward.y = 0;
                    targ.forward = forward;
                }

                if( _timer.OverTime() )
                {
                    if( _arrivedCallback != null )
                    {
                        _arrivedCallback( true );
                        _arrivedCallback = null;
                    }
                    return true;
                }
                return false;
            }


        }

        /// <summary>
        /// x z 直接移动, y轴继承当前状态
        /// </summary>
        public class ActionMoveDirect : LocomotionBase.LocomotionAction
        {
            /// <summary>
            /// The timer is unused until SetVeloXZ either pauses it or starts it.
            /// </summary>
            STimer _timer = new STimer();

            /// <summary>
            /// Horizontal velocity per second. Its y is forced to zero, so vertical motion is left
            /// to other actions such as ActionGravity.
            /// </summary>
            Vector3 _velo;
            bool _stopPathFind;
            public bool _canCancel = true;
            /// <summary>
            /// A negative time pauses the timer, so the action never ends on its own and runs until
            /// it is removed or cleared. Otherwise it ends when the timer with that interval runs
            /// out. When path finding is kept, an agent must exist: it is enabled and stopped so
            /// that it does not follow its own path while Move pushes it.
            /// </summary>
            public ActionMoveDirect SetVeloXZ( Vector3 velo, bool stopPathFind = true, float time = -1 )
            {
                _stopPathFind = stopPathFind;

                if( _stopPathFind )
                {
                    var agent = _locomotion.navMeshAgent;
                    if( agent )
                    {
                        agent.enabled = false;
                    }
                }
                else
                {
                    var agent = _locomotion.navMeshAgent;
                    agent.enabled = true;
                    agent.isStopped = true;
                }

                _velo = velo;
                _velo.y = 0;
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
                Vector3 frameMoveVelo = _velo * Time.deltaTime;
                // When path finding is kept but the agent has since been disabled, the frame moves
                // nothing and does not fall back to the CharacterController.
                if( !_stopPathFind )
                {
                    if( _locomotion.navMeshAgent.enabled )
                    {
                        _locomotion.navMeshAgent.Move( frameMoveVelo );
                    }

                }
                else
                {
                    var ct = _locomotion.characterController;
                    if( ct != null )
                    {
                        ct.Move( frameMoveVelo );
                    }
                    else
                        targetTrans.position += frameMoveVelo;
                }


                if( !_timer.pause && _timer.OverTime() )
                {
                    return true;
                }
                return false;
            }


        }

        /// <summary>
        /// x z 平面旋转
        /// </summary>
        public class ActionPlaneXZRotTo : LocomotionBase.LocomotionAction
        {
            public float _rotateSpeedRate = 1;
            /// <summary>
            /// The degrees per second actually applied are _rotateSpeed * _rotateSpeedRate *
            /// absSpeedRate, signed toward the shorter turn.
            /// </summary>
            public float _rotateSpeed = 0.1f;
            float _targetPlaneDeg;  //currPlaneDeg -> targetPlaneDeg
            /// <summary>
            /// Signed degrees per second; a positive value turns toward increasing yaw.
            /// </summary>
            float _targetRotateSpeed;
            /// <summary>
            /// Running yaw used to detect when the target is reached. After the wrap adjustment it
            /// may lie outside 0..360, so that it moves steadily toward _targetPlaneDeg.
            /// </summary>
            float _eulerY;


            /// <summary>
            /// Without a bound locomotion it returns with nothing set. A negative rotateSpeed keeps
            /// the current _rotateSpeed.
            /// </summary>
            public ActionPlaneXZRotTo SetTargetDeg( float targetDeg, float rotateSpeed = -1 )
            {
                if( _locomotion == null )
                {
                    return this;
                }
                if( rotateSpeed >= 0 )
                {
                    _rotateSpeed = rotateSpeed;
                }
                _eulerY = SUtils.ToDeg360( _locomotion.EulerY );
                _targetPlaneDeg = SUtils.ToDeg360( targetDeg );

                float deltaDeg = _targetPlaneDeg - _eulerY;
                float abs = Mathf.Abs( deltaDeg );

                if( abs < 180 )  //直接旋转
                {
                    // Turn speed grows with the angle to cover: 90 degrees gives 0.5 of the full
                    // rate and 180 gives 1. Anything under 36 degrees is floored at 0.2 so that
                    // small turns still finish.
                    float absSpeedRate = abs / 180.0f;
                    if( absSpeedRate < 0.2f )
                    {
                        absSpeedRate = 0.2f;
                    }
                    // A zero delta takes the negative branch, and the first Action step then lands
                    // at or below the target and finishes at once.
                    if( deltaDeg > 0 )
                    {
                        _targetRotateSpeed = _rotateSpeed * _rotateSpeedRate * absSpeedRate;
                    }
                    else
                    {
                        _targetRotateSpeed = -_rotateSpeed * _rotateSpeedRate * absSpeedRate;
                    }

                }
                else
                {
                    // Takes the shorter way round and moves the start so the running yaw
                    // approaches the target directly. Example: current 350 and target 10 give
                    // delta -340, so abs becomes 20, the speed is positive, and _eulerY starts at
                    // -10 and climbs to 10.
                    abs = 360 - abs;
                    float absSpeedRate = abs / 180.0f;
                    if( absSpeedRate < 0.2f )
                    {
                        absSpeedRate = 0.2f;
                    }
                    if( deltaDeg < 0 )
                    {
                        _targetRotateSpeed = _rotateSpeed * _rotateSpeedRate * absSpeedRate;

                        _eulerY = _targetPlaneDeg - abs;
                    }
                    else
                    {
                        _targetRotateSpeed = -_rotateSpeed * _rotateSpeedRate * absSpeedRate;
                        _eulerY = _targetPlaneDeg + abs;

                    }
                }

                return this;
            }

            /// <summary>
            /// Ends when the running yaw reaches or passes the target, then snaps the transform to
            /// it with SetRotY so the last step's overshoot is not kept. A zero step, as with zero
            /// speed, ends at once without snapping.
            /// </summary>
            public override bool Action()
            {
                float step = Time.smoothDeltaTime * _targetRotateSpeed;
                _eulerY += step;
                if( step > 0 )
                {
                    if( _eulerY >= _targetPlaneDeg )
                    {
                        _locomotion.SetRotY( _targetPlaneDeg );
                        return true;
                    }
                }
                else if( step < 0 )
                {
                    if( _eulerY <= _targetPlaneDeg )
                    {
                        _locomotion.SetRotY( _targetPlaneDeg );
                        return true;
                    }
                }
                else
                    return true;

                // Turns the transform by the same step that was added to _eulerY. Changes made to
                // the rotation elsewhere during the turn are not picked up.
                targetTrans.RotateAround( targetTrans.position, targetTrans.up, step );
                return false;
            }


        }

        /// <summary>
        /// Lets the NavMeshAgent's own path following move the target to a destination. It ends on
        /// arrival, on timeout, or when the agent is disabled.
        /// </summary>
        public class ActionPathFindNative : LocomotionBase.LocomotionAction
        {
            public bool _enableAutoRot;
            public Vector3 _targetDirect;
            public float _lerpRate = 0.1f;
            //特别留意agent.pathPending状态,判断是否到达目的地,
            public ActionPathFindNative SetRotationConf( bool autoRot, float lerpRate )
            {
                _enableAutoRot = autoRot;
                _lerpRate = lerpRate;

                return this;
            }
            STimer _timer = new STimer();
            Vector3 _targetPos;
            /// <summary>
            /// Call SetRotationConf first, since updateRotation is read here. It returns false with
            /// nothing changed when no locomotion is bound or there is no agent. An agent off the
            /// NavMesh also returns false, but only after the obstacle, timer and resume have been
            /// applied. A timeoutSec of zero or less means no timeout. Otherwise the result is that
            /// of NavMeshAgent.SetDestination.
            /// </summary>
            public bool SetTargetPos( Vector3 pos, Vector3? rotateToTarget, float timeoutSec )
            {
                if( _locomotion == null )
                {
                    return false;
                }
                var agent = _locomotion.navMeshAgent;
                if( agent == null )
                {
                    return false;
                }
                _locomotion.SetObstacleEnable( false );
                agent.updatePosition = true;
                agent.updateRotation = _enableAutoRot;
                if( timeoutSec > 0 )
                {
                    _timer.pause = false;
                    _timer.Restart( timeoutSec );
                }
                else
                {
                    _timer.pause = true;
                }

                if( !_enableAutoRot )
                {
                    if( !rotateToTarget.HasValue )//用当前方向做旋转方向
                    {
                        _targetDirect = targetTrans.forward;
                    }
                    else
                    {
                        _targetDirect = rotateToTarget.Value;
                        _targetDirect = _targetDirect.normalized;
                    }
                }
                _locomotion.ResumePathFind();
                _targetPos = pos;
                if( !agent.isOnNavMesh )
                {
                    return false;
                }
                return agent.SetDestination( pos );
            }

            public override void Exit()
            {

                if( _locomotion.navMeshAgent.enabled )
                {
                    if( _locomotion.navMeshAgent.isOnNavMesh )//非巡路状态, 可能pending, 这时Stop会打印错误信息
                    {
                        _locomotion.navMeshAgent.isStopped = true;
                    }

                }

            }

            public override bool Action()
            {
                // Ends at once if the agent has been disabled, for example by ActionMoveTo or
                // ActionMoveDirect with stopPathFind set.
                if( !_navMeshAgent.enabled )
                {
                    return true;
                }
                if( !_timer.pause && _timer.OverTime() )
                {
                    return true;
                }

                var nmAgent = _locomotion.navMeshAgent;
                // updateRotation is reapplied every frame, so a change to _enableAutoRot takes
                // effect mid-path.
                nmAgent.updateRotation = _enableAutoRot;
                Vector3 dv = nmAgent.transform.position - nmAgent.pathEndPosition;
                dv.y = 0;
                // remainingDistance is trusted only once the path is no longer pending. The
                // horizontal gap to the path end must also be within stoppingDistance. Dropping y
                // keeps a height offset between the transform and the path end from blocking
                // arrival.
                if( !nmAgent.pathPending && nmAgent.remainingDistance <= nmAgent.stoppingDistance )
                {

                    if( dv.magnitude <= nmAgent.stoppingDistance )
                    {
                        return true;
                    }
                }
                return false;
            }


        }

        public class ActionGravity : LocomotionBase.LocomotionAction//重力
        {
            float _veloY;
            float _gravity;
            private float _maxVeloY = -100;
            /// <summary>
            /// Cap on falling speed, always stored negative: setting 30 or -30 both store -30, so
            /// _veloY cannot drop below it.
            /// </summary>
            public float maxVeloY
            {
                get
                {
                    return _maxVeloY;
                }
                set
                {
                    _maxVeloY = -Mathf.Abs( value );
                }
            }
            STimer _timer = new STimer( 0.5f );
            public bool _canCancel = true;
            /// <summary>
            /// A negative gravity pulls down toward the negative cap. startY is the initial
            /// vertical speed, and one frame of gravity is added at once. Example: gravity -20,
            /// startY 5 and smoothDeltaTime 0.02 give a starting speed of 4.6.
            /// </summary>
            public ActionGravity SetGravity( float gravity, float startY = 0 )
            {
                _gravity = gravity;
                _veloY = startY;
                _timer.Restart();
                _veloY += _gravity * Time.smoothDeltaTime;
                return this;
            }


            public override void Exit()
            {
            }

            /// <summary>
            /// Always returns false, so gravity keeps acting until the action is removed or
            /// cleared.
            /// </summary>
            public override bool Action()
            {
                if( _timer.overTime )
                {
                    // The timer fires every 0.5 seconds, and each firing adds half a second of
                    // gravity, so the speed grows by gravity per second at any frame rate until the
                    // cap.
                    _veloY += _gravity * 0.5f;
                }
                if( _veloY < _maxVeloY )
                {
                    _veloY = _maxVeloY;
                }

                Vector3 moveVelo = new Vector3( 0, _veloY * Time.smoothDeltaTime, 0 );

                // Only the CharacterController path checks for ground; without a controller the
                // transform keeps falling.
                var ct = _locomotion.characterController;
                if( ct != null )
                {
                    ct.Move( moveVelo );
                    if( ct.isGrounded )
                    {
                        // On the ground the speed resets to half a second of gravity. The fall
                        // then restarts from this small value instead of keeping the accumulated
                        // speed.
                        _veloY = _gravity * 0.5f;
                    }
                }
                else
                    targetTrans.position += moveVelo;
                return false;
            }


        }
    }
}
