/*
 * Evaluates quadratic and cubic Bezier polynomials in Bernstein form and builds the info objects
 * around them. At t=0 the result is P0, and at t=1 it is the last control point.
 */
using UnityEngine;

namespace SYDENOR
{
    /// <summary>
    /// 贝塞尔曲线方法类
    /// </summary>
    public class SBezierUtils
    {
        public static Vector3 Bezier2(float t, Vector3 P0, Vector3 P1, Vector3 P2)
        {
            float u = 1 - t;  // 计算中间值 (1-t)
            // At t=0.5 the weights are 0.25, 0.5 and 0.25.
            return u * u * P0 + 2 * t * u * P1 + t * t * P2;
        }
        public static Vector3 Bezier3(float t, Vector3 P0, Vector3 P1, Vector3 P2, Vector3 P3)
        {
            float u = 1 - t;  // 计算中间值 (1-t)
            // At t=0.5 the weights are 0.125, 0.375, 0.375 and 0.125. They always sum to 1.
            return u * u * u * P0 + 3 * t * u * u * P1 + 3 * t * t * u * P2 + t * t * t * P3;
        }
        public static SBezier2Info CreateBezier2(Vector3 P0, Vector3 P1, Vector3 P2)
        {
            SBezier2Info info = new SBezier2Info();
            info.Init(P0, P1, P2);
            return info;
        }
        public static SBezier3Info CreateBezier3(Vector3 P0, Vector3 P1, Vector3 P2, Vector3 P3)
        {
            var info = new SBezier3Info();
            info.Init(P0, P1, P2, P3);
            return info;
        }
        /// <summary>
        /// Reuses the caller's object instead of allocating, which also resets its t to 0. A null
        /// output throws.
        /// </summary>
        public static SBezier2Info CreateBezier2(Vector3 P0, Vector3 P1, Vector3 P2, SBezier2Info output)
        {
            output.Init(P0, P1, P2);
            return output;
        }
        public static SBezier3Info CreateBezier3(Vector3 P0, Vector3 P1, Vector3 P2, Vector3 P3, SBezier3Info output)
        {
            output.Init(P0, P1, P2, P3);
            return output;
        }
    }
}
