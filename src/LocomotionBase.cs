/*
 * Runs a list of movement actions on one target transform each frame, and exposes that transform's
 * NavMeshAgent, NavMeshObstacle and CharacterController to them. SetupLocomotion must run first:
 * it looks up the components, and runActions does nothing while no transform is set.
 * AddLocomotionAction binds and queues actions. Update calls runActions, which calls Action on
 * each queued action and ends those that return true. Direct helpers cover rotation, moving,
 * path-finding control and the position change over the last run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace SYDENOR
{
    public class LocomotionBase : MonoBehaviour
    {
        /// <summary>
        /// While true, AddLocomotionAction refuses new actions unless forceAdd is set; actions
        /// already queued keep running.
        /// </summary>
        public bool lockLocomotionFlag
        {
            get;
            set;
        }//最高优先级
        #region action manager
        [Serializable]
        public class LocomotionAction
        {
            public LocomotionBase _locomotion;
            public bool _inAction;
            /// <summary>
            /// Called at most once per binding by onEnd: with true when Action finished, or false
            /// when the action was removed, cleared or re-added while running. It is cleared after
            /// the call.
            /// </summary>
            public Action<bool> _actionEndCallback;

            public Transform targetTrans
            {
                get
                {
                    return _locomotion._targetTrans;
                }
            }

            public NavMeshAgent _navMeshAgent
            {
                get
                {
                    return _locomotion._navMeshAgent;
                }
            }
            public CharacterController _charController
            {
                get
                {
                    return _locomotion._charController;
                }
            }

            /// <summary>
            /// Returns true when done. The base returns true, so a plain LocomotionAction ends on
            /// its first frame.
            /// </summary>
            public virtual bool Action()
            {
                return true;
            }

            public virtual void Exit()
            {

            }
            /// <summary>
            /// Exit runs before the callback, so subclass cleanup, such as ActionMoveTo's arrival
            /// callback, happens first.
            /// </summary>
            public virtual void onEnd( bool suc = false )
            {
                Exit();
                if( _actionEndCallback != null )
                {
                    _actionEndCallback( suc );
                    _actionEndCallback = null;
                }
            }

            /// <summary>
            /// Binds the action without queuing it. A null locomotion is logged and still stored.
            /// </summary>
            public void AddLocomotion( LocomotionBase _loco )
            {
                _locomotion = _loco;
                if( _loco == null )
                {
                    Debug.LogError( "Add Null Loco" );
                }
            }
        }
        /// <summary>
        /// Both runActions and ClearLocomotionActions walk this list from its end.
        /// </summary>
        List<LocomotionAction> _actionList = new List<LocomotionAction>( 3 );
        /// <summary>
        /// Binds the action to this locomotion only when it is added. An action that is already
        /// running is ended with false and is not added twice. A locked locomotion rejects the
        /// action unless forceAdd is set.
        /// </summary>
        public bool AddLocomotionAction( LocomotionAction action, bool forceAdd = false )
        {
            if( !forceAdd && lockLocomotionFlag )
            {
                return false;
            }

            if( action._inAction )
            {
                action.onEnd( false );
                return false;
            }
            else
            {
                action.AddLocomotion( this );
                action._inAction = true;
                _actionList.Add( action );
                return true;
            }
        }
        //清除所有动作
        public void ClearLocomotionActions()
        {
            // Ends actions in reverse order, with callbacks receiving false, and detaches each
            // one. Each leaves the list before its callback, which may change the list.
            for( int i = _actionList.Count - 1; i >= 0; i = Math.Min( i, _actionList.Count ) - 1 )
            {
                var act = _actionList[i];
                act._inAction = false;
                _actionList.RemoveAt( i );
                act.onEnd( false );
                act._locomotion = null;
            }
        }
        public void RemoveLocomotionAction( LocomotionAction action )
        {
            if( action._inAction )
            {
                action._inAction = false;
                _actionList.Remove( action );
                action.onEnd( false );
                action._locomotion = null;
            }
        }
        /// <summary>
        /// An action that finished on its own keeps its _locomotion and quietly reports false. An
        /// action that was removed or cleared has a null _locomotion, so it logs an error here.
        /// </summary>
        public bool IsLocomotionActionRunning( LocomotionAction action )
        {
            if( action._locomotion != this )
            {
                SLog.Error( gameObject, "action对象不属于该locomotion " + action.GetType().Name );
                return false;
            }
            return action._inAction;
        }
        public int GetLocomotionActionCount()
        {
            return _actionList.Count;
        }
        public bool IsAnyLocomotionActionRunning()
        {
            return _actionList.Count > 0;
        }
        #endregion

        Transform _targetTrans;
        NavMeshAgent _navMeshAgent;
        NavMeshObstacle _navMeshObstacle;
        CharacterController _charController;
        public bool pauseFlag { get; set; }
        public Transform targetTrans
        {
            get { return _targetTrans; }
        }
        public NavMeshAgent navMeshAgent
        {
            get
            {
                return _navMeshAgent;
            }
        }
        public bool lockObstacle
        {
            get;set;
        }
        public CharacterController characterController
        {
            get
            {
                return _charController;
            }
        }
        /// <summary>
        /// Yaw from eulerAngles, which Unity reports in 0..360.
        /// </summary>
        public float EulerY
        {
            get
            {
                Vector3 euler = _targetTrans.rotation.eulerAngles;
                return euler.y;
            }
        }

        /// <summary>
        /// Turns about the transform's own up axis by the difference to the target yaw. Example:
        /// yaw 90 and target 30 turn by -60.
        /// </summary>
        public void SetRotY( float deg )//旋转y轴, 角度0~360
        {
            float curr = _targetTrans.rotation.eulerAngles.y;
            deg = SUtils.ToDeg360( deg );
            float dif = deg - curr;
            _targetTrans.RotateAround( _targetTrans.position, _targetTrans.up, dif );
        }

        public bool _faceLeft;
        public virtual string GetStateString()
        {
            return SUtils.GetListString<LocomotionAction>( _actionList, e => e.GetType().Name );
        }

        /// <summary>
        /// Components are looked up on targetTrans itself, not on its children, and any of them may
        /// be null. Helpers that use the agent without a check expect one to be present.
        /// </summary>
        public void SetupLocomotion( Transform targetTrans )
        {
            _targetTrans = targetTrans;
            _navMeshAgent = targetTrans.GetComponent<NavMeshAgent>();
            _charController = targetTrans.GetComponent<CharacterController>();
            _navMeshObstacle = targetTrans.GetComponent<NavMeshObstacle>();
        }

        /// <summary>
        /// With lockObstacle set, neither this call nor SetPathFindEnable changes the obstacle.
        /// </summary>
        public void SetObstacleEnable( bool enable )
        {
            if( lockObstacle )
                return;
            NavMeshObstacle ob = _navMeshObstacle;
            if( ob != null )
            {
                ob.enabled = enable;
            }
        }
        /// <summary>
        /// Requires an agent. Turning the agent on also turns the obstacle off unless lockObstacle
        /// is set; turning it off leaves the obstacle as it was.
        /// </summary>
        public void SetPathFindEnable( bool enable )
        {
            _navMeshAgent.enabled = enable;
            if( enable )
            {
                if( lockObstacle )
                    return;
                if( _navMeshObstacle != null )
                {
                    _navMeshObstacle.enabled = false;
                }
            }
            

        }
        /// <summary>
        /// Unlike PausePathFind and ResumePathFind, this one tolerates a missing agent.
        /// </summary>
        public void StopPathFind()
        {         
            NavMeshAgent _nvAgent = _navMeshAgent;
            if( !_nvAgent ) { return; }
            if( _nvAgent.isOnNavMesh )//非巡路状态, 可能pending
            {
                _nvAgent.isStopped = true;
            }
        }
        public void PausePathFind()
        {
            if( _navMeshAgent.isOnNavMesh )//非巡路状态, 可能pending
            {
                _navMeshAgent.isStopped = true;
            }
        }
        public void ResumePathFind()
        {
            if( _navMeshAgent.isOnNavMesh )//非巡路状态, 可能pending
            {
                _navMeshAgent.isStopped = false;
            }
        }

        /// <summary>
        /// setTrans writes the position directly and so skips the controller's collision handling.
        /// </summary>
        public void Move( Vector3 velo, bool setTrans = false )//移动
        {
            if( _charController == null || setTrans )//没有角色控制器
            {
                _targetTrans.position += velo;
                return;
            }
            _charController.Move( velo );
        }
        
        /// <summary>
        /// Set only by runActions, so both keep the last run's values while pauseFlag is set or
        /// timeScale is 0.
        /// </summary>
        Vector3 _lastPosition;
        Vector3 _currPosition;
        public Vector3 lastPosition
        {
            get
            {
                return _lastPosition;
            }
        }
        /// <summary>
        /// Example: a position of (0,0,0) before the actions and (1,0,2) after gives (1,0,2).
        /// </summary>
        public Vector3 deltaPosition
        {
            get
            {
                return _currPosition - _lastPosition;
            }
        }

        /// <summary>
        /// Runs the actions backwards so that removing a finished action does not skip the next
        /// one. A finished action leaves the list before its end callback, which may add or remove
        /// actions. Actions added during iteration are not run until the next frame. deltaPosition
        /// covers only the movement done here.
        /// </summary>
        void runActions()
        {
            if( pauseFlag || _targetTrans == null )
            {
                return;
            }

            _lastPosition = _targetTrans.position;
            // With three actions, if index 2 finishes and its callback removes another action,
            // Count becomes 1, so i becomes min(2,1)-1 = 0 and the remaining action still runs.
            for( int i = _actionList.Count - 1; i >= 0; i = Math.Min( i, _actionList.Count ) - 1 )
            {
                LocomotionAction act = _actionList[i];
                if( act.Action() )
                {
                    act._inAction = false;
                    _actionList.RemoveAt( i );
                    act.onEnd( true );
                }
            }
            _currPosition = _targetTrans.position;
        }

        private void Update()
        {
            // A zero timeScale skips all actions, so they resume where they stopped once time runs
            // again.
            if( Time.timeScale == 0 )
            {
                return;
            }

            runActions();

        }

    }
}
