/*
 * Flies the camera around. While mouse look is on, mouse movement turns yaw and pitch. The arrow
 * keys move along the view's forward and right axes, and O and P move straight up and down. PageUp
 * and PageDown ramp a stored base speed, and Shift or Ctrl scale that speed for the frame. Every
 * step uses unscaled delta time, so it still works when Time.timeScale is zero. A mouse click
 * toggles mouse look together with the cursor lock, and the arrow keys are tracked in flags set on
 * key down and cleared on key up.
 */
using UnityEngine;

namespace SYDENOR
{
    public class SFreeCameraController : MonoBehaviour
    {
        public float cameraSensitivity = 90;
        public float speedNormal = 8;
        public float speedFactorSlow = 0.25f;
        public float speedFactorFast = 3;
        public float speedClimb = 4;
        bool m_UseMouseView = true;

        private float rotationH;
        private float rotationV;
        private float _currSpeed;

        private bool _up = false;
        private bool _down = false;
        private bool _left = false;
        private bool _right = false;


        /// <summary>
        /// Setting it also applies the cursor state: locked and hidden while mouse look is on, free
        /// and visible while it is off.
        /// </summary>
        bool useMouseView
        {
            get
            {
                return m_UseMouseView;
            }

            set
            {
                m_UseMouseView = value;

                if (value)
                {
                    Cursor.lockState = CursorLockMode.Locked;
                    Cursor.visible = false;
                }
                else
                {
                    Cursor.lockState = CursorLockMode.None;
                    Cursor.visible = true;
                }
            }
        }

        // 增加速度
        public float _speedRate = 3;
        /// <summary>
        /// Raises the base speed by _speedRate per second, capped at speedNormal; at 3 per second
        /// and 60 fps, each frame adds 0.05.
        /// </summary>
        public void speed_fast()
        {
            float deltaTime = Time.unscaledDeltaTime;
            _currSpeed += _speedRate * deltaTime;

            if (_currSpeed > speedNormal)
            {
                _currSpeed = speedNormal;
            }
        }

        // 减少速度
        public void speed_slow()
        {
            // Floored at 0, so the arrow-key movement can be slowed to a full stop; climbing with
            // O and P is unaffected.
            float deltaTime = Time.unscaledDeltaTime;
            _currSpeed -= _speedRate * deltaTime;

            if (_currSpeed < 0.0f)
            {
                _currSpeed = 0.0f;
            }
        }
        private void Start()
        {
            // Starts at 60% of speedNormal, which is 4.8 with the default of 8.
            _currSpeed = speedNormal * 0.6f;

            // Assigned through the property so that the cursor is locked from the start.
            useMouseView = true;
            var euler = transform.rotation.eulerAngles;
            rotationH = euler.y;
            rotationV = euler.x;

            // eulerAngles gives pitch in the range 0..360. A slight upward tilt of 350 becomes -10
            // here, which the later clamp to [-90, 90] keeps instead of turning it into 90.
            if (rotationV > 180)
            {
                rotationV -= 360;
            }
        }
        private void Update()
        {
            // Down arrow sets _up, which later gives upDown -1 (backward); Up arrow sets _down,
            // which gives +1 (forward).
            if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                _up = true;
            }
            if (Input.GetKeyUp(KeyCode.DownArrow))
            {
                _up = false;
            }
            if( Input.GetKeyDown(KeyCode.UpArrow))
            {
                _down = true;
            }
            if (Input.GetKeyUp(KeyCode.UpArrow))
            {
                _down = false;
            }
            if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                _left = true;
            }
            if (Input.GetKeyUp(KeyCode.LeftArrow))
            {
                _left = false;
            }
            if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                _right = true;
            }
            if (Input.GetKeyUp(KeyCode.RightArrow))
            {
                _right = false;
            }


            float deltaTime = Time.unscaledDeltaTime;
            if (useMouseView)
            {
                // 鼠标控制视角
                rotationH += Input.GetAxis("Mouse X") * cameraSensitivity * deltaTime;
                rotationV -= Input.GetAxis("Mouse Y") * cameraSensitivity * deltaTime;
            }
            // PageUp wins when both keys are held.
            if (Input.GetKey(KeyCode.PageUp))
            {
                speed_fast();
            }else if(Input.GetKey(KeyCode.PageDown))
            {
                speed_slow();
            }

            // Rotation is rebuilt every frame from the two angles: yaw about world up, then pitch
            // about the local right axis. Because of this, no roll builds up.
            rotationV = Mathf.Clamp(rotationV, -90f, 90f);
            transform.rotation = Quaternion.AngleAxis(rotationH, Vector3.up);
            transform.rotation *= Quaternion.AngleAxis(rotationV, Vector3.right);

            float speed = _currSpeed;
            // Shift wins over Ctrl; with a base speed of 4.8, the default factors give 14.4 or
            // 1.2.
            if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
            {
                speed *= speedFactorFast;
            }
            else if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            {
                speed *= speedFactorSlow;
            }

            float upDown = 0;
            float leftRight = 0;

            if(_up)
            {
                upDown = -1;
            }
            // Checked after the opposite flag, so with both keys held forward wins, and likewise
            // right wins over left.
            if(_down)
            {
                upDown = 1;
            }
            if(_left)
            {
                leftRight = -1;
            }
            if(_right)
            {
                leftRight = 1;
            }

            // forward includes the pitch, so moving forward while looking down also descends.
            transform.position += transform.forward * speed * upDown * deltaTime;
            transform.position += transform.right * speed * leftRight * deltaTime;

            // Climbing uses speedClimb alone, not the base speed or the Shift/Ctrl factors;
            // holding both keys cancels out.
            if (Input.GetKey(KeyCode.O))
            {
                transform.position += Vector3.up * speedClimb * deltaTime;
            }
            if (Input.GetKey(KeyCode.P))
            {
                transform.position += Vector3.down * speedClimb * deltaTime;
            }

            // 切换视角
            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2))
            {
                // Any of the three mouse buttons toggles, so one click releases the cursor and the
                // next re-locks it.
                useMouseView = !useMouseView;
            }
        }
    }
}
