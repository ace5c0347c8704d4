/*
 * Sorts volumes into groups by id, with a null or empty id going to a default group, and each
 * frame lets every group pick its active volume. A group keeps the currently entered volumes in
 * entry order. UpdateGroup chooses the highest _priority among them and, on a change, sends
 * Inactive to the old volume before Active to the new one, recording the old one as previous.
 * Queries and trigger calls create a named group the first time its id is seen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace SYDENOR
{
    /// <summary>
    /// 体积管理
    /// </summary>
    public class SVolumeManager : SSingleton<SVolumeManager>
    {
        /// <summary>
        /// Dictionary for lookup, list for iteration and Inspector display; the default group is in
        /// neither.
        /// </summary>
        Dictionary<string, SVolumeGroup> _groupDict = new Dictionary<string, SVolumeGroup>();
        [Header("（系统生成）存在的group")]
        public List<SVolumeGroup> _groupList = new List<SVolumeGroup>();
        public SVolumeGroup _defaultGroup = new SVolumeGroup();

        /// <summary>
        /// 目标过滤器
        /// </summary>
        public Func<Transform, bool> _targetFilter;
        /// <summary>
        /// Resets every group's queue, current and previous volume without sending Inactive to the
        /// volume that was active.
        /// </summary>
        public void Clear()
        {
            _defaultGroup.Clear();
            for (var i = 0; i < _groupList.Count; i++)
            {
                _groupList[i].Clear();
            }
        }

        /// <summary>
        /// Lookup also creates: a query with an unknown id adds an empty group that is updated
        /// every frame from then on.
        /// </summary>
        SVolumeGroup get_or_create_group(string groupId)
        {
            if (string.IsNullOrEmpty(groupId))
            {
                return _defaultGroup;
            }

            SVolumeGroup group;
            if (!_groupDict.TryGetValue(groupId, out group))
            {
                group = new SVolumeGroup();
                group._volumeGroupId = groupId;
                _groupDict.Add(groupId, group);
                _groupList.Add(group);
            }

            return group;
        }

        public void TriggerEnterVolume(SVolume volume)
        {
            var group = get_or_create_group(volume._volumeGroupId);
            group.TriggerEnterVolume(volume);
        }

        public void TriggerExitVolume(SVolume volume)
        {
            var group = get_or_create_group(volume._volumeGroupId);
            group.TriggerExitVolume(volume);
        }

        public SVolume GetQueueLast(string groupId = null)
        {
            var group = get_or_create_group(groupId);
            return group.GetQueueLast();
        }

        public SVolume GetQueueFirst(string groupId = null)
        {
            var group = get_or_create_group(groupId);
            return group.GetQueueFirst();
        }

        public SVolume GetPrevVolume(string groupId = null)
        {
            var group = get_or_create_group(groupId);
            return group.GetPrevVolume();
        }

        public SVolume GetCurrVolume(string groupId = null)
        {
            var group = get_or_create_group(groupId);
            return group.GetCurrVolume();
        }

        void Update()
        {
            // The default group updates first, then the named groups in creation order.
            _defaultGroup.UpdateGroup();
            for (var i = 0; i < _groupList.Count; i++)
            {
                _groupList[i].UpdateGroup();
            }
        }
    }

    [Serializable]
    public class SVolumeGroup
    {
        public string _volumeGroupId;
        [Header("（系统生成） 触发的体积队列 后面的是最新的")]
        public List<SVolume> _volumeQueue = new List<SVolume>();
        [Header("(系统生成) 最后接触的volume（不一定在队列中）")]
        public SVolume _prevVolume;
        [Header("(系统生成) 当前激活的volume")]
        public SVolume _currVolume;

        public void Clear()
        {
            _currVolume = null;
            _prevVolume = null;
            _volumeQueue.Clear();
        }

        public void TriggerEnterVolume(SVolume volume)
        {
            // A volume enters the queue once and keeps the place of its first entry.
            if (_volumeQueue.Contains(volume))
            {
                return;
            }

            _volumeQueue.Add(volume);
        }

        public void TriggerExitVolume(SVolume volume)
        {
            // Exiting sets the previous volume at once, even when the volume was never current; a
            // later switch in UpdateGroup overwrites it again.
            if (_volumeQueue.Contains(volume))
            {
                _volumeQueue.Remove(volume);
                _prevVolume = volume;  // 这里要设置记录prev
            }
        }

        public SVolume GetQueueLast()
        {
            var count = _volumeQueue.Count;
            var index = count - 1;
            if (index < 0)
            {
                return null;
            }

            return _volumeQueue[index];
        }

        public SVolume GetQueueFirst()
        {
            if (_volumeQueue.Count <= 0)
            {
                return null;
            }

            return _volumeQueue[0];
        }

        public SVolume GetPrevVolume()
        {
            return _prevVolume;
        }

        public SVolume GetCurrVolume()
        {
            return _currVolume;
        }

        /// <summary>
        /// With an empty queue, the volume that was current gets Inactive, moves to previous, and
        /// current is cleared; later empty frames keep the previous volume.
        /// </summary>
        public void UpdateGroup()
        {
            if (_volumeQueue.Count <= 0)
            {
                if (_currVolume != null)
                {
                    _currVolume.OnVolumeInactive();
                    _prevVolume = _currVolume;
                }
                _currVolume = null;
                return;
            }

            // Strict greater-than keeps the earliest-queued volume on ties: queue A(1), B(1), C(2)
            // selects C, and once C exits, A.
            SVolume maxPriVolume = _volumeQueue[0];
            var length = _volumeQueue.Count;
            for (int i = 1; i < length; ++i)
            {
                var volume = _volumeQueue[i];
                var priority = volume._priority;
                if (priority > maxPriVolume._priority)
                {
                    maxPriVolume = volume;
                }
            }

            // Reference comparison, so no events fire while the same volume stays on top.
            if (maxPriVolume != _currVolume)
            {
                // The outgoing current volume gets Inactive before the new one gets Active.
                _currVolume?.OnVolumeInactive();
                _prevVolume = _currVolume;

                _currVolume = maxPriVolume;
                _currVolume.OnVolumeActive();
            }
        }
    }
}
