using System;
using System.Collections.Generic;
using UnityEngine;

namespace SYDENOR
{
    /// <summary>
    /// global singleton
    /// auto create
    /// </summary>
    public abstract class PureSingleton<T> : PureSingletonBase where T : PureSingletonBase
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    // Requires a public parameterless constructor; the first access creates the
                    // instance and runs SingletonAwake.
                    _instance = (T)Activator.CreateInstance(typeof(T));
                    _instance.SingletonAwake();
                }

                return _instance;
            }
        }

        /// <summary>
        /// The finalizer runs on the GC thread, so SingletonDestroy may run off the main thread.
        /// Only the registered instance clears the static; a collected extra instance does not.
        /// </summary>
        ~PureSingleton()
        {
            if (ReferenceEquals(_instance, this))
            {
                _instance.SingletonDestroy();
                _instance = null;
            }
        }
    }

    public abstract class PureSingletonBase
    {
        public virtual void SingletonAwake()
        {
        }

        public virtual void SingletonDestroy()
        {
        }
    }

    /// <summary>
    /// static instance, but not DontDestory
    /// exist in GameObject
    /// </summary>
    public abstract class SingletonBase : MonoBehaviour
    {
        protected virtual void SingletonAwake()
        {
        }

        protected virtual void SingletonDestroy()
        {
        }
    }

    /// <summary>
    /// Scene-placed singleton: Instance stays null until an instance's Awake runs, and a later
    /// duplicate removes only its component.
    /// </summary>
    public abstract class SSingleton<T> : SingletonBase where T : MonoBehaviour
    {
        protected static T _instance;

        public static T Instance => _instance;

        void Awake()
        {
            if (_instance != null)
            {
                SLog.Error(gameObject,
                    $"duplicate singleton:{typeof(T)}, current:{_instance.transform.GetInstanceID()}, new:{transform.GetInstanceID()}, destroy new");
                // Destroy(this) removes only the component, leaving the duplicate's GameObject in
                // the scene.
                Destroy(this);
                return;
            }

            _instance = this as T;
            SingletonAwake();
        }

        private void OnDestroy()
        {
            // Only the registered instance clears the static, so destroying a rejected duplicate
            // does not unset Instance.
            if (_instance == this)
            {
                SingletonDestroy();
                _instance = null;
            }
        }
    }

    /// <summary>
    /// global singleton (mono)
    /// auto create when call Instance(if lock, not auto create)
    /// </summary>
    public abstract class SSingletonAuto<T> : SingletonBase where T : MonoBehaviour
    {
        private static T _instance;

        /// <summary>
        /// Locks are keyed by type, so locking stops auto-creation but still returns an existing
        /// instance.
        /// </summary>
        public static HashSet<Type> _lockType = new HashSet<Type>();

        public static bool IsLock(Type t)
        {
            return _lockType.Contains(t);
        }

        public static void LockCreate(Type t)
        {
            _lockType.Add(t);
        }

        public static void UnlockCreate(Type t)
        {
            _lockType.Remove(t);
        }

        public static T Instance
        {
            get
            {
                if (!IsLock(typeof(T)))
                {
                    // Creating through Instance triggers Awake at once, which sees _instance
                    // already set, so the name is applied there and here.
                    if (_instance == null)
                    {
                        var go = new GameObject();
                        _instance = go.AddComponent<T>();
                        go.name = "(singleton) " + (typeof(T));
                    }
                }

                return _instance;
            }
        }

        private void Awake()
        {
            if (_instance == null)
            {
                _instance = this as T;
                _instance.name = "(singleton) " + (typeof(T));
            }

            // Runs for every instance, including duplicates that were not registered.
            SingletonAwake();
        }

        /// <summary>
        /// Only the registered instance clears the static; destroying a duplicate keeps Instance.
        /// </summary>
        private void OnDestroy()
        {
            SingletonDestroy();
            if (_instance == this)
            {
                _instance = null;
            }
        }
    }

    /// <summary>
    /// global singleton (mono)
    /// auto create when call Instance(if lock, not auto create)
    /// don't destroy
    /// once destroy, will lock create forever...
    /// </summary>
    public abstract class SGlobalSingleton<T> : SingletonBase where T : MonoBehaviour
    {
        /// <summary>
        /// Shared across scenes: created instances are marked DontDestroyOnLoad and survive scene
        /// loads.
        /// </summary>
        private static T _instance;
        public static HashSet<Type> _lockType = new HashSet<Type>();

        public static T Instance
        {
            get
            {
                if (!IsLock(typeof(T)))
                {
                    if (_instance == null)
                    {
                        var go = new GameObject();
                        _instance = go.AddComponent<T>();
                        go.name = "(singleton) " + (typeof(T));
                        DontDestroyOnLoad(go);
                    }
                }

                // Returns null once the type is locked and no instance exists, for example after
                // destruction.
                if (_instance == null)
                    return null;
                return _instance;
            }
        }

        public static bool IsLock(Type t)
        {
            return _lockType.Contains(t);
        }

        public static void LockCreate(Type t)
        {
            _lockType.Add(t);
        }

        public static void UnlockCreate(Type t)
        {
            _lockType.Remove(t);
        }

        private void Awake()
        {
            if (_instance == null)
            {
                _instance = this as T;
                _instance.name = "(singleton) " + (typeof(T));
                DontDestroyOnLoad(_instance.gameObject);
            }

            SingletonAwake();
        }

        /// <summary>
        /// True after the registered instance is destroyed, because its OnDestroy locks the type
        /// for good unless UnlockCreate is called.
        /// </summary>
        public static bool IsDestroy()
        {
            return IsLock(typeof(T));
        }

        private void OnDestroy()
        {
            SingletonDestroy();
            // Only the registered instance clears the static. Locking here stops Instance from
            // recreating the object during shutdown, when Unity is destroying everything.
            if (_instance == this)
            {
                _instance = null;
                LockCreate(typeof(T));
            }
        }
    }
}
