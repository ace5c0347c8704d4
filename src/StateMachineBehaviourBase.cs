/*
 * Connects Animator states to game code. StateController takes an owner object and an Animator,
 * and gives every StateBase behaviour on that Animator a reference back to itself. It also
 * records, for each layer, the StateBase entered last. Each StateBase updates that record on enter
 * and exit and forwards both events to an optional StateListener, so commands and events sent to
 * the controller reach the current state of one layer or of all layers. StateEvents holds a
 * state's events sorted by time and calls its handlers as playback passes each one, starting over
 * whenever the state is entered.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace SYDENOR
{
    // 保存一个状态的动画
    public class StateBase : StateMachineBehaviour
    {
        public string _name;
        protected StateController _controller;
        protected Animator _animator;
        /// <summary>
        /// Called by setupStates for every behaviour; it also caches the Animator that the other
        /// calls use.
        /// </summary>
        public void set_stateController(StateController controller)
        {
            _controller = controller;
            _animator = _controller.getAnimator();
        }

        protected float _stateSpeed = 1;

        public void SetStateSpeed(float spd) {
            _stateSpeed = spd;
        }

        public int _tag = -1;

        /// <summary>
        /// The base returns 0, and the result is passed back unchanged through callActionTrans and
        /// CallStateTrans.
        /// </summary>
        public virtual int OnActionTrans(Animator animator, AnimatorStateInfo stateInfo, int input) {
            return 0;
        }

        public virtual void OnStateControllerEvent(int ev, object arg) { }

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);

            // A state whose controller has not been set skips both the listener and the layer
            // record.
            _controller?.callOnStateEnter(this);
            _controller?.setCurrentStateBase(this, layerIndex);

            // 和事件有关
            _tempAnimaTime = 0;
            _lastPlayTimes = 0;
            // initEvents moves the event index back to 0, so each entry into the state fires its
            // events again.
            if (_stateEvents != null)
            {
                _stateEvents.initEvents();
            }

        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateExit(animator, stateInfo, layerIndex);

            _controller?.callOnStateExit(this);
            // clearCurrentStateBase clears the slot only while it still holds this state. So a
            // next state that entered the layer before this exit keeps its record.
            _controller?.clearCurrentStateBase(this, layerIndex);
        }

        public void SetCurrAnim(string group, string anim) {
            // Unlike the enter and exit callbacks, these helpers do not guard against a null
            // _controller.
            _controller.SetCurrAnim(group, anim);
        }

        public string GetCurrAnim(string group) {
            return _controller.GetCurrAnim(group);
        }

        public bool CheckCurrAnim(string group, string anim) {
            // Compared with string ==, so an unset group gives null, which matches only a null
            // anim.
            return GetCurrAnim(group) == anim;
        }

        public StateController getStateController() {
            return _controller;
        }

        public T getUser<T>() where T : UnityEngine.Object
        {
            if(_controller == null)
                return null;

            return _controller.GetUser<T>();
        }

        public int callActionTrans(int input)
        {
            // Always reads layer 0's state info, whatever layer this state is on.
            return OnActionTrans(_animator, _animator.GetCurrentAnimatorStateInfo(0), input);
        }
        public int callActionTrans(int layerIndex, int input)
        {            
            return OnActionTrans(_animator, _animator.GetCurrentAnimatorStateInfo(layerIndex), input);
        }

        public void changeState(string name, int layer = 0)
        {
            // Normalized time 0 restarts the named state from its start, even if it is already
            // playing; changeStateForce makes the same call.
            _animator.Play(name, layer, 0);
        }

        public void changeStateForce(string name, int layer = 0)
        {
            _animator.Play(name, layer, 0);
        }

        public bool CheckStateName(string name, int layer = 0)
        {
            return _animator.GetCurrentAnimatorStateInfo(layer).IsName(name);
        }


        ////////////////////////////////////////////////////////////////
        /// 事件

        protected IStateEvents _stateEvents;

        public void SetStateEvents(IStateEvents state)
        {
            _stateEvents = state;
        }

        //会在OnActionTrans函数里面运行
        int _lastPlayTimes;
        protected float _tempAnimaTime;
        //参数为当前片段的循环次数和当前片段的播放时间。
        //需要在OnActionTrans里面调用。
        public void UpdateEvents(int playTimes, float playTime)
        {
            // reCheck is set when the loop count has grown since the last call. Example: on a
            // looping clip, the last call had playTimes 0 and this one has 1. The events left over
            // from the previous cycle fire, then checking restarts from index 0 up to the new
            // time. _lastPlayTimes is zeroed on enter.
            bool reCheck = false;
            if (playTimes > _lastPlayTimes)
            {
                //进入下一个循环周期
                //返回开始处继续检查所有事件
                reCheck = true;
            }
            _lastPlayTimes = playTimes;
            //检查事件
            if (_stateEvents != null)
            {
                // _tempAnimaTime, zeroed on enter, is added to playTime as an offset.
                _stateEvents.updateEvents(_tempAnimaTime + playTime, reCheck);
            }
        }

        public void PassEvents(float time)
        {
            // Skips events earlier than time without firing them, for starting partway into a
            // state.
            if (_stateEvents != null)
            {
                _stateEvents.passEvents(time);
            }
        }
    }

    //角色状态管理器。
    //载入动画状态机里挂的所有StateBase脚本。
    //再通过这一个脚本indirect调用到你想要的目标函数上。
    public class StateController
    {
        private Animator _animator;
        private object _user;

        public interface StateListener
        {
            void OnStateEnter(StateBase state);
            void OnStateExit(StateBase state);
            void OnStateEvent(StateBase state, int ev, object arg);
        }

        // 监听者
        StateListener _listener;
        public void SetStateListener(StateListener listener) {
            _listener = listener;
        }
        /// <summary>
        /// Clears only when the given listener is still the current one, so a newer listener is
        /// kept.
        /// </summary>
        public void ClearStateListener(StateListener targetListener) {
            if (_listener == targetListener)
                _listener = null;
        }
        public StateListener GetStateListener() {
            return _listener;
        }
        



        // 当前状态
        StateBase[] _currentStates;


        // 当前动画分组的动画
        Dictionary<string, string> _currAnimGroups;
        Dictionary<string, string> animGroups
        {
            get
            {
                // Created on first use.
                if (_currAnimGroups == null)
                {
                    _currAnimGroups = new Dictionary<string, string>();
                }

                return _currAnimGroups;
            }
        }
        public void SetCurrAnim(string group, string anim)
        {
            animGroups[group] = anim;
        }
        public string GetCurrAnim(string group)
        {
            string anim;
            // An unknown group leaves anim as null.
            animGroups.TryGetValue(group, out anim);

            return anim;
        }

        public void callOnStateEnter(StateBase state) {
            if (_listener != null)
                _listener.OnStateEnter(state);
        }
        public void callOnStateExit(StateBase state) {
            if (_listener != null)
                _listener.OnStateExit(state);
        }
        public void callOnStateEvent(StateBase state, int ev, object arg) {
            if (_listener != null)
                _listener.OnStateEvent(state, ev, arg);
        }



        // 切换动画
        public void ChangeState(string name)
        {
            // Does nothing when the controller has no Animator.
            _animator?.Play(name);
        }

        public StateController(object user, Animator animator)
        {
            _animator = animator;
            _user = user;

            setupStates();
        }

        public void setupStates()
        {
            if (_animator == null)
            {
                // Logs the owner's name, reading the owner as a MonoBehaviour, and returns.
                // _currentStates then stays null, and the StateBase objects get no controller.
                Debug.LogError((_user as MonoBehaviour).name + "的Animator没有正确设置");
                return;
            }

            // Includes behaviours of any StateBase subclass on any layer.
            var acts = _animator.GetBehaviours<StateBase>();

            for (int i = acts.Length - 1; i >= 0; i--)
            {
                acts[i].set_stateController(this);
            }

            int n = _animator.layerCount;

            // One slot per Animator layer, indexed by the layerIndex that Unity passes to
            // OnStateEnter. Calling setupStates again empties the record until states enter anew.
            _currentStates = new StateBase[n];
        }

        #region EVENT_FUNCS

        public void callStateControllerEvent(int ev)
        {
            callStateControllerEvent(ev, null);
        }
        public void callOnStateEvent(StateBase state, int ev)
        {
            callOnStateEvent(state, ev, null);
        }

        public void callStateControllerEvent(int ev, object arg)
        {
            // Layers are visited from 0 upward, and empty ones are skipped.
            for(int i=0; i<_currentStates.Length;++i)
            {
                var state = _currentStates[i];
                if (state != null)
                {
                    state.OnStateControllerEvent(ev, arg);
                }
            }
        }

        #endregion

        public T GetUser<T>()
        {
            // A direct cast, so asking for a type the owner is not throws.
            return (T)_user;
        }

        public Animator getAnimator()
        {
            return _animator;
        }

        public void setCurrentStateBase(StateBase state, int layer)
        {
            _currentStates[layer] = state;
        }

        public void clearCurrentStateBase(StateBase state, int layer)
        {
            if (_currentStates[layer] == state)
                _currentStates[layer] = null;
        }

        



        // 获得当前状态
        public StateBase GetCurrentState(int layerIndex)
        {
            // Indices past the last layer give null, and a negative index throws.
            if (layerIndex > _currentStates.Length - 1)
                return null;
            return _currentStates[layerIndex];
        }

        public int CallStateTrans(int cmd)
        {
            // Looks only at layer 0, and returns 0 when that layer has no current state.
            var state = _currentStates[0];
            if(state != null)
            {
                return state.callActionTrans(cmd);
            }

            return 0;
        }

        public int CallStateTransAll(int cmd)
        {
            // Every layer's result is discarded, and 0 is returned.
            for(int i=0; i<_currentStates.Length; ++i)
            {
                if (_currentStates[i] != null)
                {
                    _currentStates[i].callActionTrans(i, cmd);
                }
            }
            return 0;
        }

        public int CallStateTrans(int cmd, int layerIndex)
        {
            // An out-of-range layerIndex throws.
            var state = _currentStates[layerIndex];
            if (state != null)
            {
                return state.callActionTrans(layerIndex, cmd);
            }

            return 0;
        }

        //将所有层次的消息都发送一遍,按时只返回指定层的结果
        public int CallStateTransAll(int cmd, int backRetLayer)
        {
            // Example: with three layers and backRetLayer 1, all three states run the command and
            // layer 1's result comes back. When layer 1 is empty or backRetLayer is out of range,
            // 0 is returned.
            int res = 0;
            for(int i=0; i<_currentStates.Length; ++i)
            {
                StateBase state = _currentStates[i];
                if (state == null)
                {
                    continue;
                }
                if (i == backRetLayer)
                {
                    res = state.callActionTrans(i, cmd);
                }
                else
                {
                    state.callActionTrans(i, cmd);
                }
            }
            return res;
        }

        public string getStateControllerStatus()
        {
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < _currentStates.Length; ++i)
            {
                var state = _currentStates[i];
                // One line per layer, such as "layer 0 : null" for an empty slot.
                sb.Append(string.Format("layer {0} : {1}\n", i, state == null ? "null" : state._name));
            }
            return sb.ToString();
        }
    }

    public class StateEvent
    {
        /// <summary>
        /// Events must be sorted by ascending _eventTime, since passEvents and updateEvents stop at
        /// the first event later than the given time.
        /// </summary>
        public float _eventTime;    //生效时间点。
    }

    // event容器
    public class StateEvents<E, T> : IStateEvents where E : StateEvent
    {
        //存放所有事件
        private E[] _eventsData;
        //事件关联的动画
        private T _user;
        //当前事件索引。
        public int _currentEvent;

        //是否循环播放
        bool _loop;
        public bool Loop
        {
            get { return _loop; }
            set { _loop = value; }
        }

        /// <summary>
        /// Keeps the given array itself, not a copy, and starts from its first event.
        /// </summary>
        public void InitData(bool loop, E[] events)
        {
            _loop = loop;
            _eventsData = events;
            _currentEvent = 0;
        }

        List<Action<E, T>> _handlers = new List<Action<E, T>>();

        public void SetEventsHandler(Action<E, T> handler) {
            // Replaces only the first handler, whichever way it was added, and leaves the rest; on
            // an empty list it adds one.
            if (_handlers.Count == 0)
            {
                _handlers.Add(handler);
                return;
            }

            _handlers[0] = handler;
        }

        public void AddEventHandler(Action<E, T> handler) {
            _handlers.Add(handler);
        }

        public void RemoveEventHandler(Action<E, T> handler) {
            _handlers.Remove(handler);
        }

        // 设置user
        public void SetCharacter(T user) {
            // Passed to every handler as its second argument.
            _user = user;
        }

        public void initEvents()
        {
            _currentEvent = 0;
        }
        public void passEvents(float currentTime)
        {
            if (_eventsData == null)
                return;
            int loopCount = 0;
            var size = _eventsData.Length;
            var events = _eventsData;
            // Uses < so that an event exactly at currentTime is not skipped. With events at 0.2
            // and 0.5, passEvents(0.5) skips only the first, and the next updateEvents fires the
            // second.
            while (_currentEvent < size && events[_currentEvent]._eventTime < currentTime)
            {
                // Caps one call at 100 events; going past that logs an error and leaves the rest
                // for later calls.
                if (++loopCount > 100)
                {
                    SLog.Error("TechniqueEvents", "technique events execute too much !!!!");
                    break;
                }
                ++_currentEvent;
            }
        }

        //在循环过程中也会调用这个函数
        public void updateEvents(float currentTime, bool cycleFlag)
        {
            if (_eventsData == null)
                return;
            int loopCount = 0;
            var size = _eventsData.Length;
            var events = _eventsData;
            // On a new loop cycle with looping on, every event not yet fired in the previous cycle
            // fires regardless of time, then the index wraps to 0. Without looping, the index
            // stays at the end, so nothing fires again until initEvents.
            if (cycleFlag && _loop)
            {
                while (_currentEvent < size)
                {
                    for (int i = 0; i < _handlers.Count; ++i)
                    {
                        _handlers[i](events[_currentEvent], _user);
                    }
                    _currentEvent += 1;
                }
                _currentEvent = 0;
            }
            // Fires each event with a time up to currentTime through every handler in order. With
            // events at 0.1, 0.3 and 0.6, index 0 and currentTime 0.35, the first two fire and the
            // index becomes 2.
            while (_currentEvent < size && events[_currentEvent]._eventTime <= currentTime)
            {
                if (++loopCount > 100)
                {
                    SLog.Error("TechniqueEvents", "technique events execute too much !!!!");
                    break;
                }
                for (int i = 0; i < _handlers.Count; ++i)
                {
                    _handlers[i](events[_currentEvent], _user);
                }
                _currentEvent += 1;
            }
        }

    }
}
