/*
 * Screen-space area that registers itself with SGameUI while enabled, so its raycast can tell
 * whether a touch point falls inside it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SYDENOR
{
    public class UIBlock : MonoBehaviour
    {
        RectTransform _rectTrans;

        void Awake()
        {
            _rectTrans = this.GetComponent<RectTransform>();
        }
        void OnEnable()
        {
            SSingleton<SGameUI>.Instance.AddBlock(this);
        }
        void OnDisable()
        {
            SGameUI.Instance.RemoveBlock(this);
        }

        public bool Raycast(Vector2 screenPoint)
        {
            // No camera is passed, which matches Screen Space Overlay canvases.
            return RectTransformUtility.RectangleContainsScreenPoint(_rectTrans, screenPoint);
        }
    }
}
