/*
 * Draws a debug polyline with the LineRenderer on a "DebugDraw/DebugLine" prefab. Create
 * instantiates the prefab and can call Show right away. A non-negative aliveTime starts a timer,
 * and Update destroys the object once the timer reports it is over. A negative value keeps the
 * line.
 */
using UnityEngine;

namespace SYDENOR
{
    public class SDebugLine : MonoBehaviour
    {
        /// <summary>
        /// Fetched in Awake, so the prefab must carry a LineRenderer.
        /// </summary>
        LineRenderer _lineRenderer;
        STimer _timer = new STimer();
        bool _autoDestroy = false;
        void Awake()
        {
            _lineRenderer = GetComponent<LineRenderer>();
        }
        void Update()
        {
            if (_autoDestroy)
            {
                if(_timer.OverTime())
                {
                    GameObject.Destroy(transform.gameObject);
                } 
            }
        }

        public void Show(Vector3 start, Vector3 end,float aliveTime = -1f)
        {
            // Zero also turns auto-destroy on. A later call with a negative time does not turn it
            // off.
            if (aliveTime >= 0)
            {
                _autoDestroy = true;
                _timer.interval = aliveTime;
                _timer.Restart(-1f);
            }
            Vector3[] points = new Vector3[] { start, end };
            _lineRenderer.positionCount = points.Length;
            for (int i = 0; i < points.Length; i++)
            {
                _lineRenderer.SetPosition(i, points[i]);
            }
        }
        public void Show(Vector3[] path, float aliveTime = -1f)
        {
            if (aliveTime >= 0)
            {
                _autoDestroy = true;
                _timer.interval = aliveTime;
                _timer.Restart(-1f);
            }
            // An empty path clears the line. A null path throws.
            _lineRenderer.positionCount = path.Length;
            for (int i = 0; i < path.Length; i++)
            {
                _lineRenderer.SetPosition(i, path[i]);
            }
        }
        /// <summary>
        /// Without points, the line keeps whatever positions the prefab has.
        /// </summary>
        public static SDebugLine Create()
        {
            var obj = SUtils.InstantiateResourcePrefab("DebugDraw/DebugLine");
            return obj.GetComponent<SDebugLine>();
        }
        public static SDebugLine Create(Vector3[] path, float aliveTime = -1f)
        {
            var obj = SUtils.InstantiateResourcePrefab("DebugDraw/DebugLine");
            var component = obj.GetComponent<SDebugLine>();
            component.Show(path, aliveTime);
            return component;
        }
        public static SDebugLine Create(Vector3 start, Vector3 end, float aliveTime = -1f)
        {
            var obj = SUtils.InstantiateResourcePrefab("DebugDraw/DebugLine");
            var component = obj.GetComponent<SDebugLine>();
            component.Show(start, end, aliveTime);
            return component;
        }


    }
}
