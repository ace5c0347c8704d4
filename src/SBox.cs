/*
 * An axis-aligned box described by a center and half extents, with point containment and box
 * overlap tests. Both tests treat the boundary as inside.
 */
using UnityEngine;

namespace SYDENOR
{
    public class SBox
    {
        public Vector3 _center;
        public Vector3 _halfSize;
        public bool Contains(Vector3 pos)
        {
            // Points exactly on a face count as contained. With center 0 and half size 1, x=1
            // passes and x=1.01 fails.
            if ( Mathf.Abs(pos.x - _center.x) > _halfSize.x )
            {
                return false;
            }
            if (Mathf.Abs(pos.y - _center.y) > _halfSize.y)
            {
                return false;
            }
            if (Mathf.Abs(pos.z - _center.z) > _halfSize.z)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Tests each axis for separation, so faces that touch still overlap. For example, a box
        /// spanning x from 0 to 2 and one spanning 2 to 4 overlap.
        /// </summary>
        public bool Overlap(SBox other)
        {
            float minX = other.GetMinX(), maxX = other.GetMaxX();
            float minY = other.GetMinY(), maxY = other.GetMaxY();
            float minZ = other.GetMinZ(), maxZ = other.GetMaxZ();
            
            if(GetMaxX() < minX || GetMinX() > maxX)
            {
                return false;
            }
            if (GetMaxY() < minY || GetMinY() > maxY)
            {
                return false;
            }
            if (GetMaxZ() < minZ || GetMinZ() > maxZ)
            {
                return false;
            }
            return true;
        }
        public float GetMaxX() { return _center.x + _halfSize.x; }
        public float GetMinX() { return _center.x - _halfSize.x; }
        public float GetMaxZ() { return _center.z + _halfSize.z; }
        public float GetMinZ() { return _center.z - _halfSize.z; }
        public float GetMaxY() { return _center.y + _halfSize.y; }
        public float GetMinY() { return _center.y - _halfSize.y; }

        public override string ToString()
        {
            return $"{_center.ToString()}, {_halfSize.ToString()}";
        }
    }
}
