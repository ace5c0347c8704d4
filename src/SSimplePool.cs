/*
 * Pools values of any T built by a factory passed to InitPrefab, with no GameObject handling,
 * coroutines or culling. Obtain takes from a free list, creating _perloadCount more when it is
 * empty, within the instance limit and FIFO settings of SPoolOption. Back and the recycle methods
 * move items from the obtained list back to the free list. The callbacks receive items as object,
 * so value types arrive boxed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace SYDENOR
{
    [Serializable]
    public class SSimplePool<T>
    {
        [SerializeField]
        private string _name;

        [SerializeField]
        private bool _enable = true;

        /// <summary>
        /// Until InitPrefab replaces it, the factory returns default(T), so a pool used without it
        /// fills with default values.
        /// </summary>
        private Func<T> _createPrefabFunc = () => default(T);

        /// <summary>
        /// InitPrefab stores the passed option object itself, so later changes to that object
        /// affect this pool.
        /// </summary>
        public SPoolOption _option = new SPoolOption();

        private List<T> _freeList = new List<T>();
        private List<T> _obtainList = new List<T>();

        [HideInInspector]
        public Action<object> _onCreateCallback;
        [HideInInspector]
        public Action<object> _onDestroyCallback;
        [HideInInspector]
        public Action<object> _onObtainCallback;
        [HideInInspector]
        public Action<object> _onBackCallback;

        public static string TAG(string name)
        {
            return "Prefab: " + name;
        }
        
        public bool Enable => this._enable;

        /// <summary>
        /// No fallback: Name is null unless set in the inspector, and it appears only in log tags.
        /// </summary>
        public string Name => this._name;

        public int FreeCount => this._freeList.Count;

        public int ObtainCount => this._obtainList.Count;

        public int Count => _freeList.Count + _obtainList.Count;

        /// <summary>
        /// 获取闲置对象
        /// </summary>
        public T Obtain(Transform parent = null, Vector3 localPos = default(Vector3))
        {
            T trans = default(T);
            int lastIndex = _freeList.Count - 1;
            // _recycleWhenObtain is not consulted here; an empty free list goes straight to
            // expansion.
            if (lastIndex < 0)
            {
                // The free list is empty, so this asks for _perloadCount items capped by the
                // limit: with limit 3, total 2 and per-load 2, one item is created.
                bool expandSucceed = _expandFreeList(_freeList.Count + _option._perloadCount);
                lastIndex = (_freeList.Count - 1);

                if (!expandSucceed)
                {
                    if (_option._limitFIFO)
                    {
                        // Hands the oldest obtained item out again to a second holder; with
                        // nothing obtained this index throws.
                        trans = _obtainList[0];
                        _obtainList.RemoveAt(0);
                        _obtainList.Add(trans);

                        if (_onBackCallback != null)
                            _onBackCallback(trans);

                        if (_onObtainCallback != null)
                            _onObtainCallback(trans);

                        return trans;
                    }
                    else
                    {
                        // At the limit without FIFO the caller receives default(T).
                        return default(T);
                    }
                }
            }

            trans = _handleObtain(lastIndex);
            return trans;
        }

        /// <summary>
        /// 回收 transform
        /// </summary>
        public void Back(T trans)
        {
            for (int i = _obtainList.Count - 1; i >= 0; --i)
            {
                // Equals is called on the stored item, newest first; an item not found only logs
                // an error.
                if (_obtainList[i].Equals(trans))
                {
                    _handleBack(i);
                    return;
                }
            }
            SLog.Error(TAG(this.Name), "back trans not in this prefabs : " + this.Name);
        }


        /// <summary>
        /// 强制回收所有使用中
        /// </summary>
        public void ForceRecycleAll()
        {
            for (int i = _obtainList.Count - 1; i >= 0; --i)
            {
                _handleBack(i);
            }
        }

        /// <summary>
        /// 回收已经使用完毕的
        /// </summary>
        public void RecycleAll()
        {
            // Items have no in-use flag here, so every obtained item is taken back, the same as
            // ForceRecycleAll.
            for (int i = _obtainList.Count - 1; i >= 0; --i)
            {
                _handleBack(i);
            }
        }

        public string DumpState()
        {
            return string.Format("enable = {0}, free = {1}, obtain = {2}, total = {3}", Enable, FreeCount, ObtainCount, Count);
        }

        #region internal 


        /// <summary>
        /// Sets the factory and option object, then preloads _initLoadCount items by calling the
        /// factory that many times.
        /// </summary>
        public void InitPrefab(Func<T> createFunc, SPoolOption option)
        {
            _createPrefabFunc = createFunc;
            _option = option;
            if (_option._initLoadCount > 0)
            {
                _expandFreeList(_option._initLoadCount);
            }
        }

        internal T _handleObtain(int index)
        {
            T trans = _freeList[index];
            _freeList.RemoveAt(index);
            _obtainList.Add(trans);
            
            // Items carry no active state; the obtain callback is the only hook on hand-out.
            if (_onObtainCallback != null)
            {
                _onObtainCallback(trans);
            }

            return trans;
        }

        internal void _handleBack(int index)
        {
            T trans = _obtainList[index];
            _freeList.Add(trans);
            _obtainList.RemoveAt(index);
            if (_onBackCallback != null)
            {
                _onBackCallback(trans);
            }
        }

        /// <summary>
        /// 为对象池生成对象
        /// </summary>
        private T _create(Transform parent)
        {
            var newObj = _createPrefabFunc.Invoke();
            if (_onCreateCallback != null)
            {
                _onCreateCallback(newObj);
            }
            return newObj;
        }

        private void _destroy(Transform trans)
        {
            if (_onDestroyCallback != null)
            {
                _onDestroyCallback(trans);
            }
            UnityEngine.Object.Destroy(trans.gameObject);
        }

        /// <summary>
        /// newSize is the target length of the free list; a target at or below the current free
        /// count logs an error and adds nothing.
        /// </summary>
        private bool _expandFreeList(int newSize)
        {
            int srcSize = _freeList.Count;

            if (_option._limitInstances)
            {
                if (Count >= _option._limitCount)
                    return false;
                else if (newSize > (_option._limitCount - Count))
                    newSize = (_option._limitCount - Count);
            }

            if (newSize <= srcSize)
            {
                SLog.Error(TAG(Name), "newSize less than srcSize : " + srcSize + "->" + newSize);
                return false;
            }
            else
            {
                for (int i = srcSize; i < newSize; i++)
                {
                    var obj = _create(null);
                    _freeList.Add(obj);
                }

                return true;
            }
        }
        #endregion
    }
}
