/*
 * Tracks the camera's rotation each frame and smooths its angular speed in degrees per second. It
 * raises CameraMoving when the smoothed speed reaches 10, and CameraSteady once the speed is below
 * 10 and CameraSteadyDelay seconds have passed since the last fast frame. Events fire only when
 * IsCameraSteady changes, and the first frame after enabling only records the rotation.
 */
using System;
using UnityEngine;

namespace Lorneren.Bikes.View.Components.ViewController
{
    public class DetectCameraMovementComponent : MonoBehaviour
    {
        private const float CAMERA_STEADY_MAX_ROTATE_RATE = 10f;

        private const float CAMERA_STEADY_DELAY = 0.25f;

        private bool _IsCameraMovementInitialized;

        private bool _IsCameraSteady;

        private float _LastCameraMoveTime;

        private float _SmoothRotationRate;

        private Camera _Camera;

        private Quaternion _PreviousRotation;

        public EventHandler CameraMoving;

        public EventHandler CameraSteady;

        public float CameraSteadyDelay
        {
            get;
            set;
        }

        public bool IsCameraSteady
        {
            get
            {
                return this._IsCameraSteady;
            }
            // Raises the event matching the new value, with null event args; setting the current
            // value raises nothing.
            private set
            {
                if (this._IsCameraSteady == value)
                {
                    return;
                }
                this._IsCameraSteady = value;
                if (this._IsCameraSteady)
                {
                    if (this.CameraSteady != null)
                    {
                        this.CameraSteady(this, null);
                        return;
                    }
                }
                else if (this.CameraMoving != null)
                {
                    this.CameraMoving(this, null);
                }
            }
        }

        private void Awake()
        {
            this.CameraSteadyDelay = CAMERA_STEADY_DELAY;
            this._Camera = base.gameObject.GetComponent<Camera>();
        }

        private void OnEnable()
        {
            this._IsCameraMovementInitialized = false;
        }

        private void Update()
        {
            if (this._Camera == null)
            {
                return;
            }
            Quaternion theCurrentRotation = this._Camera.transform.rotation;
            if (!this._IsCameraMovementInitialized)
            {
                this._IsCameraMovementInitialized = true;
                // Sets the field directly, so enabling raises no event and the camera starts out
                // counted as steady.
                this._IsCameraSteady = true;
                this._SmoothRotationRate = 0f;
            }
            else if (Time.deltaTime > 0f)
            {
                // Turning 0.5 degrees in a 0.02 s frame gives 25 degrees per second. At 60 frames
                // per second, the smoothing moves about 7 percent of the way toward that rate each
                // frame.
                float theRotationRate = Quaternion.Angle(theCurrentRotation, this._PreviousRotation) / Time.deltaTime;
                this._SmoothRotationRate = Mathf.Lerp(this._SmoothRotationRate, theRotationRate, Mathf.Clamp01(4f * Time.deltaTime));
                if (this._SmoothRotationRate < CAMERA_STEADY_MAX_ROTATE_RATE)
                {
                    // The OR keeps a steady state steady, so this line can only switch to steady.
                    // Real time is used, so the delay ignores the time scale.
                    this.IsCameraSteady |= (Time.realtimeSinceStartup - this._LastCameraMoveTime >= this.CameraSteadyDelay);
                }
                else
                {
                    this.IsCameraSteady = false;
                    // Each fast frame restarts the delay.
                    this._LastCameraMoveTime = Time.realtimeSinceStartup;
                }
            }
            this._PreviousRotation = theCurrentRotation;
        }
    }
}
