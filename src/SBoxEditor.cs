/*
 * An inspector-editable box placed relative to the transform's position. GetBox turns it into a
 * world-space SBox, and OnDrawGizmos draws it as a colored wire cube.
 */
using UnityEngine;

namespace SYDENOR
{
    public class SBoxEditor : MonoBehaviour
    {
        [SerializeField]
        private SColorEnum _color = SColorEnum.White;
        [SerializeField]
        private bool _visibleFlag = true;
        public Vector3 _center;
        public Vector3 _halfSize;
        /// <summary>
        /// GetBox hands out this same instance on every call and overwrites it each time, so a held
        /// reference changes on the next call.
        /// </summary>
        private SBox _box = new SBox();
        public SBox GetBox()
        {
            // Only position shifts the center. Rotation and scale of the transform are ignored.
            _box._center = _center + transform.position;
            _box._halfSize = _halfSize;
            return _box;
        }
        public float GetMaxX() { return transform.position.x + _center.x + _halfSize.x; }
        public float GetMinX() { return transform.position.x + _center.x - _halfSize.x; }
        public float GetMaxZ() { return transform.position.z + _center.z + _halfSize.z; }
        public float GetMinZ() { return transform.position.z + _center.z - _halfSize.z; }
        private void OnDrawGizmos()
        {
            if (!_visibleFlag)
            {
                return;
            }

            Gizmos.color = SColor.GetColor(_color);

            // DrawWireCube takes full size, so the half size is doubled.
            Gizmos.DrawWireCube(transform.position + _center,_halfSize * 2);
        }

    }
}
