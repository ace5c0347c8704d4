/*
 * Draws the attached BoxCollider as a colored wire box in the editor scene view, placed and sized
 * by the transform's world scale.
 */
using UnityEngine;

namespace SYDENOR
{
    public class SPhysicsVisible : MonoBehaviour
    {
        [SerializeField] private bool _visibleFlag = true;
        private BoxCollider _collider;

        [SerializeField] private SColorEnum _color;

        private void OnDrawGizmos()
        {
            if (!_visibleFlag)
            {
                return;
            }

            if (_collider == null)
            {
                _collider = GetComponent<BoxCollider>();
            }

            Gizmos.color = SColor.GetColor(_color);

            // The center offset is scaled by lossyScale but not rotated, so it is placed as if the
            // transform had no rotation.
            var pos = transform.position + Vector3.Scale(_collider.center, transform.lossyScale);
            var size = Vector3.Scale(_collider.size, transform.lossyScale);
            var eulerAngles = transform.eulerAngles;
            // Only a 90 degree yaw, within float error, swaps width and depth; any other rotation
            // draws an axis-aligned box.
            if (Mathf.Abs(eulerAngles.y - 90f) < 0.01f)
            {
                // For example a size of (2, 1, 4) is drawn as (4, 1, 2).
                size = new Vector3(size.z, size.y, size.x);
                Gizmos.DrawWireCube(pos, size);
            }
            else
            {
                Gizmos.DrawWireCube(pos, size);
            }
        }
    }
}
