/*
 * Canvas version of the bar, with the same fields and the same follow-and-destroy Update logic,
 * but sizes are written to RectTransform.sizeDelta. SetProgress only changes the width and never
 * moves the bar. Which edge stays fixed therefore depends on the bar's pivot and anchors; with a
 * left pivot the bar grows from the left.
 */
using UnityEngine;
using System;
/// <summary>
/// 血条、能量条
/// X 轴从左到右长度增加
/// </summary>
namespace SYDENOR
{
    public class SProgressBarUI : MonoBehaviour
    {
        public float _standardLen = 1;
        public float _offset = 0.05f;

        public RectTransform _bg;
        public RectTransform _bar;
        [Range(0, 1)]
        public float _progress;

        public float _standHeight;



        public float progress { get { return _progress; } set { SetProgress(value); } }

        Func<float> _progressDataSource;

        protected void Awake()
        {
            if (_standHeight <= 0)
            {
                // rect.height is the laid-out height, used when no positive height is set.
                _standHeight = _bar.rect.height;
            }

            SetStandardLength(_standardLen);
            SetProgress(_progress);
        }

        public void SetStandardLength(float standardLen)
        {

            _standardLen = standardLen;
            _bar.sizeDelta = new Vector2(_standardLen, _standHeight);
            // sizeDelta equals the rect size only when the anchors meet at a point; stretched
            // anchors make these values offsets from the parent instead.
            _bg.sizeDelta = new Vector2(_standardLen + _offset, _standHeight + _offset);
        }
        public void SetProgress(float progress)
        {
            _progress = progress;
            var barlen = _standardLen * progress;
            // Unlike the sprite bar there is no position shift here: 0.5 of length 100 is simply
            // 50 wide.
            _bar.sizeDelta = new Vector2(barlen, _standHeight);
        }
        public void SetProgressDataSource(Func<float> dataSource)
        {
            _progressDataSource = dataSource;
        }

        Transform _followTarget;
        Vector3 _followOffset;

        bool _bindTarget = false;
        public void SetTarget(Transform target, Vector3 followOffset, bool bindTarget = true)
        {
            _bindTarget = bindTarget;
            _followTarget = target;
            _followOffset = followOffset;
        }
        protected void Update()
        {
            if (_followTarget != null)
            {
                // World position plus the offset, the same as the sprite bar, so the offset is in
                // world units even on a canvas.
                transform.position = _followTarget.position + _followOffset;
                if (_bindTarget && !_followTarget.gameObject.activeSelf)
                {
                    Destroy(gameObject);
                    return;
                }
            }
            else
            {
                if (_bindTarget)
                {
                    Destroy(gameObject);
                    return;
                }
            }

            if (_progressDataSource != null)
            {
                progress = _progressDataSource();
            }
        }
    }
}
