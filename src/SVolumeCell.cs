/*
 * Trigger piece of a volume: when a collider with the volume's trigger tag enters or leaves and
 * passes both filters, it tells its owning SVolume, which counts cells. The owner is set by
 * SVolume in its Awake, and the 3D OnTriggerEnter and OnTriggerExit messages are the ones handled.
 */
using UnityEngine;
namespace SYDENOR
{
    /// <summary>
    /// 体积单元
    /// </summary>
    public class SVolumeCell : MonoBehaviour
    {
        SVolume _volume;

        public SVolume volume { set { _volume = value; } }

        /// <summary>
        /// Subclasses override this to reject targets; the base accepts every one.
        /// </summary>
        protected virtual bool  OnTargetFilter(Transform target)
        {
            return true; 
        }
        /// <summary>
        /// The cell's own filter, then the manager's target filter where one is set.
        /// </summary>
        bool pass_filter(Transform target)
        {
            var filter = SVolumeManager.Instance._targetFilter;
            return OnTargetFilter(target) && (filter == null || filter(target));
        }

        void OnTriggerEnter(Collider other)
        {
            var otherTrans = other.transform;

            // Without a manager instance the event is dropped and the volume's count is not
            // touched.
            if (SVolumeManager.Instance == null)
            {
                return;
            }

            string triggerTag = _volume._volumeTriggerTag;
            if (!string.IsNullOrEmpty(triggerTag) && otherTrans.gameObject.CompareTag(triggerTag))
            {
                if (!pass_filter(otherTrans)) return;
                _volume.trigger_cell_enter();
            }
        }

        void OnTriggerExit(Collider other)
        {
            var otherTrans = other.transform;

            if (SVolumeManager.Instance == null)
            {
                return;
            }
            string triggerTag = _volume._volumeTriggerTag;
            if (!string.IsNullOrEmpty(triggerTag) && otherTrans.gameObject.CompareTag(triggerTag))
            {
                // Exit runs the same tag and filter tests as enter, so exits pair with the enters
                // the volume counted.
                if (!pass_filter(otherTrans)) return;
                _volume.trigger_cell_exit();
            }
        }

    }
}
