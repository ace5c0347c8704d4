/*
 * Editor gizmo that draws a wire box over the object's BoxCollider2D in the colour SColor gives
 * for the chosen SColorEnum, unless the visibility flag is off.
 */
using UnityEngine;

namespace SYDENOR
{
    public class SPhysicsVisible2D : MonoBehaviour
    {
        [SerializeField]
        bool _visibleFlag = true;

        BoxCollider2D _collider;
        [SerializeField]
        SColorEnum _color;

        void OnDrawGizmos()
        {
            if (!_visibleFlag) return;

            if (_collider == null)
            {
                // Fetched lazily because OnDrawGizmos also runs in edit mode, where Awake is not
                // called; the object must carry a BoxCollider2D.
                _collider = GetComponent<BoxCollider2D>();
            }
            Gizmos.color = SColor.GetColor(_color);
            // Rotation is ignored apart from a y of 90, within float error, where the x and z sizes
            // are swapped.
            var pos = (transform.position + Vector3.Scale(_collider.offset, transform.lossyScale));
            // The 2D size becomes a Vector3 with z 0, so a (2,1) collider at unit scale draws as
            // (2,1,0), or as (0,1,2) after the 90-degree swap.
            var size = Vector3.Scale(_collider.size, transform.lossyScale);

            if (Mathf.Abs(transform.eulerAngles.y - 90) < 0.01f)
            {
                Vector3 s = new Vector3(size.z, size.y, size.x);
                Gizmos.DrawWireCube(pos, s);
            }
            else
            {
                Gizmos.DrawWireCube(pos, size);
            }
        }
    }
}
