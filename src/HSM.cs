/*
 * Hierarchical state machine: HSM owns an unnamed root HSMState, states are attached under it or
 * under each other, and each is registered by its full name, the path of simple names joined with
 * '&'. Each updateHSM walks the active chain from the root: a state enters on its first update,
 * executes, applies any pending child switch, then updates its active child. Transitions are
 * requested by name and take effect on the parent's next update, when the old child exits. setUser
 * must run before states are added, because each state copies the user when it is registered.
 */
namespace SYDENOR
{
    using System.Collections.Generic;
    using System.Text;

    public class HSM<T>
    {
        private const string TAG = "HSM";
        private T _user;
        /// <summary>
        /// Maps full name to state, for example Move&amp;Run; GetState uses the indexer, so an
        /// unknown name throws KeyNotFoundException.
        /// </summary>
        private Dictionary<string , HSMState<T>> _stateMap = new Dictionary<string , HSMState<T>>();
        private HSMState<T> _rootState;
        private bool _pauseFlag;

        /// <summary>
        /// Joins the parts with '&amp;': [Move, Run] gives Move&amp;Run, and an empty array gives
        /// an empty string.
        /// </summary>
        public static string GetGlobalName( string[] name )
        {
            StringBuilder sb = new StringBuilder();
            var last = name.Length - 1;
            for ( int i = 0; i <= last; i++ ) 
            {
                sb.Append( name[ i ] );
                if ( i != last ) 
                {
                    sb.Append( '&' );
                }
            }
            return sb.ToString();
        }

        public HSM()
        {
            // The root has no name, so the full names of its children are just their simple names.
            _rootState = new HSMState<T>( this );
        }

        public void setUser( T user )
        {
            _user = user;
        }
        public T GetUser()
        {
            return _user; 
        }

        /// <summary>
        /// Pausing stops updateHSM only; SendEvent still reaches the states.
        /// </summary>
        public void SetPauseFlag( bool pause )
        {
            _pauseFlag = pause;
        }

        public HSMState<T> GetState( params string[] names )
        {
            return GetState( HSM<T>.GetGlobalName( names ) );
        }

        public HSMState<T> GetState( string name )
        {
            return _stateMap[ name ];
        }
        public bool HasState( string name )
        {
            return _stateMap.ContainsKey( name );
        }
        public void SetState( string name )
        {
            SetState( name , true );
        }
        /// <summary>
        /// name is resolved among the root's children, so it must be the simple name of a top-level
        /// state.
        /// </summary>
        public void SetState( string name , bool reenter )
        {
            _rootState.SetNextStateInChildren( name , reenter );
        }

        public bool registerToMap( string name , HSMState<T> state )
        {
            // A duplicate name is logged and returns false without registering or setting up the
            // state.
            if ( _stateMap.ContainsKey( name ) ) 
            {
                SLog.Error( TAG , "state exists : " + name );
                return false;
            }
            _stateMap.Add( name , state );
            // Hands the state the machine and the current user; a state registered before setUser
            // keeps the default user.
            state.setupState( this );
            return true;
        }

        /// <summary>
        /// Attaches state directly under the root; nested states are added by calling addChild on a
        /// parent that is already attached.
        /// </summary>
        public HSMState<T> AddState( string name , HSMState<T> state )
        {
            _rootState.addChild( name , state );
            return state;
        }

        public void SendEvent( int ev , string msg2 )
        {
            SendEvent( ev , -1 , msg2 );
        }
        public void SendEvent( int ev )
        {
            SendEvent( ev , -1 , null );
        }
        public void SendEvent( int ev , int msg1 )
        {
            SendEvent( ev , msg1 , null );
        }
        public void SendEvent( int ev , int msg1 , string msg2 )
        {
            // Events start at the root and move down the active chain until a state's Event
            // returns true.
            _rootState.handleEvent( ev , msg1 , msg2 );
        }

        public void updateHSM()
        {
            if ( _pauseFlag ) 
            {
                return;
            }
            _rootState.updateState();
        }

        public string GetHSMStateTree() 
        {
            StringBuilder sb = new StringBuilder();
            _rootState.appendStateTree( sb , 0 );
            return sb.ToString();
        }

        public string GetHSMStateString() 
        {
            return _rootState.GetHSMStateString();
        }
    }

    public class HSMState<T>
    {
        protected string _stateName;
        protected string _simpleName;
        protected HSMState<T> _parent;
        protected HSM<T> _hsm;
        protected T _user;
        protected List<HSMState<T>> _children;
        /// <summary>
        /// Index of the active child; it starts at 0, so the first child added runs until a switch
        /// is requested.
        /// </summary>
        protected int _currChild;
        /// <summary>
        /// Set once Enter has run and cleared when the state exits, so the next activation enters
        /// again.
        /// </summary>
        private bool _initFlag;

        protected int _index = -1;
        /// <summary>
        /// Pending child index, or -1 when no switch is requested.
        /// </summary>
        protected int _nextChild = -1;

        public HSMState()
        { 
        }

        public HSMState( HSM<T> hsm )
        {
            _hsm = hsm;
        }

