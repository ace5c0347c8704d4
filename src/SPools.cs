/*
 * A process-wide registry of SPool and SObjectPool components, each kind in its own static
 * dictionary keyed by PoolName. Pools add themselves in Awake and remove themselves in OnDestroy.
 * A second pool with a taken name only logs an error and stays unregistered. Removal is by name
 * alone, so destroying that unregistered pool removes the entry of the pool holding the name.
 */
using System.Collections.Generic;
using System.Text;

namespace SYDENOR
{
    public class SPools
    {
        /// <summary>
        /// Static, so entries outlive scene changes until each pool's OnDestroy removes them.
        /// </summary>
        public static readonly Dictionary<string, SPool> Pools = new Dictionary<string, SPool>();
        public static readonly Dictionary<string, SObjectPool> ObjectPools = new Dictionary<string, SObjectPool>();

        public static SPool GetPool(string id)
        {
            // Throws KeyNotFoundException for an unknown or already removed name.
            return Pools[id];
        }

        public static void AddPool(SPool pool)
        {
            var key = pool.PoolName;
            if (Pools.ContainsKey(key))
            {
                SLog.Error("SPools", "key exists : " + key);
                return;
            }
            Pools[key] = pool;
        }

        public static void RemovePool(SPool pool)
        {
            var key = pool.PoolName;
            Pools.Remove(key);
        }
        
        public enum DumpStateType
        {
            Delault,
            Transform,
            Object,
        }

        /// <summary>
        /// Delault prints both kinds, Transform only SPool entries and Object only SObjectPool
        /// entries, each followed by the pool's own ToString.
        /// </summary>
        public static string DumpState(DumpStateType stateType = DumpStateType.Delault)
        {
            StringBuilder builder = new StringBuilder();
            if (stateType == DumpStateType.Delault || stateType == DumpStateType.Transform)
            {
                foreach (var pair in Pools)
                {
                    var poolName = pair.Key; 
                    builder.Append(string.Format("pool : {0} >\n", poolName));
                    builder.Append(pair.Value.ToString());
                }
            }
            
            if (stateType == DumpStateType.Delault || stateType == DumpStateType.Object)
            {
                foreach (var pair in ObjectPools)
                {
                    builder.Append('\n');
                    var poolName = pair.Key; 
                    builder.Append(string.Format("objPool : {0} >\n", poolName));
                    builder.Append(pair.Value.ToString());
                }
            }
            return builder.ToString();
        }

        public static void AddObjectPool(SObjectPool pool)
        {
            var key = pool.PoolName;
            if (ObjectPools.ContainsKey(key))
            {
                SLog.Error("SObjectPools", "key exists : " + key);
                return;
            }
            ObjectPools[key] = pool;
        }

        public static void RemoveObjectPool(SObjectPool pool)
        {
            var key = pool.PoolName;
            ObjectPools.Remove(key);
        }
    }
}
