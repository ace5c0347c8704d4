/*
 * World-space bar built from two SpriteRenderers whose size is set directly, so the sprites need a
 * draw mode that honours SpriteRenderer.size. Awake settles the height, then the full length, then
 * the starting fill. Each frame, Update can keep the bar at an offset from a target transform,
 * destroy it once a bound target is gone or inactive, and pull a new fill value from a data
 * source.
 */
using UnityEngine;
using System;
/// <summary>
/// 血条、能量条
/// X 轴从左到右长度增加
/// </summary>
namespace SYDENOR
{
    public class SProgressBar : MonoBehaviour
    {
        public float _standardLen =1;
        /// <summary>
        /// Added to both background width and height, so with 0.05 the background shows 0.025
        /// beyond the bar on each side.
        /// </summary>
        public float _offset = 0.05f;

        public SpriteRenderer _bg;
        public SpriteRenderer _bar;
        [Range(0,1)]
        public float _progress  ;

        public float _standHeight;



        public float progress { get { return _progress; } set { SetProgress(value); } }

        Func<float> _progressDataSource;

        protected void Awake()
        {
            // A zero or negative height falls back to the bar sprite's current height.
            if (_standHeight <= 0)
            {
                _standHeight = _bar.size.y;
            }

            SetStandardLength(_standardLen);
            SetProgress(_progress);
        }

        public void SetStandardLength(float standardLen)
        {

            _standardLen = standardLen;
            _bar.size = new Vector2(_standardLen, _standHeight);
            _bg.size = new Vector2(_standardLen + _offset, _standHeight + _offset);
        }
        public void SetProgress(float progress)
        {
            _progress = progress;
            // Progress is not clamped here; Range only limits the Inspector, so 1.5 draws a bar
            // half again the standard length.
            var barlen = _standardLen * progress;
            _bar.size = new Vector2(barlen, _standHeight);

            // Shifts the centre back by half the missing length, so the left edge stays put: with
            // length 1 and progress 0.5 the bar is 0.5 wide and sits at x = -0.25.
            _bar.transform.localPosition = new Vector2(-(_standardLen - barlen) / 2f, 0);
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
                transform.position = _followTarget.position + _followOffset;
                // The position is still updated before the destroy check, and Destroy takes effect
                // after the current frame.
                if (_bindTarget && !_followTarget.gameObject.activeSelf)
                {
                    Destroy(gameObject);
                    return;
                }
            }
            else
            {
                // A bound bar with no target, including one whose target was destroyed, removes
                // itself; an unbound bar just stays where it is.
                if (_bindTarget)
                {
                    Destroy(gameObject);
                    return;
                }
            }

            if (_progressDataSource != null)
            {
                // Assigning through the property runs SetProgress, so size and position update
                // too.
                progress = _progressDataSource();
            }
        }
    }
}
