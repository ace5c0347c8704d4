/*
 * Pools plain C# objects that implement PoolInterface, one Objects entry per registered type,
 * inside a MonoBehaviour that registers itself with SPools by PoolName in Awake and leaves in
 * OnDestroy. Register<T> must run before Obtain, Back or Count for that type, because the
 * type-keyed indexer throws for an unknown key. Each Objects keeps every instance in one of two
 * lists, free or obtained, and moves it between them on obtain and back. It creates new instances
 * on demand through Activator.CreateInstance. Optional coroutines, started on the owning
 * SObjectPool, periodically take back obtained objects that report inactive and destroy surplus
 * free ones.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Linq;
using UnityEngine.Assertions;

namespace SYDENOR
{
    public class SObjectPool : MonoBehaviour
    {
        private const string TAG = "SObjectPool";
        /// <summary>
        /// When empty, PoolName falls back to the GameObject name, and that value is the key SPools
        /// uses.
        /// </summary>
        public string _poolName;
        /// <summary>
        /// Keeps registration order for ToString, while _objectsMap holds the same Objects keyed by
        /// type for lookup.
        /// </summary>
        [HideInInspector]
        public List<Objects> _objectsList = new List<Objects>();

        [SerializeField] private bool _debug = false;

        protected Dictionary<Type, Objects> _objectsMap = new Dictionary<Type, Objects>();

        public bool Debug => this._debug;

        /// <summary>
        /// Throws KeyNotFoundException for a type that was never registered; Obtain, Back and Count
        /// all go through it without a check.
        /// </summary>
        public Objects this[Type prefabId] => _objectsMap[prefabId];

        /// <summary>
        /// Must not change between Awake and OnDestroy, since SPools adds and removes this pool by
        /// this value.
        /// </summary>
        public string PoolName
        {
            get
            {
                if (string.IsNullOrEmpty(_poolName))
                {
                    return name;
                }

                return _poolName;
            }
        }

        public virtual void Awake()
        {
            SPools.AddObjectPool(this);
        }

        public virtual void OnDestroy()
        {
            SPools.RemoveObjectPool(this);
            // Ends the endless cull and recycle loops that Objects.initPrefab started on this
            // component.
            StopAllCoroutines();
        }

        public bool ContainsType<T>() where T : PoolInterface
        {
            var type = typeof(T);
            return _objectsMap.ContainsKey(type);
        }

        /// <summary>
        /// 注册对象池
        /// </summary>
        public void Register<T>(SPoolOption option) where T : PoolInterface
        {
            var type = typeof(T);
            // A second Register for the same type only logs an error; the first Objects and its
            // options stay in place.
            if (_objectsMap.ContainsKey(type))
            {
                SLog.Error(TAG, "key exist : " + type);
                return;
            }

            Objects objects = new Objects(type, option);
            // Preloads _initLoadCount objects and starts any cull or recycle loop on this
            // component before the entry is stored.
            objects.initPrefab(this);
            this._objectsList.Add(objects);
            _objectsMap.Add(type, objects);
        }

        public T Obtain<T>()
        {
            // A null result, returned when the instance limit is hit without FIFO, passes through
            // this cast when T is a reference type.
            return (T) this[typeof(T)].Obtain();
        }

        public void Back(PoolInterface t)
        {
            // Looks up by runtime type, so an object must go back to the entry for its exact
            // class; an instance of a subclass registered under a base type is not found.
            var objects = this[t.GetType()];
            objects.Back(t);
        }

        public int Count<T>()
        {
            var objects = this[typeof(T)];
            // Free plus obtained; objects destroyed by culling no longer count.
            return objects.Count;
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < this._objectsList.Count; i++)
            {
                Objects state = this._objectsList[i];
                builder.Append(string.Format("[{0}] {1} \n", state.Name, state.DumpState()));
            }

            return builder.ToString();
        }
    }

    /// <summary>
    /// Settings and the free and obtained lists for one pooled type; initPrefab sets the owning
    /// pool, which Culling needs for its debug flag.
    /// </summary>
    [Serializable]
    public class Objects
    {
        /// <summary>
        /// Must have a public parameterless constructor and implement PoolInterface, since _create
        /// builds instances with Activator.CreateInstance and casts them.
        /// </summary>
        public readonly Type _type;

        [SerializeField]
        private string _name;

        /// <summary>
        /// Optional hooks: create runs once per new instance, destroy before DestroyInPool during
        /// culling, obtain and back on every move between the lists, including the FIFO reuse.
        /// </summary>
        [HideInInspector]
        public Action<PoolInterface> _onCreateCallback;

        [HideInInspector]
        public Action<PoolInterface> _onDestroyCallback;

        [HideInInspector]
        public Action<PoolInterface> _onObtainCallback;

        [HideInInspector]
        public Action<PoolInterface> _onBackCallback;

        public SPoolOption _option;

        /// <summary>
        /// Only reported by Enable and DumpState; Obtain and Back do not check it.
        /// </summary>
        [SerializeField]
        bool _enable = true;

        /// <summary>
        /// Instances ready to hand out; Obtain takes them from the end.
        /// </summary>
        List<PoolInterface> _freeList = new List<PoolInterface>();

        /// <summary>
        /// Handed-out instances in obtain order, oldest first, which the FIFO reuse depends on.
        /// </summary>
        List<PoolInterface> _obtainList = new List<PoolInterface>();

        private SObjectPool _pool;

        public static string TAG(string name)
        {
            return "Objects: " + name;
        }

        public Objects(Type type, SPoolOption option)
        {
            this._type = type;
            this._option = option;
        }

        public bool Enable => this._enable;

        public string Name
        {
            get
            {
                if (string.IsNullOrEmpty(_name))
                {
                    return _type.Name;
                }

                return _name;
            }
        }

        public int FreeCount => this._freeList.Count;

        public int ObtainCount => this._obtainList.Count;

        public int Count => _freeList.Count + _obtainList.Count;

        /// <summary>
        /// 获取闲置对象
        /// </summary>
        public PoolInterface Obtain()
        {
            PoolInterface obj;
            int lastIndex = _freeList.Count - 1;
            // With no free object and _recycleWhenObtain set, obtained objects that report
            // inactive are moved back first, which may refill the free list without creating
            // anything.
            if (lastIndex < 0 && _option._recycleWhenObtain)
            {
                RecycleAll();
                lastIndex = _freeList.Count - 1;
            }
            if (lastIndex < 0)
            {
                // The free list is empty here, so the target size equals _perloadCount: with 2,
                // two objects are created, one is handed out and one stays free. It fails at the
                // instance limit or when _perloadCount is 0 or less.
                bool expandSucceed = _expandFreeList(_freeList.Count + _option._perloadCount);
                lastIndex = (_freeList.Count - 1);

                if (!expandSucceed)
                {
                    if (_option._limitFIFO)
                    {
                        // The oldest obtained object is moved to the end and handed out again
                        // while its current holder still has it; both callbacks run. With nothing
                        // obtained, index 0 throws.
                        obj = _obtainList[0];
                        _obtainList.RemoveAt(0);
                        _obtainList.Add(obj);

                        if (_onBackCallback != null)
                        {
                            _onBackCallback(obj);
                        }

                        if (_onObtainCallback != null)
                        {
                            _onObtainCallback(obj);
                        }

                        return obj;
                    }
                    else
                    {
                        // Without FIFO the caller gets null once the limit is reached.
                        return null;
                    }
                }
            }

            // lastIndex is the end of the free list, so removing it shifts no other entries.
            obj = _handleObtain(lastIndex);
            return obj;
        }

        /// <summary>
        /// 回收 transform
        /// </summary>
        public void Back(PoolInterface t)
        {
            // Searches from the newest obtained object using Equals; an object not obtained from
            // here only logs an error.
            for (int i = _obtainList.Count - 1; i >= 0; --i)
            {
                if (_obtainList[i].Equals(t))
                {
                    _handleBack(i);
                    return;
                }
            }

            SLog.Error(TAG(Name), "back trans not in this prefabs : " + _type.Name);
        }

        /// <summary>
        /// 强制回收所有使用中
        /// </summary>
        public void ForceRecycleAll()
        {
            // Walks backwards because _handleBack removes entry i, which a forward loop would skip
            // past.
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
            for (int i = _obtainList.Count - 1; i >= 0; --i)
            {
                var trans = _obtainList[i];
                // Only objects whose IsActiveInPool reports false are taken back; the others stay
                // obtained.
                if (!trans.IsActiveInPool())
                {
                    _handleBack(i);
                }
            }
        }

        /// <summary>
        /// 修剪 从最当前 index 位置开始
        /// 回收FreeList 中的闲置对象
        /// </summary>
        public void Culling()
        {
            // Nothing is culled while the total is at or below _cullKeepCount.
            if (Count <= _option._cullKeepCount)
            {
                return;
            }

            // _pool is dereferenced here, so culling needs initPrefab to have received a pool.
            if (_pool.Debug)
            {
                SLog.Debug(TAG(Name), "culling > begin");
            }

            int count = 0;
            for (int i = _freeList.Count - 1; i >= 0; --i)
            {
                var trans = _freeList[i];
                // Stops once the total reaches _cullKeepCount or, when _perCullCount is positive,
                // after that many removals. With keep 5, per-cull 3, 8 free and 2 obtained, all
                // inactive, three are destroyed and the total ends at 7.
                if (Count <= _option._cullKeepCount || (_option._perCullCount > 0 && count >= _option._perCullCount))
                {
                    break;
                }

                // Free objects still reporting active are skipped, so the total can stay above the
                // keep count.
                if (!trans.IsActiveInPool())
                {
                    _destroy(trans);
                    // Removing at i in a backward loop leaves the lower indices still to visit
                    // unchanged.
                    _freeList.RemoveAt(i);
                    count += 1;
                }
            }
        }

        public string DumpState()
        {
            return string.Format("enable = {0}, free = {1}, obtain = {2}, total = {3}", Enable, FreeCount, ObtainCount, Count);
        }

        #region internal 

        /// <summary>
        /// Call once after construction: stores the pool, preloads _initLoadCount objects and
        /// starts the cull and recycle loops on the pool, which must then be non-null.
        /// </summary>
        public void initPrefab(SObjectPool pool)
        {
            this._pool = pool;
            if (_option._initLoadCount > 0)
            {
                _expandFreeList(_option._initLoadCount);
            }

            if (_option._cullFlag)
            {
                _pool.StartCoroutine(_cullProcess());
            }

            if (_option._autoRecycleFlag)
            {
                _pool.StartCoroutine(_recycleProcess());
            }
        }

        IEnumerator _cullProcess()
        {
            // The first pass waits one full interval; the loop runs until the pool's coroutines
            // stop.
            yield return new WaitForSeconds(_option._cullInterval);
            while (true)
            {
                Culling();
                yield return new WaitForSeconds(_option._cullInterval);
            }
        }

        IEnumerator _recycleProcess()
        {
            yield return new WaitForSeconds(_option._recycleInterval);
            while (true)
            {
                RecycleAll();
                yield return new WaitForSeconds(_option._recycleInterval);
            }
        }

        internal PoolInterface _handleObtain(int index)
        {
            var obj = _freeList[index];
            _freeList.RemoveAt(index);
            _obtainList.Add(obj);

            // Marked active after the move, so the obtain callback sees it as in use.
            obj.SetActiveInPool(true);

            if (_onObtainCallback != null)
            {
                _onObtainCallback(obj);
            }
            
            return obj;
        }

        internal void _handleBack(int index)
        {
            var obj = _obtainList[index];
            // Marked inactive after joining the free list, then the back callback runs.
            _freeList.Add(obj);
            _obtainList.RemoveAt(index);

            obj.SetActiveInPool(false);

            if (_onBackCallback != null)
            {
                _onBackCallback(obj);
            }
        }

        /// <summary>
        /// 为对象池生成对象
        /// </summary>
        private PoolInterface _create()
        {
            var obj = (PoolInterface) Activator.CreateInstance(_type);
            if (_onCreateCallback != null)
            {
                _onCreateCallback(obj);
            }
            // The create callback sees the object before it is marked inactive; every new object
            // starts inactive in the free list.
            obj.SetActiveInPool(false);
            return obj;
        }

        private void _destroy(PoolInterface t)
        {
            if (_onDestroyCallback != null)
            {
                _onDestroyCallback(t);
            }
            t.DestroyInPool();
        }

        /// <summary>
        /// newSize is the target length of the free list, not a number to add. Under the instance
        /// limit it is capped by the room left: with limit 20 and 19 in total, a target of 2
        /// becomes 1, and with 20 in total it returns false.
        /// </summary>
        private bool _expandFreeList(int newSize)
        {
            int srcSize = _freeList.Count;
            if (_option._limitInstances)
            {
                if (Count >= _option._limitCount)
                {
                    return false;
                }

                if (newSize > _option._limitCount - Count)
                {
                    newSize = _option._limitCount - Count;
                }
            }

            // A target not above the current free count logs an error and creates nothing.
            if (newSize <= srcSize)
            {
                SLog.Error(TAG(Name), "newSize less than srcSize : " + srcSize + "->" + newSize);
                return false;
            }
            
            for (int i = srcSize; i < newSize; i++)
            {
                _freeList.Add(_create());
            }

            return true;
        }

        #endregion
    }
}
