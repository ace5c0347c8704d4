/*
 * Composite and leaf nodes built on BaseNode. SequenceNode runs its children one after another,
 * ParallelNode updates them all on each tick, WaitSecondNode finishes after a set time, DebugNode
 * logs each hook, and ActionNode runs caller-supplied delegates. Composites reset their children
 * in OnReset, so resetting a root restarts its whole tree.
 */
using System;

namespace SYDENOR
{
    [Serializable]
    public class SequenceNode : BaseNode
    {
        /// <summary>
        /// _childrenNodes stays null until AddNode, so a node with no child has none to reset.
        /// </summary>
        public override void OnReset()
        {
            for (var i = 0; _childrenNodes != null && i < _childrenNodes.Count; i++)
            {
                _childrenNodes[i].Reset();
            }

            _currentNode = 0;
        }

        public int _nodeIndex = 0;
        private int _currentNode = 0;

        public override void OnNodeInit()
        {
            _currentNode = 0;
        }

        public override bool OnNodeUpdate()
        {
            // Only the current child is updated per call, and moving past the last child is
            // noticed on the next call, so N children that each finish at once make the sequence
            // report done on call N+1; with no children it is done at once.
            var temps = GetTempChildren(this);
            if (temps != null)
            {
                if (_currentNode >= temps.Count)
                {
                    return true;
                }


                var node = temps[_currentNode];
                var end = node.NodeUpdate();
                if (end)
                {
                    _currentNode++;
                }
            }

            return false;
        }
    }


    [Serializable]
    public class ParallelNode : BaseNode
    {
        public bool _alwaysRun;

        public ParallelNode(bool alwaysRun = false)
        {
            _alwaysRun = alwaysRun;
        }

        public override void OnReset()
        {
            for (var i = 0; _childrenNodes != null && i < _childrenNodes.Count; i++)
            {
                _childrenNodes[i].Reset();
            }
        }

        public override bool OnNodeUpdate()
        {
            var allEnd = true;
            var list = GetTempChildren(this);
            // Finished children are inactive, so NodeUpdate returns true for them without running
            // them again; the node ends once every child reports done, and an empty list ends at
            // once.
            for (var i = 0; i < list.Count; i++)
            {
                var node = list[i];
                var end = node.NodeUpdate();
                if (!end)
                {
                    allEnd = false;
                }
            }

            // With _alwaysRun the node never ends, so it stays active and keeps updating children
            // added later.
            if (_alwaysRun)
                return false;

            return allEnd;
        }
    }


    public class WaitSecondNode : BaseNode
    {
        STimer _timerForEnd = new STimer(0);
        private float _waitSecond;

        public void SetWaitSecond(float time)
        {
            _waitSecond = time;
            _timerForEnd.interval = _waitSecond;
        }

        public override void OnReset()
        {
            _timerForEnd.interval = _waitSecond;
            // Restarting in both OnReset and OnNodeInit moves the start to the first update, so
            // time between AddNode, which resets, and that update is not counted.
            _timerForEnd.Restart();
        }

        public override void OnNodeInit()
        {
            _timerForEnd.interval = _waitSecond;
            _timerForEnd.Restart();
        }

        public override bool OnNodeUpdate()
        {
            if (_timerForEnd.OverTime())
            {
                return true;
            }

            return false;
        }
    }


    public class DebugNode : BaseNode
    {
        public string _info;

        public override void OnReset()
        {
            SLog.Print("OnReset >> " + _info);
        }

        public override void OnNodeInit()
        {
            SLog.Print($"OnNodeInit >> {_info}");
        }

        public override bool OnNodeUpdate()
        {
            SLog.Print($"OnNodeUpdate >> {_info}");
            return true;
        }
    }


    public class ActionNode : BaseNode
    {
        public Action _initNode;
        public Func<bool> _updateNode;

        public override void OnReset()
        {
        }

        public override void OnNodeInit()
        {
            if (_initNode != null)
            {
                _initNode();
            }
        }

        public override bool OnNodeUpdate()
        {
            // Without an update delegate the action finishes on its first update; otherwise it
            // runs until the delegate returns true.
            if (_updateNode == null)
                return true;
            return _updateNode.Invoke();
        }
    }
}
