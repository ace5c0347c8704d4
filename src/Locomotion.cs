/*
 * Holds at most one LocomotionAction per LocomotionType slot in an array sized from the enum,
 * creating each one lazily, and also records created actions by class in a map that only the state
 * string reads. Running and removing look an action up by slot and hand it to the base class's add
 * and remove methods, while the running check reads the action's own _inAction flag. Awake must
 * run before any call, since it allocates the array, and a slot must be filled by
 * GetOrCreateLocomotionAction before RunLocomotionAction has a real action to pass on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SYDENOR
{
    public class Locomotion : LocomotionBase
    {
        public enum LocomotionType
        {
            ActionPathFindNative = 0,
            ActionMoveTo,
            ActionPlaneXZRotTo,
            ActionMoveDirect,
           
        }
        
        Dictionary<Type, LocomotionAction> _actionMap = new Dictionary<Type, LocomotionAction>();
        [NonSerialized]
        private LocomotionAction[] allActions;

        protected virtual void Awake()
        {
            // Length is the last enum value plus one, so a value added after ActionMoveDirect
            // needs this bound changed or it indexes past the end.
            allActions = new LocomotionAction[(int) LocomotionType.ActionMoveDirect+1];
        }

        public T GetOrCreateLocomotionAction<T>(LocomotionType type) where T : LocomotionAction
        {
            // A filled slot is returned as is: if it holds a class other than T, the as-cast
            // yields null rather than creating a new action.
            var action = allActions[(int)type];
            var actionType = typeof(T);
            if (action == null)
            {
                // Activator.CreateInstance needs T to have a public parameterless constructor.
                action = Activator.CreateInstance(actionType) as T;
                allActions[(int)type] = action;
                // The map is keyed by T, so creating the same class in two slots leaves one entry
                // pointing at the later action.
                _actionMap[actionType] = action;
            }
            return action as T;
        }
        public T RunLocomotionAction<T>(LocomotionType type, bool forceAdd = false) where T : LocomotionAction
        {
            LocomotionAction action = allActions[(int)type];
            AddLocomotionAction(action, forceAdd);
            return action as T;
        }

        public bool CheckLocomotionActionRunning(LocomotionType type)
        {
            LocomotionAction action = allActions[(int)type];
            if (action == null)
                return false;
            return action._inAction;
        }

   
        public void RemoveLocomotionAction<T>(LocomotionType type) where T : LocomotionAction
        {
           RemoveLocomotionAction(type);
        }  
        
        public void RemoveLocomotionAction( LocomotionType type)
        {
            LocomotionAction action = allActions[(int) type];
            // An empty slot is skipped; the action stays in its slot after removal and can be run
            // again.
            if (action != null)
                RemoveLocomotionAction(action);
        }


        /// <summary>
        /// Lists the types of the actions made by GetOrCreateLocomotionAction, then the base state.
        /// </summary>
        public override string GetStateString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            sb.Append("actionMap : ");
            foreach (var actionType in _actionMap.Keys)
            {
                sb.Append(actionType.Name)
                    .Append(", ");
            }
            sb.Append('\n');
            sb.Append(base.GetStateString());
            return sb.ToString();
        }
    }
}
