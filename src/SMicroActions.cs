/*
 * Runs queued SMicroAction objects in separate passes, each an ordered list processed once per
 * UpdateActions call, with pass 0 first. Within a pass only the oldest pending action runs. When
 * it finishes, it is removed and handed back to the optional pool, and the next one runs in the
 * same update. CreatePass must be called before anything else, since _passArray stays null until
 * then. A lock set during updatePass makes pushes, removals and clears made from inside a running
 * action fail with a logged error.
 */
using System.Collections.Generic;
using UnityEngine;

using System.Text;

namespace SYDENOR
{
    public class SMicroActions
    {
        public class Pass
        {
            public SMicroActions _parent;
            public List<SMicroAction> _list = new List<SMicroAction>(6);
            bool _lock = false;

            public void pushAction(SMicroAction action)
            {
                // Rejected during updatePass, so an action cannot queue another from its own
                // Action; the rejected action is dropped.
                if (_lock)
                {
                    SLog.Error("MicroActions.Pass", "遍历过程中不能添加动作");
                    return;
                }

                // New actions go to the front and updatePass walks from the back, so actions run
                // in push order. Pushing A then B gives [B, A], and A runs first.
                _list.Insert(0, action);
            }

            public T findAction<T>() where T : SMicroAction
            {
                // Searches from the back, so the earliest pushed match is returned, or null when
                // there is none.
                for (int i = _list.Count - 1; i >= 0; i--)
                {
                    if (_list[i] is T)
                    {
                        return _list[i] as T;
                    }
                }

                return default(T);
            }

            public void removeAction<T>() where T : SMicroAction
            {
                if(_lock)
                {
                    SLog.Error("MicroActions.Pass", "遍历过程中不能添加动作");
                    return;
                }

                // Removes every action of type T, not just the first one.
                for(int i=_list.Count-1; i>=0; --i)
                {
                    if(_list[i] is T)
                    {
                        // As clearPass: End only if it started, then Cancel, and back to the pool.
                        var action = _list[i];
                        action._reset();
                        _list.RemoveAt(i);
                        if(_parent._actionPool != null)
                        {
                            _parent._actionPool.Back(action);
                        }
                    }
                }
            }

            public void updatePass()
            {
                _lock = true;
                // With [C, B, A], A runs first. If A reports its end, it is removed and B runs in
                // the same update; if B does not end, the loop stops and C waits.
                for (int i = _list.Count-1; i >= 0; i--)
                {
                    var action = _list[i];

                    bool endFlag = action._action();

                    if (!endFlag)
                    {
                        break;
                    }

                    // Walking down the list keeps the lower indices valid after RemoveAt.
                    _list.RemoveAt(i);
                    if(_parent._actionPool != null)
                    {
                        _parent._actionPool.Back(action);
                    }
                }


                _lock = false;
            }

            public void clearPass()
            {
                if(_lock)
                {
                    SLog.Error("MicroActions.Pass", "遍历过程中不能修改动作列表");
                    return;
                }
                for (int i = _list.Count - 1; i >= 0; --i)
                {
                    var action = _list[i];

                    action._reset();
                    if(_parent._actionPool != null)
                    {
                        _parent._actionPool.Back(action);
                    }
                }
                _list.Clear();
            }
        }


        Pass[] _passArray;
        SObjectPool _actionPool;

        /// <summary>
        /// Without a pool, finished or removed actions are simply dropped.
        /// </summary>
        public SMicroActions(SObjectPool pool = null)
        {
            _actionPool = pool;
        }

        public void CreatePass(int count)
        {
            // Calling this again replaces every pass, dropping any queued actions without
            // resetting them.
            _passArray = new Pass[count];
            for (int i = 0; i < count; i++)
            {
                _passArray[i] = new Pass();
                _passArray[i]._parent = this;
            }
        }

        public void PushAction(SMicroAction action, int pass = 0)
        {
            // A pass index out of range throws.
            _passArray[pass].pushAction(action);
        }

        public void RemoveAction<T>(int pass = 0) where T : SMicroAction
        {
            _passArray[pass].removeAction<T>();
        }

        public T FindAction<T>(int pass = 0) where T : SMicroAction
        {
            return _passArray[pass].findAction<T>();
        }

        public void ClearActions(int pass = 0)
        {
            _passArray[pass].clearPass();
        }
        
        public void UpdateActions()
        {
            // 遍历执行
            for (int i = 0; i < _passArray.Length; ++i)
            {
                _passArray[i].updatePass();
            }
        }

        public string GetSActions()
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < _passArray.Length; ++i)
            {
                sb.Append(string.Format("pass : {0} >\n", i));
                // Listed in run order: the last in the list runs first.
                var list = _passArray[i]._list;
                for (int j = list.Count - 1; j >= 0; --j)
                {
                    sb.Append(string.Format("  {0}\n", list[j].GetType().Name));
                }
            }

            return sb.ToString();
        }
    }
}
