/*
 * Each physics step, puts this object at a target's position plus _offset. The target comes from
 * the inspector, or is looked up by name in Awake. With _onlyX set, only x follows the target.
 */
using UnityEngine;

namespace SYDENOR
{
    public class SBindTransform : MonoBehaviour
    {
        public Transform _target;
        public Vector3 _offset;
        public string _findByName;
        public bool _onlyX = false;
        void Awake()
        {
            if(_target == null)
            {
                // GameObject.Find sees only active objects. If no match is found, reading
                // transform throws.
                _target = GameObject.Find(_findByName).transform;
            }
        }
        void FixedUpdate()
        {
            if (_onlyX)
            {
                // y and z keep their own values, and only x tracks the target.
                Vector3 pos = transform.position;
                pos.x = _target.position.x + _offset.x;
                transform.position = pos;
            }
            else
            {
                transform.position = _target.position + _offset;
            }
        }
    }
}
