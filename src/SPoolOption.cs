using System;
using UnityEngine;

namespace SYDENOR
{
    [Serializable]
    public class SPoolOption
    {
        /// <summary>
        /// 从 0 to 无限. 在初始化对象池是 预ß实例化的 对象数量
        /// </summary>
        public int _initLoadCount = 0;

        /// <summary>
        /// Growth step when the free list is empty. A value of 0 or less makes growth fail, so
        /// Obtain returns null or falls back to FIFO.
        /// </summary>
        public int _perloadCount = 2;

        /// <summary>
        /// 限制使用上线
        /// </summary>
        public bool _limitInstances = false;

        /// <summary>
        /// 限制对象上线数量
        /// </summary>
        public int _limitCount = 20;

        /// <summary>
        /// 限制对象上线之后, 是否使用先进先出逻辑
        /// </summary>
        public bool _limitFIFO;

        /// <summary>
        /// i 闲置太久 的对象,定时做删除并释放内存
        /// </summary>
        /// <remarks>可用于减少游戏峰值内存,但需注意避免GC买单</remarks>
        public bool _cullFlag = false;

        /// <summary>
        /// int(每隔 _cullInterval 秒, 就会轮询一次所有对象, 回收闲置对象)
        /// </summary>
        public float _cullInterval;

        /// <summary>
        /// 执行幸喜回收的时候, 至少保留的对象数量
        /// </summary>
        public int _cullKeepCount;

        /// <summary>
        /// 每次清理最多回收的个数, -1 表示不限制
        /// </summary>
        public int _perCullCount = -1;

        /// <summary>
        /// 过一段时间之后,未回收的对象,自动回收
        /// </summary>
        public bool _autoRecycleFlag;

        public float _recycleInterval;
        
        public bool _recycleWhenObtain = false;
    }
}
