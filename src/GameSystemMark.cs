using System;
using UnityEngine;

namespace SYDENOR
{
    /// <summary>
    /// Marks a public class for auto-creation by GameSystems; the class must also implement
    /// IGameSystem.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class GameSystemMark : System.Attribute
    {
        /// <summary>
        /// Scene systems are initialised and destroyed with each GameSystemRuntime; Game systems
        /// are initialised once.
        /// </summary>
        public enum LifecycleMode
        {
            Scene,
            Game
        }

        /// <summary>
        /// Higher priority systems are created, initialised and updated first; ties run in the
        /// order the assembly lists the types.
        /// </summary>
        public int priority = 0;
        private LifecycleMode _lifeCycleMode;
        private bool _fixedUpdate;
        private bool _update;

        public GameSystemMark(LifecycleMode lifecycle, bool fixedUpdate, bool update)
        {
            _lifeCycleMode = lifecycle;
            _fixedUpdate = fixedUpdate;
            _update = update;
        }

        public LifecycleMode lifecycleMode { get { return _lifeCycleMode; } }

        public bool enableFixedUpdate { get { return _fixedUpdate; } }

        public bool enableUpdate { get { return _update; } }

    }
}
