/*
 * Holds the control points of a quadratic (SBezier2Info) or cubic (SBezier3Info) Bezier curve,
 * together with a running parameter t. Evaluation is left to SBezierUtils. Callers step t forward
 * each frame and read either the absolute point or the movement since the last step. Init sets t
 * back to 0.
 */
using UnityEngine;

namespace SYDENOR
{
    // 贝塞尔曲线信息类
    public class SBezier2Info
    {
        private Vector3 P0;
        private Vector3 P1;
        private Vector3 P2;
        private float t;
        public void Init(Vector3 p0,Vector3 p1,Vector3 p2)
        {
            P0 = p0;
            P1 = p1;
            P2 = p2;
            t = 0;
        }

        public void SetT(float t)
        {
            this.t = t;
        }

        public void Reset()
        {
            t = 0f;
        }

        public float GetT()
        {
            return t;
        }

        public Vector3 GetNextPoint(float deltaT)
        {
            // t has no clamp here, so values past 1 extrapolate the curve beyond P2.
            t += deltaT;
            return SBezierUtils.Bezier2(t, P0, P1, P2);
        }
        /// <summary>
        /// The parameter hides the field, so this evaluates at the given t without changing the
        /// stored one.
        /// </summary>
        public Vector3 GetPoint(float t)
        {
            return SBezierUtils.Bezier2(t, P0, P1, P2);
        }
        public Vector3 GetPoint()
        {
            return SBezierUtils.Bezier2(t, P0, P1, P2);
        }
        /// <summary>
        /// Returns the displacement between the old and new t, for adding to a position. For
        /// example, with P0=(0,0,0), P1=(1,0,0) and P2=(2,0,0), the curve is x=2t, so stepping t
        /// from 0 to 0.5 returns (1,0,0).
        /// </summary>
        public Vector3 GetDelta(float deltaT)
        {
            Vector3 last = SBezierUtils.Bezier2(t, P0, P1, P2);
            t += deltaT;
            Vector3 current = SBezierUtils.Bezier2(t, P0, P1, P2);
            return current - last;
        }
        /// <summary>
        /// t stops at 1, so the last step is shortened and later calls return the zero vector. For
        /// example, from t=0.9 with a deltaT of 0.2, t becomes 1 and the result is point(1) minus
        /// point(0.9).
        /// </summary>
        public Vector3 GetDeltaLimit_1(float deltaT)
        {
            Vector3 last = SBezierUtils.Bezier2(t, P0, P1, P2);
            t += deltaT;
            if(t >= 1f)
            {
                t = 1f;
            }
            Vector3 current = SBezierUtils.Bezier2(t, P0, P1, P2);
            return current - last;
        }
    }
    /// <summary>
    /// The cubic version offers only point queries, and its GetNextPoint leaves t unclamped as
    /// well.
    /// </summary>
    public class SBezier3Info
    {
        private Vector3 P0;
        private Vector3 P1;
        private Vector3 P2;
        private Vector3 P3;
        private float t;

        public void Init(Vector3 p0, Vector3 p1, Vector3 p2,Vector3 p3)
        {
            P0 = p0;
            P1 = p1;
            P2 = p2;
            P3 = p3;
            t = 0;
        }
        public void SetT(float t)
        {
            this.t = t;
        }
        public void Reset()
        {
            t = 0f;
        }
        public float GetT()
        {
            return t;
        }
        public Vector3 GetNextPoint(float deltaT)
        {
            t += deltaT;
            return SBezierUtils.Bezier3(t, P0, P1, P2, P3);
        }
        public Vector3 GetPoint(float t)
        {
            return SBezierUtils.Bezier3(t, P0, P1, P2, P3);
        }
    }
}