        public void setStateName( string parentName , string stateName )
        {
            _simpleName = stateName;
            if ( parentName == null )
            {
                _stateName = stateName;
            }
            else 
            {
                _stateName = parentName + "&" + stateName;
            }
        }

        public string GetStateName()
        {
            return _stateName;
        }

        public string GetSimpleName() 
        {
            return _simpleName;
        }

        private void check_list()
        {
            if ( _children == null ) 
            {
                _children = new List<HSMState<T>>();
            }
        }

        private void change_next_state() 
        {
            // Exits the current child only if it had entered, then makes the pending child
            // current; the new child enters on its own next update.
            HSMState<T> curState = _children[ _currChild ];
            if ( curState._initFlag ) 
            {
                curState.Exit();
                curState._initFlag = false;
            }
            _currChild = _nextChild;
            _nextChild = -1;
        }

        public string GetNextStateNameInChildren() 
        {
            if ( _nextChild < 0 ) 
            {
                return null;
            }
            return _children[ _nextChild ]._stateName;
        }
        public string GetNextStateName()
        {
            return _parent.GetNextStateNameInChildren();
        }

        public void setupState( HSM<T> hsm )
        {
            _hsm = hsm;
            _user = _hsm.GetUser();
        }

        public void addChild( string name , HSMState<T> state )
        {
            // This state must already be attached, because the child's full name and registration
            // use _stateName and _hsm. Example: adding Run under Move names it Move&Run, and its
            // index is its position among Move's children.
            check_list();
            state._parent = this;
            _children.Add( state );
            state._index = _children.Count - 1;
            state.setStateName( _stateName , name );
            _hsm.registerToMap( state.GetStateName() , state );
        }

        public void updateState()
        {
            // Enter runs before the first Execute, and the pending switch is applied after this
            // state's Execute, so a switch this state requests during Execute takes effect before
            // the children update in the same tick.
            if ( !_initFlag )
            {
                _initFlag = true;
                Enter();
            }

            Execute();

            if ( _children != null )
            {
                if ( _nextChild >= 0 ) 
                {
                    change_next_state();
                }
                _children[ _currChild ].updateState();
            }
        }

        public void handleEvent( int ev , int arg1 , string arg2 )
        {
            // Only the active child receives the event; inactive siblings never see it.
            if ( Event( ev , arg1 , arg2 ) )
            {
                return;
            }
            if ( _children != null ) 
            {
                _children[ _currChild ].handleEvent( ev , arg1 , arg2 );
            }
        }

        public bool HasChild()
        {
            return _children != null && _children.Count > 0;
        }

        public bool SetNextState( string state )
        {
            return SetNextState( state , true );
        }

        public bool SetNextState( string state , bool reenter )
        {
            // Delegates to the parent, so state is a sibling's simple name.
            return _parent.SetNextStateInChildren( state , reenter );
        }

        public bool HasState( string state ) 
        {
            return _parent.HasStateInChildren( state );
        }

        public bool HasStateInChildren( string state ) 
        {
            if ( _stateName == null ) 
            {
                return _hsm.HasState( state );
            }
            return _hsm.HasState( _stateName + "&" + state );
        }

        public bool SetNextStateInChildren( string state , bool reenter )
        {
            // Resolves the name under this state's full name and records that child's index; an
            // unknown name throws from GetState. Asking for the current child with reenter false
            // clears the request and returns false, while reenter true makes the current child
            // exit and enter again.
            if ( _stateName == null )
            {
                _nextChild = _hsm.GetState( state )._index;
            }
            else
            {
                _nextChild = _hsm.GetState( _stateName + "&" + state )._index;
            }
            if ( _nextChild == _currChild && !reenter )
            {
                _nextChild = -1;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Overridable hooks; an Event override returning true stops the event from reaching the
        /// children.
        /// </summary>
        public virtual void Enter() { }
        public virtual void Execute() { }
        public virtual void Exit() { }
        public virtual bool Event( int ev , int arg1 , string arg2 ) { return false; }

        /// <summary>
        /// One line per state, indented by depth; the active child is marked with '*'.
        /// </summary>
        internal void appendStateTree( StringBuilder sb , int depth )
        {
            // Leaves have no children, so recursion stops here.
            if ( _children == null )
            {
                return;
            }
            for ( int i = 0; i < _children.Count; i++ )
            {
                sb.Append( ' ' , depth * 2 ).Append( _children[ i ]._simpleName );
                if ( i == _currChild )
                {
                    sb.Append( " *" );
                }
                sb.Append( '\n' );
                _children[ i ].appendStateTree( sb , depth + 1 );
            }
        }

        public string GetHSMStateString() 
        {
            // Follows the active child at each level; from the root, whose simple name is null,
            // the result looks like " > Move > Run > ".
            StringBuilder sb = new StringBuilder();
            sb.Append( _simpleName ).Append( " > " );
            HSMState<T> state = this;
            while ( state.HasChild() ) 
            {
                state = state._children[ state._currChild ];
                sb.Append( state._simpleName ).Append( " > " );
            }
            return sb.ToString();
        }
    }
}
