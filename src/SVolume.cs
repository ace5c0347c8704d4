/*
 * A volume gathers its child SVolumeCell triggers and counts how many cells the target is inside.
 * It reports to SVolumeManager only on the first entry and the last exit. The manager groups
 * volumes by _volumeGroupId, picks one volume per group by priority, and calls OnVolumeActive or
 * OnVolumeInactive, which pass the event to an optional SVolumeReceiver on the same object.
 */
using System.Collections.Generic;
using UnityEngine;
namespace SYDENOR
{
    /// <summary>
    /// 体积区块
    /// </summary>
    public class SVolume : MonoBehaviour
    {
        private const string TAG = "SVolume";
        [Header("所属的group，不填写为默认group")]
        public string _volumeGroupId;
        [Header("体积优先级 越高越优先")]
        public int _priority;

        /// <summary>
        /// Cells compare entering colliders to this tag; an empty tag means no cell ever triggers.
        /// </summary>
        public string _volumeTriggerTag = "player";
        SVolumeReceiver _receiver;

        public List<SVolumeCell> _cells = new List<SVolumeCell>();
        void func_register_cells()
        {
            // Includes inactive children and any cell on this object itself; it is called only
            // from Awake, since AddRange would append duplicates.
            var list = GetComponentsInChildren<SVolumeCell>(true);
            _cells.AddRange(list);
            for (var i = 0; i < list.Length; i++)
            {
                list[i].volume = this;
            }
        }

        /// <summary>
        /// Shared by all cells: a target inside two overlapping cells raises it to 2, and the
        /// volume is exited only when both cells report an exit.
        /// </summary>
        int _cellsIn;
        /// <summary>
        /// Called once per cell entered; the volume is entered with its first cell and exited with
        /// its last.
        /// </summary>
        public void trigger_cell_enter()
        {
            if (_cellsIn++ == 0)
                SSingleton<SVolumeManager>.Instance.TriggerEnterVolume(this);
        }

        public void trigger_cell_exit()
        {
            if (--_cellsIn == 0)
                SSingleton<SVolumeManager>.Instance.TriggerExitVolume(this);
        }

        void Awake()
        {
            func_register_cells();
            // May be null, in which case the ?. calls below do nothing.
            _receiver = GetComponent<SVolumeReceiver>();
        }

        /// <summary>
        /// 成为激活状态
        /// </summary>
        public void OnVolumeActive()
        {
            _receiver?.OnVolumeEvent(SVolumeEvents.Active, this);
        }

        /// <summary>
        /// 退出激活状态
        /// </summary>
        public void OnVolumeInactive()
        {
            _receiver?.OnVolumeEvent(SVolumeEvents.Inactive, this);
        }

        /// <summary>
        /// 获取体积能力的数据 例如:组件作用idle的switch节点
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T GetData<T>() where T : Component
        {
            // Looks only on this object, returning null when T is absent.
            return GetComponent<T>();
        }

        /// <summary>
        /// 部分IsActive==true的行为需要 visible == false，让外部来决定自己是否可见
        /// 渲染器 switch  条件检查器
        /// </summary>
        /// <param name="visible"></param>
        public void SetVisible(bool visible)
        {
            // Includes inactive children, and so also the cells' own renderers; colliders and
            // triggering are untouched.
            var renderers = GetComponentsInChildren<Renderer>(true);
            for (var i = 0; i < renderers.Length; i++)
            {
                renderers[i].enabled = visible;
            }
        }
    }
}
