/*
 * Auto-created singleton that lets other code register callbacks for its awake, destroy, update,
 * fixed update and late update. Each list runs in registration order when the matching hook fires.
 * Callbacks can only be added. The loops read Count on each pass, so a callback added during a run
 * also runs in that same pass.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SYDENOR
{
    public class SceneScheduler : SSingletonAuto<SceneScheduler>
    {
        List<Action> _awakeList = new List<Action>();
        List<Action> _destroyList = new List<Action>();
        List<Action> _updateList = new List<Action>();
        List<Action> _fixUpdateList = new List<Action>();
        List<Action> _lateUpdateList = new List<Action>();

        public void AddAwakeAction(Action action)
        {
            _awakeList.Add(action);
        }
        public void AddDestroyAction(Action action)
        {
            _destroyList.Add(action);
        }
        public void AddUpdateAction(Action action)
        {
            _updateList.Add(action);
        }
        public void AddFixUpdateAction(Action action)
        {
            _fixUpdateList.Add(action);
        }
        public void AddLateUpdateAction(Action action)
        {
            _lateUpdateList.Add(action);
        }

        protected override void SingletonAwake()
        {
            // Only actions registered before the base singleton calls SingletonAwake take part in
            // this pass.
            for (int i = 0; i < _awakeList.Count; i++)
            {
                _awakeList[i]();
            }
        }
        protected override void SingletonDestroy()
        {
            for (int i = 0; i < _destroyList.Count; i++)
            {
                _destroyList[i]();
            }
        }
        void Update()
        {
            // An exception thrown by one action ends the loop, so later actions skip that frame.
            for (int i = 0; i < _updateList.Count; i++)
            {
                _updateList[i]();
            }
        }
        void FixedUpdate()
        {
            for (int i = 0; i < _fixUpdateList.Count; i++)
            {
                _fixUpdateList[i]();
            }
        }
        void LateUpdate()
        {
            for (int i = 0; i < _lateUpdateList.Count; i++)
            {
                _lateUpdateList[i]();
            }
        }
    }

}
