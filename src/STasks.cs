/*
 * Runs tasks through executors, and each task belongs to at most one executor, recorded in
 * _currExecutor. AddAction attaches a task and resets its flags. The first UpdateTasks after that
 * calls Enter, and every update calls Execute. An update in which EndTask was called runs
 * Exit(false), detaches the task and drops it from the list, while RemoveAction and ClearActions
 * run Exit(true) instead. TaskWarp adapts delegates to this cycle, adding an optional interval
 * timer and run count, and the static Create methods fill it in for common cases.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SYDENOR
{
    public class STasks
    {
        public class TaskBase
        {
            /// <summary>
            /// 任务是否正在执行
            /// </summary>
            internal bool _initFlag = false;

            /// <summary>
            /// 当前的执行者
            /// </summary>
            public TaskExecutor _currExecutor;

            /// <summary>
            /// 任务是否已经执行结束
            /// </summary>
            internal bool _endFlag = false;
            /// <summary>
            /// True from AddAction until Exit runs, including the time before Enter.
            /// </summary>
            public bool isExecuting { get { return _currExecutor != null; } }

            // 派生类重载的进入回调
            public virtual void Enter() { }
            // 派生类重载的逻辑执行
            public virtual void Execute() { }
            // 派生类重载的退出回调
            public virtual void Exit(bool interrupt) { }

            // 派生类调用, 标记任务结束
            protected void EndTask()
            {
                _endFlag = true;
            }

            //////////////////////////////////////////////////////////////
            // 被执行器调用的回调
            internal void callInit(TaskExecutor executor)
            {
                // Clearing _initFlag makes the next callUpdate run Enter again, which is how
                // re-adding a task restarts it.
                _currExecutor = executor;

                _endFlag = false;
                _initFlag = false;
            }

            internal void callExit(bool interrupt)
            {
                // Exit runs before the executor is cleared, so it still sees isExecuting as true.
                Exit(interrupt);
                _currExecutor = null;
            }

            /// <summary>
            /// 第一次执行时执行Enter函数
            /// 如果调用了EndTask, 则调用Exit, 否者下次仍然会执行Execute
            /// </summary>
            internal bool callUpdate()
            {
                // Enter waits for the first update, so a task removed before any update gets
                // Exit(true) without ever getting Enter.
                if (_initFlag == false)
                {
                    Enter();
                    _initFlag = true;
                }

                Execute();

                // EndTask called in Enter still lets Execute run once before Exit.
                if(_endFlag)
                {
                    callExit(false);
                    return true;
                }

                return false;
            }
        }

        








        public class TaskExecutor
        {
            protected List<TaskBase> _currTasks = new List<TaskBase>();
            /// <summary>
            /// Scratch copy of the task list; it grows to match the task count and is never shrunk.
            /// </summary>
            TaskBase[] _copyTasks = new TaskBase[5];

            public void UpdateTasks()
            {
                // 遍历任务
                // 逐个遍历就可以了
                int c = _currTasks.Count;
                if(_copyTasks.Length < c)
                {
                    _copyTasks = new TaskBase[c];
                }
                // Iterating a copy lets callbacks add or remove tasks. Tasks added now are not in
                // the copy and first run on the next call, and the copy runs from the newest task
                // to the oldest.
                _currTasks.CopyTo(0, _copyTasks, 0, c);

                // A task removed or cleared from this executor during the loop is skipped, and a
                // finished task is removed by itself, not by its index in the copy.
                for (int i=c-1; i>=0; --i)
                {
                    var task = _copyTasks[i];
                    if (task._currExecutor != this)
                    {
                        continue;
                    }

                    bool result = task.callUpdate();

                    if(result)
                    {
                        _currTasks.Remove(task);
                    }
                }
            }

            //清除所有的action
            public void ClearActions()
            {
                // Every task gets Exit(true), newest first, before the list is emptied.
                for(int i=_currTasks.Count-1; i>=0; --i)
                {
                    _currTasks[i].callExit(true);
                }

                _currTasks.Clear();
            }

            //获取action数量
            public int GetActioinCount()
            {
                return _currTasks.Count;
            }

            public bool IsEmpty()
            {
                return _currTasks.Count <= 0;
            }

            //插入action
            public void AddAction(TaskBase task)
            {
                // 已经在当前执行者中, 重新初始化
                if (task._currExecutor == this)
                {
                    task.callInit(this);
                    return;
                }

                // 出错
                if (task._currExecutor != null)
                {
                    SLog.Error("STasks", "task in other executer : " + task._currExecutor + " current is " + this);
                    return;
                }


                // Only logs an error; the task is still added.
                if(_currTasks.Count >100)
                {
                    SLog.Error("STasks", "_currTasksCount too big : " + _currTasks.Count);
                }

                task.callInit(this);
                _currTasks.Add(task);
            }

            //删除action
            public void RemoveAction(TaskBase task)
            {
                if (task == null)
                {
                    return;
                }
                // Tasks not attached to this executor are ignored.
                if(task._currExecutor != this)
                {
                    // task 还在其他执行器中
                    return;
                }

                _currTasks.Remove(task);
                task.callExit(true);
            }
        }



        // 创建一个任务的执行者
        public static TaskExecutor CreateTaskExecutor()
        {
            return new TaskExecutor();
        }

        //创建定时器类型的任务
        public static TaskWarp CreateTask(Action enter, Func<bool> execute, Action<bool> exit, float interval, int count)
        {
            return new TaskWarp
            {
                _enterCallback = enter,
                _executeCallback = execute,
                _exitCallback = exit,
                _executeCount = count,
                _interval = interval
            };
        }

        //创建updateUpdateAction类型的任务
        public static TaskWarp CreateTask(Action enter, Func<bool> execute, Action<bool> exit)
        {
            return new TaskWarp
            {
                _enterCallback = enter,
                _executeCallback = execute,
                _exitCallback = exit
            };
        }

        //简单效果: 创建一个延迟单次回调
        public static TaskWarp CreateDelayCallbackTask(Func<bool> execute, float delay)
        {
            // Enter starts the timer with delay. Once the timer reports overTime, the callback
            // runs and the count drops from 1 to 0, so the task ends after that single run
            // whatever the callback returns.
            return new TaskWarp
            {
                _executeCallback = execute,
                _interval = delay,
                _executeCount = 1
            };
        }



        // 会在每一帧都收到回调, 直到返回true或者取消任务
        public static TaskWarp CreateUpdateTask(Func<bool> execute)
        {
            // Interval and count stay at -1, so the callback runs on every update until it returns
            // true.
            return new TaskWarp
            {
                _executeCallback = execute
            };
        }

        //简单效果: 创建一个每隔interval回调的task, 直到返回true或者取消任务
        public static TaskWarp CreateUpdateTask(Func<bool> execute, float interval)
        {
            return new TaskWarp
            {
                _executeCallback = execute,
                _interval = interval
            };
        }

        public class TaskWarp : TaskBase
        {
            public Action _enterCallback;
            public Func<bool> _executeCallback;
            public Action<bool> _exitCallback;

            public float _interval = -1; // = -1表示每帧调用; > 0 表示每隔_interval调用
            public int _executeCount = -1; // 每次调用次减1, 当减到0的时候会结束，如果=-1表示无限次数

            public int _currentCount; // 当前剩余的次数
            STimer _timerForExecute = new STimer();

            public override void Enter()
            {
                if (_enterCallback != null)
                {
                    _enterCallback();
                }

                // Enter copies _executeCount into _currentCount, so every restart gets the full
                // count. A count of 0 still allows one run, since the check comes after the first
                // decrement to -1.
                _currentCount = _executeCount;
                // An interval of 0 takes the timed path too.
                if (_interval >= 0)
                {
                    _timerForExecute.Restart(_interval);
                }
            }

            public override void Execute()
            {
                if (_interval < 0)
                {
                    // 没有设置时间, 下次执行
                    if (_executeCallback != null && _executeCallback())
                    {
                        EndTask();
                    }

                    // Tests the configured _executeCount, so a count of -1 never counts down. With
                    // count 3 and no interval, the callback runs on three updates and the third
                    // one ends the task.
                    if (_executeCount >= 0)
                    {
                        _currentCount--;
                        // 设置了执行次数
                        if (_currentCount <= 0)
                        {
                            EndTask();
                        }
                    }
                }
                else
                {
                    // Until the timer reports overTime, nothing runs and no count is used up.
                    if (_timerForExecute.overTime)
                    {
                        if (_executeCallback != null && _executeCallback())
                        {
                            EndTask();
                        }

                        if (_executeCount >= 0)
                        {
                            _currentCount--;
                            // 设置了执行次数
                            if (_currentCount <= 0)
                            {
                                EndTask();
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// interrupt is true when the task comes from RemoveAction or ClearActions, and false
            /// after EndTask.
            /// </summary>
            public override void Exit(bool interrupt)
            {
                if (_exitCallback != null)
                {
                    _exitCallback(interrupt);
                }
            }
        }
    }
}
