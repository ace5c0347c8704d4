/*
 * Holds an ordered list of child Transforms as path waypoints and, on Awake, turns each point to
 * face the next one, so GetForward and GetOffsetPoint can use the stored orientation. When _loop
 * is set the last point faces the first; otherwise it copies the facing of the point before it.
 * add_point and remove_point grow or shrink the list at its end.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SYDENOR
{
    public class SPath : MonoBehaviour
    {
        public bool _loop = false;
        public int lastIndex { get => _points.Count - 1; }
        public Transform firstPoint { get => _points[0]; }
        public Transform lastPoint { get => _points[_points.Count - 1]; }
        public int pathLength { get => _points.Count; }
        public List<Transform> _points;

        public Transform GetPoint(int index)
        {
            return _points[index];
        }

        public Vector3 GetForward(int index)
        {
            return _points[index].forward;
        }

        public Vector3 GetOffsetPoint(int index, Vector3 standard, Vector3 offset)
        {
            var point = _points[index];
            // Turns offset from the standard frame into the point's facing: with standard (0,0,1),
            // a point facing (1,0,0) and offset (0,0,2), the result is the point's position plus
            // (2,0,0).
            var offsetRot = Quaternion.FromToRotation(standard, point.forward);
            return offsetRot * offset + point.position;
        }

        void flush_points()
        {
            var maxCount = _points.Count - 1;
            // A single point has no neighbour to face, so it keeps its rotation; an empty list
            // skips the loop since maxCount is -1.
            if (maxCount == 0)
                return;
            for (var i = 0; i <= maxCount; i++)
            {
                if (i == maxCount)
                {
                    if (_loop)
                    {
                        _points[i].forward = (_points[0].position - _points[i].position).normalized;
                    }
                    else
                    {
                        _points[i].forward = _points[i - 1].forward;
                    }
                    continue;
                }

                var curr = _points[i];
                var next = _points[i + 1];
                curr.forward = (next.position - curr.position).normalized;
            }
        }

        void Awake()
        {
            flush_points();
        }

        public void add_point()
        {
            GameObject go = new GameObject();
            _points.Add(go.transform);
            go.transform.parent = transform;
            go.transform.localPosition = new Vector3(0, 0, 0);
            go.name = "point_" + (_points.Count - 1);
        }

        public void remove_point()
        {
            var index = _points.Count - 1;
            if (index >= 0)
            {
                var go = _points[index];
                _points.RemoveAt(index);
                GameObject.DestroyImmediate(go.gameObject);
            }
        }
    }
}
