/*
 * Dispatches named events to listeners, which receive the trigger's arguments as an object array.
 * A lazily created singleton maps each event name to an EventVector, which holds plain listeners
 * in a list and keyed listeners in a dictionary. While an event is being triggered its vector is
 * locked. Plain adds and removes are then queued and applied when the outermost trigger of that
 * event ends, while keyed adds and removes are refused with an error log. Other events stay
 * unlocked, so listeners may freely change them.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SYDENOR
{
    //消息管理器
    public class SEventManager
    {
        //只允许存在一个实例
        private static SEventManager _instance;
        private Dictionary<string, EventVector> _eventMap = new Dictionary<string, EventVector>();

        //构造函数私有化
        private SEventManager()
        {

        }

        public static SEventManager Instance
        {
            get
            {
                if ( _instance == null )
                {
                    _instance = new SEventManager();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Drops the singleton, so the next Instance access creates a new, empty manager.
        /// </summary>
        public static void Dispose()
        {
            _instance = null;
        }

        /// <summary>
        /// A null or empty key adds a plain listener, which may be added more than once and then
        /// runs once per copy. A non-empty key adds a keyed listener, and a key that is already
        /// present keeps its first action.
        /// </summary>
        public void AddEventListener(string ev, Action<object[]> actions, string key = null)
        {
            EventVector events;
            if ( _eventMap.ContainsKey(ev) )
            {
                events = _eventMap[ev];
            }
            else
            {
                events = new EventVector();
                _eventMap.Add(ev, events);
            }

            events.addEventListener(actions, key);
        }

        /// <summary>
        /// Checks only plain listeners, and not those still queued during a trigger.
        /// </summary>
        public bool HasEventListener(string ev, Action<object[]> action)
        {
            if ( _eventMap.ContainsKey(ev) && _eventMap[ev].hasEventListener(action) )
            {
                return true;
            }
            return false;
        }

        public bool HasEventListener(string ev, string key)
        {
            if ( _eventMap.ContainsKey(ev) && _eventMap[ev].hasEventListener(key) )
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// An event name with no vector is ignored, and so is an action that is not in the list.
        /// </summary>
        public void RemoveEventListener(string ev, Action<object[]> action)
        {
            if ( _eventMap.ContainsKey(ev) )
            {
                _eventMap[ev].removeEventListener(action);
            }
        }

        public void RemoveEventListener(string ev, string key)
        {
            if ( _eventMap.ContainsKey(ev) )
            {
                _eventMap[ev].removeEventListener(key);
            }
        }

        public void RemoveAllEventListener()
        {
            _eventMap.Clear();
        }

        /// <summary>
        /// Events that nobody has listened to are ignored without error.
        /// </summary>
        public void TriggerEvent(string ev, params object[] args)
        {
            if ( _eventMap.ContainsKey(ev) )
            {
                _eventMap[ev].triggerEvent(args);
            }
        }

        public void ClearEvents()
        {
            _eventMap.Clear();
            _eventMap = new Dictionary<string, EventVector>();
        }

        public string DumpStatus()
        {
            StringBuilder builder = new StringBuilder();
            foreach ( var pair in _eventMap )
            {
                builder.Append(string.Format("event : {0} >\n", pair.Key));
                builder.Append(pair.Value.ToString());
            }
            return builder.ToString();
        }

        public class EventVector
        {
            /// <summary>
            /// Keyed listeners. The dictionary is created on the first keyed add, so null means
            /// none were ever added.
            /// </summary>
            private Dictionary<string, Action<object[]>> _eventsMap;
            private List<Action<object[]>> _events = new List<Action<object[]>>();

            private Dictionary<string, Action<object[]>> getInstanceMap()
            {
                if ( _eventsMap == null )
                {
                    _eventsMap = new Dictionary<string, Action<object[]>>();
                }
                return _eventsMap;
            }

            //用来记录执行时的更新
            List<Action<object[]>> _tempDeleteList = new List<Action<object[]>>();
            List<Action<object[]>> _tempAddList = new List<Action<object[]>>();
            /// <summary>
            /// True while a trigger of this event is running, including nested triggers of the same
            /// event.
            /// </summary>
            internal bool _lock;

            void addTempDeleteList(Action<object[]> action)
            {
                _tempDeleteList.Add(action);
            }

            void addTempAddList(Action<object[]> action)
            {
                _tempAddList.Add(action);
            }

            /// <summary>
            /// Applies queued changes, removals first and then additions, appended from the last
            /// queued to the first. Because removals come first, an action queued for both removal
            /// and addition ends up in the list.
            /// </summary>
            void updateTempList()
            {
                for ( int i = _tempDeleteList.Count - 1; i >= 0; i-- )
                {
                    var action = _tempDeleteList[i];
                    _events.Remove(action);
                }
                for ( int i = _tempAddList.Count - 1; i >= 0; i-- )
                {
                    var action = _tempAddList[i];
                    _events.Add(action);
                }
                _tempAddList.Clear();
                _tempDeleteList.Clear();
            }

            /// <summary>
            /// The outermost trigger of this event unlocks it and applies the pending changes,
            /// also when a listener throws.
            /// </summary>
            internal void triggerEvent(object[] args)
            {
                // Only the call that found the vector unlocked will unlock it. A listener that
                // triggers the same event again therefore does not flush the queue in the middle
                // of dispatch.
                bool outer = !_lock;
                _lock = true;

                try
                {
                    // Runs plain listeners from the newest to the oldest, then keyed ones. A
                    // listener removed during dispatch stays in the list until the flush, so it
                    // still runs if it has not been reached yet. A listener added during dispatch
                    // first runs on the next trigger.
                    for ( int i = _events.Count - 1; i >= 0; i-- )
                    {
                        _events[i](args);
                    }
                    // Keyed changes are refused while the vector is locked, so this enumeration is
                    // not disturbed by listeners.
                    if ( _eventsMap != null )
                    {
                        foreach ( var temp in _eventsMap )
                        {
                            temp.Value(args);
                        }
                    }
                }
                finally
                {
                    if ( outer )
                    {
                        _lock = false;
                        updateTempList();
                    }
                }
            }


            internal void addEventListener(Action<object[]> action, string key)
            {
                if ( _lock )
                {
                    if ( string.IsNullOrEmpty(key) )
                    {
                        addTempAddList(action);
                    }
                    else
                    {
                        SLog.Error("EventVector", "eventVector lock! cannot add");
                    }
                    return;
                }

                if ( string.IsNullOrEmpty(key) )
                {
                    _events.Add(action);
                }
                else
                {
                    var map = getInstanceMap();
                    if ( map.ContainsKey(key) )
                    {
                        SLog.Debug("EventVector", "key exist : " + key);
                    }
                    else
                    {
                        map.Add(key, action);
                    }
                }
            }

            public override string ToString()
            {
                StringBuilder builder = new StringBuilder();
                builder.Append(string.Format("listeners = {0}\n", _events.Count));
                if ( _eventsMap != null )
                {
                    foreach ( var key in _eventsMap.Keys )
                    {
                        builder.Append(string.Format("key : {0}\n", key));
                    }
                }
                return builder.ToString();
            }

            internal bool hasEventListener(Action<object[]> action)
            {
                if ( _events.Contains(action) )
                {
                    return true;
                }

                return false;
            }

            internal bool hasEventListener(string key)
            {
                if ( _eventsMap != null )
                {
                    return _eventsMap.ContainsKey(key);
                }
                return false;
            }

            internal void removeEventListener(Action<object[]> action)
            {
                // While the vector is locked the removal is queued; otherwise the first matching
                // copy is removed.
                if ( _lock )
                {
                    addTempDeleteList(action);
                    return;
                }

                _events.Remove(action);
            }

            internal void removeEventListener(string key)
            {
                if ( _lock )
                {
                    SLog.Error("EventVector", "eventVector lock! cannot remove");
                    return;
                }

                if ( _eventsMap != null )
                {
                    _eventsMap.Remove(key);
                    return;
                }
            }

        }
    }
}
