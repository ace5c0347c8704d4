/*
 * Sequential action runner: SActions builds SAction objects from delegates and groups them into an
 * ActionsHandler, which advances through them on each Update call. Each SAction enters on its
 * first update, executes on every update until Execute returns true, then exits and becomes ready
 * to enter again, which lets a repeating handler loop over the same instances. Cancel and Reset on
 * the handler reach the actions through their internal cancel and reset.
 */
namespace SYDENOR
{
    using System;

    public static class SActions
    {
        public static ActionsHandler CreateActions( params SAction[] actions )
        {
            return CreateActions( false , actions );
        }
        /// <summary>
        /// Stores the given array itself; with repeat the sequence wraps to the first action
        /// instead of completing.
        /// </summary>
        public static ActionsHandler CreateActions( bool repeat , params SAction[] actions )
        {
            return new ActionsHandler( repeat )
            {
                _actions = actions ,
            };
        }

        /// <summary>
        /// With no execute callback, Execute returns true, so enter runs and the action completes
        /// within one update.
        /// </summary>
        public static SAction CreateActionOnce( Action enter )
        {
            return new SActionCallback()
            {
                _enterCallback = enter
            };
        }

        public static SAction CreateActionWait( float sec )
        {
            // The timer is created once and captured; enter restarts it, so each run of this
            // action, including repeats, waits afresh until the timer reports overTime.
            SActionCallback action = new SActionCallback();
            STimer timer = new STimer( sec );
            action._enterCallback = () =>
            {
                timer.Restart( -1 );
            };
            action._executeCallback = () =>
            {
                return timer.overTime;
            };
            return action;
        }

        /// <summary>
        /// No enter callback: execute runs on each update until it returns true.
        /// </summary>
        public static SAction CreateActionUpdate( Func<bool> execute )
        {
            return new SActionCallback()
            {
                _executeCallback = execute ,
            };
        }

        public static SAction CreateAction( Action enter , Func<bool> execute , Action<bool> exit = null )
        {
            return new SActionCallback()
            {
                _enterCallback = enter ,
                _executeCallback = execute ,
                _exitCallback = exit ,
            };
        }

        public class ActionsHandler
        {
            internal SAction[] _actions;
            private int _currIndex;
            private bool _isCompleted;
            private bool _isRepeat;
            private bool _isPause;
                
            public ActionsHandler( bool repeat ) 
            {
                _isRepeat = repeat;
            }
            public bool isCompleted
            {
                get { return _isCompleted; }
            }
            public bool isPause
            {
                get { return _isPause; }
            }
            public bool isRepeat
            {
                get { return _isRepeat; }
            }

            /// <summary>
            /// Advances at most one action per call, and the next action starts on the following
            /// call. It returns false only while paused, and after completion it keeps returning
            /// true without doing work. Example with three actions and no repeat: the call after
            /// the third one finishes marks the handler completed.
            /// </summary>
            public bool Update()
            {
                if ( !_isCompleted )
                {
                    if ( _isPause ) 
                    {
                        return false;
                    }
                    if ( _currIndex >= _actions.Length )
                    {
                        if ( _isRepeat ) 
                        {
                            // Wrapping runs the first action again in this same call; update
                            // re-enters it because its flag was cleared on exit.
                            _currIndex = 0;
                        }
                        else 
                        {
                            _isCompleted = true;
                            return true;
                        }
                    }
                    if ( _actions[ _currIndex ].update() )
                    {
                        _currIndex++;
                    }
                }
                return true;
            }

            /// <summary>
            /// Gives the running action Exit(true). Cancelling right after the last action, before
            /// Update marks completion, only completes the handler.
            /// </summary>
            public void Cancel()
            {
                if ( !_isCompleted )
                {
                    if ( _currIndex < _actions.Length )
                        _actions[ _currIndex ].cancel();
                    _isCompleted = true;
                }
            }
            public void Reset() 
            {
                // Clears each action's entered flag without calling Exit, so the exit callback of
                // a running action is skipped; the paused flag is kept.
                for ( int i = 0; i < _actions.Length; i++ ) 
                {
                    _actions[ i ].reset();
                }
                _isCompleted = false;
                _currIndex = 0;
            }
            public void Pause() 
            {
                _isPause = true;
            }
            public void Resume() 
            {
                _isPause = false;
            }
        }
    }

    /// <summary>
    /// Base action; the default Execute returns true, so a plain SAction finishes on its first
    /// update.
    /// </summary>
    public class SAction
    {
        private bool _initFlag;

        public virtual void Enter() { }
        public virtual bool Execute() { return true; }
        public virtual void Exit( bool isCancel ) { }

        /// <summary>
        /// Returns true once the action has finished; Exit(false) runs in the same call as the
        /// final Execute.
        /// </summary>
        internal bool update()
        {
            if ( !_initFlag )
            {
                _initFlag = true;
                Enter();
            }
            if ( Execute() )
            {
                Exit( false );
                _initFlag = false;
                return true;
            }
            return false;
        }
        internal void cancel()
        {
            // Exit(true) runs only if Enter had run, so an action that has not started is
            // cancelled without callbacks.
            if ( _initFlag )
            {
                Exit( true );
            }
            _initFlag = false;
        }

        internal void reset() 
        {
            _initFlag = false;
        }
    }

    /// <summary>
    /// action里分三个簇点
    /// enter:进入时回调一次
    ///     场景需要反复调用：在execute和exit中
    /// execute:返回true表示此action结束，注意：返回true也会调用exit
    /// exit:正常退出和cancel退出都会调用，所以可能需要检查flag
    /// </summary>
    public class SActionCallback : SAction
    {
        /// <summary>
        /// Any of the three may be null: a missing execute counts as finished, and a missing enter
        /// or exit is skipped.
        /// </summary>
        public Action _enterCallback;
        public Func<bool> _executeCallback;
        public Action<bool> _exitCallback;

        public override void Enter()
        {
            if ( _enterCallback != null )
            {
                _enterCallback();
            }
        }
        public override bool Execute()
        {
            return _executeCallback == null || _executeCallback() ;
        }
        public override void Exit( bool cancel )
        {
            if ( _exitCallback != null )
            {
                _exitCallback( cancel );
            }
        }
    }
}
