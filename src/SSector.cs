/*
 * Tests whether points lie within a wedge of the XZ plane around a facing direction, with the
 * half-angle in radians; OverlapSector combines a sphere query of the sector's range with that
 * angle test.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SYDENOR
{
    public struct SectorInfo
    {
        public Vector3 _pos;
        public float _range;
        public Vector3 _dir;
        public float _halfRad;

        public float GetCurrRad()
        {
            // Uses the same Atan2(-z, -x) form as the target angle, so only their difference
            // matters.
            return Mathf.Atan2(-_dir.z, -_dir.x);
        }
    }

    public static class SSectorUtils
    {
        public static bool CheckTargetInSector(SectorInfo sectorInfo, Vector3 target)
        {
            return CheckTargetInSector(sectorInfo, target, sectorInfo.GetCurrRad());
        }

        public static bool CheckTargetInSector(SectorInfo sectorInfo, Vector3 target, float currRad)
        {
            var disVec = target - sectorInfo._pos;
            var targetRad = Mathf.Atan2(-disVec.z, -disVec.x);
            // The difference is wrapped into -π..π: facing (0,0,1) gives -π/2 and a target offset
            // (1,0,1) gives -3π/4, so the difference is -π/4, inside a half-angle of π/3 but not
            // π/4, since the test is strict. Height and distance are not checked here.
            var diffRad = targetRad - currRad;
            if (diffRad > Mathf.PI)
            {
                diffRad -= 2f * Mathf.PI;
            }

            if (diffRad < -Mathf.PI)
            {
                diffRad += 2f * Mathf.PI;
            }

            if (Mathf.Abs(diffRad) < sectorInfo._halfRad)
            {
                return true;
            }

            return false;
        }

        static Collider[] _tempColliderRet = new Collider[16];

        public static List<Collider> _result = new List<Collider>();

        public static List<Collider> OverlapSector(SectorInfo sectorInfo, int layerMask)
        {
            // At most 16 colliders fit the buffer; the returned list is shared and cleared by the
            // next call.
            int count = Physics.OverlapSphereNonAlloc(sectorInfo._pos, sectorInfo._range, _tempColliderRet, layerMask);
            _result.Clear();
            var currRad = sectorInfo.GetCurrRad();
            for (var i = 0; i < count; i++)
            {
                var c = _tempColliderRet[i];
                if (CheckTargetInSector(sectorInfo, c.transform.position, currRad))
                {
                    _result.Add(c);
                }
            }

            return _result;
        }
    }
}
