/*
 * Base of an update tree: a parent calls NodeUpdate on each child once per tick, and a node whose
 * OnNodeUpdate returns true turns inactive. After that it reports finished on every later call
 * without running any hook, until Reset reactivates it and clears its init state.
 */
using System;
using System.Collections.Generic;

namespace SYDENOR
{
    [Serializable]
    public class BaseNode
    {
        List<BaseNode> _tempChildren = null;

        /// <summary>
        /// Copies target's children into this node's reusable list, so the returned list is
        /// overwritten by the next call and a change to the children during a pass does not affect
        /// it; with no children it is empty, never null.
        /// </summary>
        public List<BaseNode> GetTempChildren(BaseNode target)
        {
            if (_tempChildren == null)
            {
                _tempChildren = new List<BaseNode>();
            }

            _tempChildren.Clear();
            var children = target._childrenNodes;
            if (children == null)
            {
                return _tempChildren;
            }

            foreach (var child in children)
            {
                _tempChildren.Add(child);
            }

            return _tempChildren;
        }

        public BaseNode _parentNodes;
        protected List<BaseNode> _childrenNodes;
        protected bool _initFlag = false;
        protected bool _activeFlag = true;

        /// <summary>
        /// An inactive node reads as finished to its parent; making it active again resumes it
        /// without another OnNodeInit, since _initFlag is kept.
        /// </summary>
        public void SetActiveFlag(bool activeflag)
        {
            _activeFlag = activeflag;
        }

        public void AddNode(BaseNode node)
        {
            if (_childrenNodes == null)
            {
                _childrenNodes = new List<BaseNode>();
            }

            _childrenNodes.Add(node);
            node.Reset();
        }

        public void ClearNodes()
        {
            _childrenNodes.Clear();
        }

        public void RemoveNode(BaseNode node)
        {
            _childrenNodes.Remove(node);
        }

        public bool IsNodeActive()
        {
            return _activeFlag;
        }

        public bool update_node() => !_activeFlag || NodeUpdate();

        public void Reset()
        {
            _initFlag = false;
            _activeFlag = true;
            OnReset();
        }

        public bool NodeUpdate()
        {
            if (!_activeFlag)
            {
                return true;
            }

            if (!_initFlag)
            {
                OnNodeInit();
                _initFlag = true;
            }

            var end = OnNodeUpdate();

            if (end)
                _activeFlag = false;


            return end;
        }

        public virtual void OnReset()
        {
        }

        public virtual void OnNodeInit()
        {
        }

        public virtual bool OnNodeUpdate()
        {
            return true;
        }
    }
}
