/*
 * Uses reflection to find the exported types of this assembly that carry GameSystemMark and
 * implement IGameSystem, and creates one instance of each. Each instance is sorted into a scene or
 * game lifetime list, and into the update and fixed-update lists its mark enables. InitGameSystems
 * runs once and initializes game-lifetime systems. Scene systems are initialized through
 * OnSceneAwake when a GameSystemRuntime component wakes, and StartGameSystemRuntime creates that
 * component. The runtime then drives the update lists each frame. The finalizer destroys
 * game-lifetime systems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace SYDENOR
{
    public class GameSystems
    {
        static GameSystems _instance;

        /// <summary>
        /// Set before scanning, so a second call only logs and returns.
        /// </summary>
        bool _initFlag = false;

        /// <summary>
        /// A system can sit in both update lists, and in exactly one of the scene and game lists.
        /// </summary>
        List<IGameSystem> _updateSystems = new List<IGameSystem>();
        List<IGameSystem> _fixedUpdateSystems = new List<IGameSystem>();
        List<IGameSystem> _globalSystems = new List<IGameSystem>();
        List<IGameSystem> _sceneSystems = new List<IGameSystem>();
        Dictionary<Type, IGameSystem> _systemMap = new Dictionary<Type, IGameSystem>();
        Dictionary<IGameSystem, GameSystemMark> _systemMarkMap = new Dictionary<IGameSystem, GameSystemMark>();

        private GameSystems()
        {

        }

        public static GameSystems instance
        {
            get
            {
                if (_instance == null)
                    _instance = new GameSystems();
                return _instance;
            }
        }

        public bool initFlag { get { return _initFlag; } }

        bool select_type(Type t)
        {
            return get_mark(t) != null;
        }

        GameSystemMark get_mark(Type t)
        {
             // Passing false ignores inherited attributes, so a subclass of a marked system is
             // picked up only if it carries its own mark.
             var attrs = t.GetCustomAttributes(false);
            foreach(var attr in attrs)
            {
                var mark = attr as GameSystemMark;
                if (mark != null)
                    return mark;
            }
            return null;
        }

        void InitGameSystems()
        {
            if (_initFlag)
            {
                Debug.Log("game systems already init!");
                return;
            }
            _initFlag = true;

            // Only exported (public) types of this assembly are scanned; higher priority first, ties
            // in the assembly's order.
            var types = GetType().Assembly.GetExportedTypes().
                Where(t => select_type(t)).OrderByDescending(t => get_mark(t).priority).ToArray();

            foreach(var type in types)
            {
                var mark = get_mark(type);
                // Marked types that don't implement IGameSystem are logged and skipped.
                if (!typeof(IGameSystem).IsAssignableFrom(type))
                {
                    Debug.LogError("type " + type.Name + "not implement interface IGameSystem");
                    continue;
                }

                if (_systemMap.ContainsKey(type))
                {
                    Debug.LogError("type " + type.Name + "exists.");
                    continue;
                }

                // Activator needs a public parameterless constructor; a system type without one
                // throws here.
                var obj = Activator.CreateInstance(type) as IGameSystem;
                _systemMap.Add(type, obj);
                _systemMarkMap.Add(obj, mark);


                switch(mark.lifecycleMode)
                {
                    case GameSystemMark.LifecycleMode.Scene:
                        {
                            _sceneSystems.Add(obj);
                        }
                        break;
                    case GameSystemMark.LifecycleMode.Game:
                        {
                            _globalSystems.Add(obj);
                        }
                        break;
                }

                if(mark.enableFixedUpdate)
                {
                    _fixedUpdateSystems.Add(obj);
                }

                if (mark.enableUpdate)
                {
                    _updateSystems.Add(obj);
                }
            }

            // Runs after every system exists, in priority order, so an InitSystem can already
            // reach other systems through GetSystem.
            for (int i = 0; i < _globalSystems.Count; i++)
            {
                _globalSystems[i].InitSystem();
            }
        }

        public void StartGameSystemRuntime()
        {
            InitGameSystems();

            // Only root objects of the scene are checked for an existing runtime.
            var isGameSystemObj = SUtils.FindInSceneRootNode("GameSystemRuntime");
            if (isGameSystemObj)
            {
                Debug.LogError("GameObject name is GameSystemRuntime exists!");
                return;
            }

            var obj = new GameObject();
            // On an active GameObject, AddComponent runs Awake at once, so scene systems are
            // initialized before this method returns (and before the object is renamed).
            obj.AddComponent<GameSystemRuntime>();
            obj.name = "GameSystemRuntime";
        }

        public void OnSceneAwake()
        {
            for (int i = 0; i < _sceneSystems.Count; i++)
            {
                _sceneSystems[i].InitSystem();
            }
        }

        /// <summary>
        /// Systems are destroyed but stay in the lists, so the next OnSceneAwake reinitializes the
        /// same instances.
        /// </summary>
        public void OnSceneDestroy()
        {
            for (int i = 0; i < _sceneSystems.Count; i++)
            {
                _sceneSystems[i].DestroySystem();
            }
        }

        public void OnUpdate()
        {
            for (int i = 0; i < _updateSystems.Count; i++)
            {
                _updateSystems[i].UpdateSystem();
            }
        }

        public void OnFixedUpdate()
        {
            for (int i = 0; i < _fixedUpdateSystems.Count; i++)
            {
                _fixedUpdateSystems[i].FixedUpdateSystem();
            }
        }

        /// <summary>
        /// Scene systems receive the event before game systems, each group in priority order.
        /// </summary>
        public void SendSystemEvent(string ev, object[] args)
        {
            for (int i = 0; i < _sceneSystems.Count; i++)
            {
                _sceneSystems[i].HandleEvent(ev, args);
            }

            for (int i = 0; i < _globalSystems.Count; i++)
            {
                _globalSystems[i].HandleEvent(ev, args);
            }
        }

        public T GetSystem<T>() where T : IGameSystem
        {
            IGameSystem system;
            // The lookup key is the exact type, so asking for an interface or base type yields
            // default (null).
            _systemMap.TryGetValue(typeof(T), out system);

            if (system == null) return default(T);
            return (T)system;
        }

        /// <summary>
        /// _instance keeps the singleton reachable, so this runs only once it is no longer
        /// referenced, such as at domain unload.
        /// </summary>
        ~GameSystems()
        {
            for (int i = 0; i < _globalSystems.Count; i++)
            {
                _globalSystems[i].DestroySystem();
            }
            _instance = null;
        }
    }
}
