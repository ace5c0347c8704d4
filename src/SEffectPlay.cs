/*
 * Plays a flipbook of sprites on a SpriteRenderer. It moves on one frame whenever
 * _timer.OverTime() reports true, and scales the object between a start size and an end size as it
 * goes. Play resets the frame, the loop count and the scale, and it runs on every enable when
 * _autoPlay is set. When the frames run out, FixedUpdate hides a pooled object or destroys any
 * other one, unless _donnotDestroy keeps it. pause and resume stop and restart both the frame
 * checks and the timer.
 */
using UnityEngine;

namespace SYDENOR
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class SEffectPlay : MonoBehaviour
    {
        private STimer _timer = new STimer(0);
        [SerializeField]
        private bool _autoPlay = true;
        /// <summary>
        /// A negative value loops forever. A positive n plays the frames n times, and zero plays
        /// them once, the same as one.
        /// </summary>
        [SerializeField]
        private int _playTimes = -1;
        [SerializeField]
        private float StartScale = 1;
        [SerializeField]
        private float EndScale = 1;

        public SpriteRenderer _sprRenderer;

        [SerializeField]
        private Sprite[] _effectImages;
        [SerializeField]
        private float _playIntervalSecond;
        private int _currentSprIndex;
        [HideInInspector]
        public bool _isStoped;
        [HideInInspector]
        public bool _pauseFlag;
        private int _currentPlayTime;
        public bool _inPool = false;
        public bool _donnotDestroy = false;

        private float _startScale;
        private float _endScale;

        public void SetPosition(Vector2 pos)
        {
            Vector3 temp = transform.position;
            temp.x = pos.x;
            temp.y = pos.y;
            transform.position = temp;
        }

        public void Play()
        {
            _timer.Restart(_playIntervalSecond);
            _currentSprIndex = 0;
            _currentPlayTime = _playTimes;
            _pauseFlag = false;
            _isStoped = false;

            // Needs at least one sprite in _effectImages.
            _sprRenderer.sprite = _effectImages[_currentSprIndex];
            transform.localScale = new Vector3(_startScale, _startScale, _startScale);
        }

        public void pause()
        {
            _pauseFlag = true;
            _timer.pause = true;
        }

        public void resume()
        {
            _pauseFlag = false;
            _timer.pause = false;
        }

        /// <summary>
        /// Returns the next frame, or -1 when playback is over. Example with three frames and
        /// _playTimes 2: it gives 0, 1, 2, wraps as the count drops to 1, gives 0, 1, 2 again, and
        /// then the count drops to 0 and it returns -1.
        /// </summary>
        int get_next_sprite_index()
        {
            if ( ++_currentSprIndex >= _effectImages.Length )
            {
                if ( _playTimes < 0 )
                {
                    _currentSprIndex = 0;
                }
                else if ( --_currentPlayTime <= 0 )
                {
                    return -1;
                }
                else
                {
                    _currentSprIndex = 0;
                }
            }

            return _currentSprIndex;
        }

        void Awake()
        {
            if ( _sprRenderer == null )
            {
                _sprRenderer = GetComponentInChildren<SpriteRenderer>();
            }

            // Captured once from the object's current x scale, so re-enabling restores the same
            // sizes. Example: x scale 2 with StartScale 0.5 and EndScale 1.5 gives 1 and 3.
            _startScale = transform.localScale.x * StartScale;
            _endScale = transform.localScale.x * EndScale;
        }

        private void OnEnable()
        {
            if ( _autoPlay )
            {
                Play();
            }
        }

        void FixedUpdate()
        {
            if ( _isStoped )
            {
                if ( _inPool )
                {
                    if ( !_donnotDestroy )
                        gameObject.SetActive(false);
                }
                else
                {
                    if ( !_donnotDestroy )
                        Destroy(gameObject);
                }

                return;
            }

            if ( _pauseFlag )
            {
                return;
            }

            if ( _timer.OverTime() )
            {
                int index = get_next_sprite_index();

                // Linear blend between the two sizes by the timer's rate: with sizes 1 and 3, a
                // rate of 0.5 gives 2.
                var scale = (_endScale - _startScale) * _timer.GetTimeRate() + _startScale;
                transform.localScale = new Vector3(scale, scale, scale);

                if ( index < 0 )
                {
                    _isStoped = true;
                    return;
                }
                else
                {
                    _sprRenderer.sprite = _effectImages[index];
                }
            }
        }

    }
}
