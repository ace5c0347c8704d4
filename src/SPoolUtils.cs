using System;
using UnityEngine;

namespace SYDENOR
{
    public static class SPoolUtils
    {
        /// <summary>
        /// The result is not attached to any SObjectPool: initCount objects are preloaded, and
        /// _pool stays null, which Culling dereferences.
        /// </summary>
        public static Objects CreatePool<T>(int initCount)
        {
            SPoolOption option = new SPoolOption();
            option._initLoadCount = initCount;
            // Grows one object at a time when the pool runs empty.
            option._perloadCount = 1;
            var objects = new Objects(typeof(T), option);
            objects.initPrefab(null);
            return objects;
        }

        public static SSimplePool<T> CreateSimplePool<T>(Func<T> func, int initCount)
        {
            SPoolOption option = new SPoolOption();
            option._initLoadCount = initCount;
            option._perloadCount = 1;
            var pool = new SSimplePool<T>();
            pool.InitPrefab(func, option);
            return pool;
        }
    }
}
