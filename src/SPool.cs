/*
 * Pools GameObject instances of prefabs set up in the inspector, each entry a Prefabs keyed by its
 * Name. Awake skips disabled entries and repeated names and copies the optional
 * SPoolOptionTemplate over each entry's options. It then preloads each entry through initPrefab
 * and registers the pool with SPools by PoolName. Prefabs moves each Transform between a free list
 * of inactive instances under the pool and an obtained list, activating it on obtain, and
 * reparenting it to the pool and deactivating it on back. Cull and recycle loops run as coroutines
 * on the SPool, so they end with it.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using System.Text;
using UnityEngine.Assertions;

namespace SYDENOR
{
    using UnityEngine;
    using Debug = UnityEngine.Debug;

    public class SPool : MonoBehaviour
    {
        private const string TAG = "SPool";

        /// <summary>
        /// Serialized entries in inspector order; may include disabled ones and repeated names,
        /// which ToString, GetPrefabsCount and ObtainByIndex still see.
        /// </summary>
        public List<Prefabs> _prefabOptions = new List<Prefabs>();
        /// <summary>
        /// Built in Awake from the enabled entries with unique names; the string indexer and Obtain
        /// read from it.
        /// </summary>
        private Dictionary<string, Prefabs> _prefabsMap = new Dictionary<string, Prefabs>();

        public string _poolName;

        [SerializeField]
        private bool _debug = false;

        public SDataList _prefabDataList;

        /// <summary>
        /// When set, its values replace every entry's own options in Awake.
        /// </summary>
        public SPoolOptionTemplate _optionTemplate;

        public bool Debug => this._debug;

        /// <summary>
        /// Throws KeyNotFoundException for a name not in the map; Back and Count call it without a
        /// check.
        /// </summary>
        public Prefabs this[string prefabId] => this._prefabsMap[prefabId];

        /// <summary>
        /// Key in SPools.Pools, read both on add and on remove.
        /// </summary>
        public string PoolName
        {
            get
            {
                if (string.IsNullOrEmpty(_poolName))
                {
                    return gameObject.name;
                }

                return this._poolName;
            }
        }

        private void Awake()
        {
            // Registers before the map is built; a pool whose name is already taken still builds
            // its entries but is not found through SPools.
            SPools.AddPool(this);
            for (var i = 0; i < this._prefabOptions.Count; i++)
            {
                var item = this._prefabOptions[i];
                if (!item.Enable)
                {
                    continue;
                }

                var name = item.Name;
                if (_prefabsMap.ContainsKey(name))
                {
                    SLog.Error(TAG, "key exist : " + name);
                    continue;
                }

                if (_optionTemplate != null)
                {
                    // Overwrites all option fields of the entry, so its inspector settings do not
                    // take effect when a template is assigned.
                    _optionTemplate.CopyToTarget(item._option);
                }
                // Preloads and starts the entry's loops before it becomes reachable by name.
                item.initPrefab(this);
                this._prefabsMap.Add(name, item);
            }
        }

        private void OnDestroy()
        {
            SPools.RemovePool(this);
            // Ends the cull and recycle loops each entry started on this component.
            StopAllCoroutines();
        }

        /// <summary>
        /// 获取一个随机的对象
        /// </summary>
        public Transform ObtainRandom()
        {
            var count = _prefabsMap.Count;
            // Draws from the map, which holds only the enabled entries, each name once.
            var index = UnityEngine.Random.Range(0, count);

            // Copies the values into a new list on each call; with no enabled entries Range
            // returns 0 and this index throws.
            var item = new List<Prefabs>(_prefabsMap.Values)[index];
            
            // Obtains without a parent, so the instance stays under the pool.
            return item.Obtain();
        }

        public int GetPrefabsCount()
        {
            // Counts every serialized entry, including disabled and repeated ones, matching the
            // indices ObtainByIndex accepts.
            return _prefabOptions.Count;
        }

        public Transform ObtainByIndex(int index)
        {
            // The index refers to _prefabOptions, not to the map: a disabled entry's name is
            // missing from the map and throws, a duplicate resolves to the first entry with that
            // name, and an index out of range throws.
            var item = _prefabOptions[index];
            
            return this[item.Name].Obtain();
        }
        
        /// <summary>
        /// 获取闲置对象
        /// </summary>
        public virtual Transform Obtain(string prefab)
        {
            // An unknown name logs an error and returns null, whereas Back and Count throw.
            if (!this._prefabsMap.ContainsKey(prefab))
            {
                UnityEngine.Debug.LogError("Pool中不包含 " + prefab);
                return null;
            }
            
            return this[prefab].Obtain();
        }

        /// <summary>
        /// 回收 transform
        /// </summary>
        public void Back(Transform trans, string prefab)
        {
            this[prefab].Back(trans);
        }

        public int Count(string prefab)
        {
            return this[prefab].Count;
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            // Lists every serialized entry, so a disabled one shows zero free and zero obtained.
            for (var i = 0; i < _prefabOptions.Count; i++)
            {
                var state = _prefabOptions[i];
                builder.Append(string.Format("[{0}] {1} \n", state.Name, state.DumpState()));
            }

            return builder.ToString();
        }

    }

    /// <summary>
    /// Settings and instance lists for one prefab; initPrefab must run first, because it sets the
    /// owning pool and parent that obtain, back and culling use.
    /// </summary>
    [Serializable]
    public class Prefabs
    {
        /// <summary>
        /// Instantiated for each new instance; its name is the fallback for Name.
        /// </summary>
        [SerializeField]
        private GameObject _prefab;

        [SerializeField]
        private string _name;

        [SerializeField]
        private bool _enable = true;

        /// <summary>
        /// Built once in initPrefab and yielded on every pass, so changing an interval later does
        /// not change a running loop.
        /// </summary>
        private WaitForSeconds _cullIntervalWaitInstruction;
        private WaitForSeconds _recycleIntervalWaitInstruction;

        /// <summary>
        /// Replaced field by field in SPool.Awake when a template is assigned.
        /// </summary>
        public SPoolOption _option = new SPoolOption();

        /// <summary>
        /// Free holds inactive instances ready to hand out; obtained holds handed-out ones, oldest
        /// first. Each tracked instance is in exactly one of them.
        /// </summary>
        private List<Transform> _freeList = new List<Transform>();
        private List<Transform> _obtainList = new List<Transform>();

        [HideInInspector]
        public Action<Transform> _onCreateCallback;
        [HideInInspector]
        public Action<Transform> _onDestroyCallback;
        [HideInInspector]
        public Action<Transform> _onObtainCallback;
        [HideInInspector]
        public Action<Transform> _onBackCallback;

        private SPool _pool;

        public static string TAG(string name)
        {
            return "Prefab: " + name;
        }

        /// <summary>
        /// Not serialized, so it is null at initPrefab and becomes the pool's transform; new
        /// instances are created under it.
        /// </summary>
        private Transform _prefabParent;
        
        public bool Enable => this._enable;

        public string Name
        {
            get
            {
                if (string.IsNullOrEmpty(_name))
                {
                    return _prefab.name;
                }

                return _name;
            }
        }

        public int FreeCount => this._freeList.Count;

        public int ObtainCount => this._obtainList.Count;

        public int Count => _freeList.Count + _obtainList.Count;

        public GameObject Prefab => _prefab;

        /// <summary>
        /// True only while initPrefab runs, including the preload and the create callbacks it
        /// triggers.
        /// </summary>
        public bool Creating { get; private set; }

        /// <summary>
        /// 获取闲置对象
        /// </summary>
        public Transform Obtain(Transform parent = null, Vector3 localPos = default(Vector3))
        {
            Transform trans = null;
            int lastIndex = _freeList.Count - 1;
            // Tries to take back deactivated obtained instances before creating any new one.
            if (lastIndex < 0 && _option._recycleWhenObtain)
            {
                RecycleAll();
                lastIndex = _freeList.Count - 1;
            }
            if (lastIndex < 0)
            {
                // With an empty free list the target equals _perloadCount, capped by the instance
                // limit.
                bool expandSucceed = _expandFreeList(_freeList.Count + _option._perloadCount);
                lastIndex = (_freeList.Count - 1);

                if (!expandSucceed)
                {
                    if (_option._limitFIFO)
                    {
                        // At the cap with FIFO, the oldest instance is taken from whoever holds
                        // it. Its active state is unchanged, it goes under a given parent, and the
                        // callbacks run.
                        trans = _obtainList[0];
                        _obtainList.RemoveAt(0);
                        _obtainList.Add(trans);

                        if (_onBackCallback != null)
                            _onBackCallback(trans);

                        if (_onObtainCallback != null)
                            _onObtainCallback(trans);

                        if (parent != null)
                        {
                            trans.SetParent(parent, false);
                            trans.localPosition = localPos;
                        }
                        return trans;
                    }
                    else
                    {
                        // At the limit without FIFO the caller gets null.
                        return null;
                    }
                }
            }

            trans = _handleObtain(lastIndex);
            // SetParent with worldPositionStays false keeps the prefab's local values, then
            // localPos replaces the position; with no parent the instance stays under the pool.
            if (parent != null)
            {
                trans.SetParent(parent, false);
                trans.localPosition = localPos;
            }
            return trans;
        }

        /// <summary>
        /// 回收 transform
        /// </summary>
        public void Back(Transform trans)
        {
            // While the pool is missing or inactive in the hierarchy the call does nothing: no
            // error, and the instance stays obtained.
            if (_pool != null && _pool.gameObject.activeInHierarchy)
            {
                for (int i = _obtainList.Count - 1; i >= 0; --i)
                {
                    // Uses Unity's Transform equality and searches newest first.
                    if (_obtainList[i] == trans)
                    {
                        _handleBack(i);
                        return;
                    }
                }
                SLog.Error(TAG(Name), "back trans not in this prefabs : " + _prefab.name);
            }
        }

        /// <summary>
        /// 回收 transform
        /// </summary>
        public void Remove(Transform trans)
        {
            // Stops tracking an obtained instance without deactivating, reparenting or calling
            // back; it no longer counts toward Count or the instance limit, so later obtains may
            // create more.
            if (_pool != null && _pool.gameObject.activeInHierarchy)
            {
                for (int i = _obtainList.Count - 1; i >= 0; --i)
                {
                    if (_obtainList[i] == trans)
                    {
                        _obtainList.RemoveAt(i);
                        return;
                    }
                }
                SLog.Error(TAG(Name), "back trans not in this prefabs : " + _prefab.name);
            }
        }

        /// <summary>
        /// 强制回收所有使用中
        /// </summary>
        public void ForceRecycleAll()
        {
            for (int i = _obtainList.Count - 1; i >= 0; --i)
            {
                var trans = _obtainList[i];
                //transform already was destroyed.
                if (trans == null)
                    continue;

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
                //transform already was destroyed.
                if (trans == null)
                    continue;

                // An instance whose own active flag is off is taken back; one hidden only by an
                // inactive parent stays obtained.
                if (!trans.gameObject.activeSelf)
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
                return;

            // _pool is dereferenced, so initPrefab must have run.
            if (_pool.Debug)
            {
                SLog.Debug(TAG(Name), "culling > begin");
            }

            int count = 0;
            for (int i = _freeList.Count - 1; i >= 0; --i)
            {
                var trans = _freeList[i];
                // With _perCullCount at -1 there is no per-pass cap, and free instances are
                // destroyed until the total falls to _cullKeepCount.
                if (Count <= _option._cullKeepCount || (_option._perCullCount > 0 && count >= _option._perCullCount))
                    break;

                // Only inactive free instances are destroyed; Unity destroys the GameObject at the
                // end of the frame, but the entry leaves the list at once.
                if (!trans.gameObject.activeSelf)
                {
                    if (_onDestroyCallback != null)
                    {
                        _onDestroyCallback(trans);
                    }
                    UnityEngine.Object.Destroy(trans.gameObject);
                    _freeList.RemoveAt(i);
                    count = count + 1;
                }
            }
        }

        public string DumpState()
        {
            return string.Format("enable = {0}, free = {1}, obtain = {2}, total = {3}", Enable, FreeCount, ObtainCount, Count);
        }

        #region internal 

        /// <summary>
        /// Called by SPool.Awake for each enabled entry; preloads _initLoadCount instances and
        /// starts only the loops whose flags are set.
        /// </summary>
        public void initPrefab(SPool pool)
        {
            Creating = true;
            _pool = pool;
            _prefabParent = this._prefabParent == null ? _pool.transform : this._prefabParent;
            if (_option._initLoadCount > 0)
            {
                _expandFreeList(_option._initLoadCount);
            }

            if (_option._cullFlag)
            {
                _cullIntervalWaitInstruction = new WaitForSeconds(_option._cullInterval);
                _pool.StartCoroutine(_cullProcess());
            }

            if (_option._autoRecycleFlag)
            {
                _recycleIntervalWaitInstruction = new WaitForSeconds(_option._recycleInterval);
                _pool.StartCoroutine(_recycleProcess());
            }

            Creating = false;
        }

        IEnumerator _cullProcess()
        {
            // Waits one interval before the first pass and loops until the SPool's coroutines
            // stop.
            yield return _cullIntervalWaitInstruction;
            while (true)
            {
                Culling();
                yield return _cullIntervalWaitInstruction;
            }
        }

        IEnumerator _recycleProcess()
        {
            yield return _recycleIntervalWaitInstruction;    
            while (true)
            {
                RecycleAll();
                yield return _recycleIntervalWaitInstruction;
            }
        }

        internal Transform _handleObtain(int index)
        {
            Transform trans = _freeList[index];
            _freeList.RemoveAt(index);
            _obtainList.Add(trans);
            
            // Activated before the obtain callback; the caller's parent and position are applied
            // after the callback.
            trans.gameObject.SetActive(true);
            if (_onObtainCallback != null)
            {
                _onObtainCallback(trans);
            }

            return trans;
        }

        internal void _handleBack(int index)
        {
            Transform trans = _obtainList[index];
            _obtainList.RemoveAt(index);
            _freeList.Add(trans);
            // Reparented to the pool keeping its world position, then deactivated before the back
            // callback.
            trans.SetParent(_pool.transform, true);
            trans.gameObject.SetActive(false);
            if (_onBackCallback != null)
            {
                _onBackCallback(trans);
            }
        }

        /// <summary>
        /// 为对象池生成对象
        /// </summary>
        private Transform _create(Transform parent)
        {
            Transform trans = UnityEngine.Object.Instantiate(_prefab).transform;
            // Assigning parent keeps the world position, then localPosition moves it to the
            // parent's origin.
            trans.parent = parent;
            trans.localPosition = Vector3.zero;
            
            // The create callback sees the instance with the active state it was instantiated
            // with; _expandFreeList deactivates it afterwards.
            if (_onCreateCallback != null)
            {
                _onCreateCallback(trans);
            }
            
            return trans;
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
        /// Same target-size rule as in Objects: with limit 5, total 4 and a target of 2, one
        /// instance is created.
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
                    Transform trans = _create(_prefabParent);
                    trans.gameObject.SetActive(false);
                    _freeList.Add(trans);
                }

                return true;
            }
        }

        #endregion

    }
}
