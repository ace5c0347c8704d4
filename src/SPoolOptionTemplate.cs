/*
 * A ScriptableObject asset, created from the SF/PoolOptionTemplate menu, holding the same twelve
 * settings and defaults as SPoolOption so several SPool components can share one configuration.
 * CopyToTarget overwrites every field of the target with the template's values instead of merging,
 * so each per-entry setting is replaced.
 */
using UnityEngine;

namespace SYDENOR
{
    [CreateAssetMenu(menuName = "SF/PoolOptionTemplate")]
    public class SPoolOptionTemplate : ScriptableObject
    {
        public int _initLoadCount = 0;
        public int _perloadCount = 2;
        public bool _limitInstances = false;
        public int _limitCount = 20;
        public bool _limitFIFO;
        public bool _cullFlag = false;
        public float _cullInterval;
        public int _cullKeepCount;
        public int _perCullCount = -1;
        public bool _autoRecycleFlag;
        public float _recycleInterval;
        public bool _recycleWhenObtain = false;

        /// <summary>
        /// The static and instance forms do the same copy; a null target throws
        /// NullReferenceException.
        /// </summary>
        public static void CopyToTarget(SPoolOptionTemplate template, SPoolOption target)
        {
            target._perloadCount = template._perloadCount;
            target._initLoadCount = template._initLoadCount;
            target._limitInstances = template._limitInstances;
            target._limitCount = template._limitCount;
            target._limitFIFO = template._limitFIFO;
            target._cullFlag = template._cullFlag;
            target._cullInterval = template._cullInterval;
            target._perCullCount = template._perCullCount;
            target._cullKeepCount = template._cullKeepCount;
            target._autoRecycleFlag = template._autoRecycleFlag;
            target._recycleInterval = template._recycleInterval;
            target._recycleWhenObtain = template._recycleWhenObtain;
        }

        public void CopyToTarget(SPoolOption target)
        {
            SPoolOptionTemplate.CopyToTarget(this, target);
        }
    }
}
