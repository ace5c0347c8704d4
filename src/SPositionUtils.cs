/*
 * Finds the point at distance dis from target toward user on the XZ plane, keeping target's
 * height; for target (0,0,0) and user (3,5,4) with dis 10 it gives (6,0,8), and a user straight
 * above the target gives target.position because normalizing a zero vector yields zero.
 */
using UnityEngine;

namespace SYDENOR
{
    public static class SPositionUtils
    {
        public static Vector3 ModifyPosDistanceFrom_XZ(Transform user, Transform target, float dis)
        {
            var dir = user.position - target.position;
            dir.y = 0;

            dir = dir.normalized;

            return target.position + (dir * dis);
        }
    }
}
