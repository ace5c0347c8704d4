/*
 * A poolable step run by SMicroActions. _action calls Init on its first run, Action on every run,
 * and End on the run where Next has been called, then returns true. _reset calls End only for a
 * started action, then Cancel, and clears both flags for reuse.
 */
using System;
using UnityEngine;

namespace SYDENOR
{
    public class SMicroAction : PoolInterface
    {
        bool _inPool = false;
        public void SetActiveInPool(bool active)
        {
            _inPool = active;
        }

        public bool IsActiveInPool()
        {
            return _inPool;
        }

        public void DestroyInPool()
        {
            
        }

        bool _initFlag = false;
        bool _endFlag = false;

        // 给派生类调用的接口
        public void Next()
        {
            // Calling Next before the first Init does nothing, and calling it from Action ends the
            // action in that same run.
            if(_initFlag)
            {
                _endFlag = true;
            }
        }

        // 动作开始时调用
        public virtual void Init() { }

        // 准备好之后会在每帧被执行
        public virtual void Action() { }

        // 动作执行结束回调
        public virtual void End() { }

        // 动作被取消时回调
        public virtual void Cancel() { }

        public bool _action()
        {
            if(_initFlag == false)
            {
                // 初始化
                _initFlag = true;
                _endFlag = false;
                Init();
            }

            Action();

            if(_endFlag)
            {
                _initFlag = false;
                End();
            }

            return _endFlag;
        }

        public void _reset()
        {
            if(_initFlag)
            {
                End();
            }

            Cancel();

            _initFlag = false;
            _endFlag = false;
        }
    }
}
