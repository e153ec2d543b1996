/*
 * Orbits a CameraTransform by yaw and pitch from one-finger drags, then lets the motion coast to a
 * stop. A drag that does not start over a CameraUIBlockerComponent rect attaches the drag, end and
 * abort handlers, which add touch deltas to raw angles. Update averages those once per frame and
 * writes them to the camera, wrapping yaw and bending pitch through LimitPitch. Ending or aborting
 * the drag turns the averaged angular speed into cubic deceleration curves that
 * UpdateContinueMovement plays back each frame. A touch during coasting stops it, and
 * CameraTransform must be set before input arrives.
 */
using System;
using UnityEngine;
using Alsanex.UnityLib.Input;
using Alsanex.UnityLib.Math;
using Vector2 = UnityEngine.Vector2;
using System.Linq;

namespace Lorneren.Bikes.View.Components.Cameras
{
    public class OrbitRotateComponent : MonoBehaviour
    {
        /// <summary>
        /// Degrees of turn per unit of normalized drag, one unit being the mean of the camera's
        /// pixel width and height.
        /// </summary>
        private const float PITCH_SPEED = 360f;
        private const float YAW_SPEED = 360f;
        /// <summary>
        /// Pitch limits in degrees, applied through LimitPitch: past each slow-down start the shown
        /// pitch moves less than the raw one.
        /// </summary>
        private float _MaxPitch = 90f;
        private float _MaxPitchSlowDownStart = 75f;
        private float _MaxPitchSlowDownAngle = 35f;
        private float _MinPitch = -5f;
        private float _MinPitchSlowDownStart;
        /// <summary>
        /// The lowest pitch a coast may end at; a coast that would come to rest lower is redirected
        /// to end exactly here.
        /// </summary>
        private float _MinPitchUnforced;
        private float _MaxDragSpeed = 1.5f;
        private enum ComponentState
        {
            Idle,
            Dragging,
            ContinuingMovement
        }

        public CameraTransform CameraTransform {
            get { return _CameraTransform; }
            set
            {
                if(_CameraTransform != value)
                {
                    _CameraTransform = value;

                    Reset();
                }
            }
        }

        /// <summary>
        /// Angular speed in degrees per second, yaw in x and pitch in y, averaged during a drag and
        /// used as the starting speed of the coast.
        /// </summary>
        private Vector2Average _RotationSpeed = new Vector2Average();

        private FloatAverage _RawPitchAverage = new FloatAverage(3, 1f);
        private FloatAverage _RawYawAverage = new FloatAverage(3, 1f);

        private Camera UICamera;
        private Camera _Camera;

        private CameraTransform _CameraTransform;

        private ComponentState _State;

        private float _RawPitch;
        private float _RawYaw;
        private float _SmoothPitch;
        private float _SmoothYaw;

        private float _LastPitch;
        private float _LastYaw;

        private float _LastDragTime;

        private float _ContinueMovementSpeedThreshold = 0.125f;
        private float _ContinueMovementAccelerationConst = 10f;
        private float _ContinueMovementAccelerationVar = 4f;

        private Vector2 _ContinueMovementSpeed;

        private float _ContinueMovementStartTime;

        private float _PitchContinueMovementDuration;
        private CubicFunction _PitchContinueMovementFunction;

        private float _YawContinueMovementDuration;
        private CubicFunction _YawContinueMovementFunction;

        public void Reset()
        {
            _State = ComponentState.Idle;
        }

        public GestureHandler OnGesture;

        private void Awake()
        {
            _Camera = gameObject.GetComponent<Camera>();

            var theUICamera = GameObject.Find("UI Camera");
            if(theUICamera != null)
            {
                UICamera = theUICamera.GetComponent<Camera>();
            }
        }

        private void OnEnable()
        {
            InputController.Instance.BeginDrag += HandleBeginDrag;
            InputController.Instance.BeginTouch += HandleBeginTouch;
        }

        private void OnDisable()
        {
            InputController.Instance.BeginDrag -= HandleBeginDrag;
            InputController.Instance.BeginTouch -= HandleBeginTouch;
            InputController.Instance.EndTouch -= HandleEndTouch;
            InputController.Instance.Drag -= HandleDrag;
            InputController.Instance.EndDrag -= HandleEndDrag;
            InputController.Instance.GesturesAborted -= HandleGesturesAborted;

            _State = ComponentState.Idle;
        }

        private void Update()
        {
            switch(_State)
            {
                case ComponentState.Dragging:
                {
                    // Raw angles change only in the input handlers; sampling them here once per
                    // frame makes several drag events in one frame count as one step.
                    _RawYawAverage.Add(_RawYaw);
                    _RawPitchAverage.Add(_RawPitch);

                    _SmoothYaw = _RawYawAverage.Value;
                    _SmoothPitch = _RawPitchAverage.Value;

                    _CameraTransform.Yaw = Mathf.Repeat(_SmoothYaw, 360f);
                    _CameraTransform.Pitch = LimitPitch(_SmoothPitch);

                    // DeltaAngle keeps a wrap past 0 or 360 from producing a huge speed, and pitch
                    // speed comes from the limited camera pitch, so the coast starts from what the
                    // camera actually did.
                    _RotationSpeed.Add(new Vector2((Mathf.DeltaAngle(_LastYaw, _SmoothYaw) / Time.deltaTime),
                        (Mathf.DeltaAngle(_LastPitch, _CameraTransform.Pitch) / Time.deltaTime)));

                    _LastPitch = _CameraTransform.Pitch;
                    _LastYaw = _SmoothYaw;
                }
                break;

                case ComponentState.ContinuingMovement:
                {
                    UpdateContinueMovement();
                }
                break;
            }
        }

        private bool BlockAction(Vector2 touchPosition)
        {
            Camera cam = UICamera ? UICamera : _Camera;
            bool block = false;

            // A touch is blocked when it falls inside any blocker's RectTransform as seen by the
            // UI camera, or by this camera when no UI camera was found.
            FindObjectsOfType<CameraUIBlockerComponent>().ToList().ForEach(item =>
            {
                if (RectTransformUtility.RectangleContainsScreenPoint(item.transform as RectTransform, touchPosition, cam))
                {
                    block = true;
                }
            });

            return block;
        }

        private void HandleBeginDrag(object aSender, MonoTouchEventArgs aTouch)
        {
            if(BlockAction(aTouch.Position))
            {
                return;
            }
            aTouch.Use();

            InputController.Instance.Drag.Add(HandleDrag);
            InputController.Instance.EndDrag.Add(HandleEndDrag);

            InputController.Instance.GesturesAborted += HandleGesturesAborted;

            StartRotate(aTouch);
        }

        private void HandleDrag(object aSender, MonoTouchEventArgs aTouch)
        {
            aTouch.Use();

            UpdateRotate(aTouch);
        }

        private void HandleEndDrag(object aSender, MonoTouchEventArgs aTouch)
        {
            aTouch.Use();

            InputController.Instance.Drag -= HandleDrag;
            InputController.Instance.EndDrag -= HandleEndDrag;
            InputController.Instance.GesturesAborted -= HandleGesturesAborted;

            EndRotate();

            if(OnGesture != null)
            {
                OnGesture(this, aTouch, "endRotate");
            }
        }

        private void HandleGesturesAborted(object aSender, EventArgs aEventArgs)
        {
            InputController.Instance.Drag -= HandleDrag;
            InputController.Instance.EndDrag -= HandleEndDrag;
            InputController.Instance.GesturesAborted -= HandleGesturesAborted;

            EndRotate();
        }


        private void HandleBeginTouch(object aSender, MonoTouchEventArgs aTouch)
        {
            // A touch during coasting stops it and waits for the fingers to lift; removing before
            // adding keeps at most one EndTouch subscription.
            if(_State == ComponentState.ContinuingMovement)
            {
                _State = ComponentState.Idle;

                InputController.Instance.EndTouch -= HandleEndTouch;
                InputController.Instance.EndTouch += HandleEndTouch;
            }
        }

        private void HandleEndTouch(object aSender, MonoTouchEventArgs aTouch)
        {
            // Acts only once every finger has lifted and no drag has taken over; the coast
            // restarts from rest at the current angles, and StartContinueMovement goes straight to
            // Idle unless pitch lies below _MinPitchUnforced or above _MaxPitch.
            if(FingerGestures.Touches.Count == 0 && _State == ComponentState.Idle)
            {
                InputController.Instance.EndTouch -= HandleEndTouch;

                _ContinueMovementSpeed = Vector2.zero;
                _SmoothPitch = InverseLimitPitch(_CameraTransform.Pitch);
                _SmoothYaw = _CameraTransform.Yaw;

                StartContinueMovement();
            }
        }

        private void StartRotate(MonoTouchEventArgs aTouch)
        {
            _LastPitch = _CameraTransform.Pitch;
            // Raw pitch is set through the inverse of the limit curve, so the first drag frame
            // maps back to the pitch already shown instead of jumping.
            _SmoothPitch = _RawPitch = InverseLimitPitch(_CameraTransform.Pitch);
            _LastYaw = _SmoothYaw = _RawYaw = _CameraTransform.Yaw;
            _LastDragTime = Time.time;

            _RawYawAverage.Clear();
            _RawPitchAverage.Clear();
            _RotationSpeed.Clear();

            _State = ComponentState.Dragging;
        }

        private void UpdateRotate(MonoTouchEventArgs aTouch)
        {
            // Deltas are normalized by the mean screen dimension: on a 1920 by 1080 camera the
            // divisor is 1500, so a 150 pixel move counts as 0.1.
            float theDeltaMultiplier = 0.5f * (_Camera.pixelWidth + _Camera.pixelHeight);
            float theDeltaX = aTouch.Delta.x / theDeltaMultiplier;
            float theDeltaY = aTouch.Delta.y / theDeltaMultiplier;

            // This is zero when two drag events arrive in one frame; the speed is then taken as
            // _MaxDragSpeed along the delta, or zero when there is no delta.
            float theDeltaTime = Time.time - _LastDragTime;

            Vector2 theTouchSpeed = theDeltaTime > 0f
                ? new Vector2(theDeltaX / theDeltaTime, theDeltaY / theDeltaTime)
                : new Vector2(theDeltaX, theDeltaY).normalized * _MaxDragSpeed;
            _LastDragTime = Time.time;

            // Capping the speed scales the deltas by the same factor, so a fast flick turns no
            // further than _MaxDragSpeed allows for the elapsed time.
            if (theTouchSpeed.magnitude > _MaxDragSpeed)
            {
                float theMultiplier = _MaxDragSpeed / theTouchSpeed.magnitude;
                theTouchSpeed *= theMultiplier;
                theDeltaX *= theMultiplier;
                theDeltaY *= theMultiplier;
            }
            // Slow drags turn less: speeds of 1/3 unit per second and above get the full factor,
            // while 1/6 gives sin(45°), about 0.71.
            float theFalloff = SineEaseOut(0f, 1f, Mathf.Clamp01(3f * theTouchSpeed.magnitude));

            _RawYaw += theFalloff * YAW_SPEED * theDeltaX;

            float theRawPitch = _RawPitch + theFalloff * PITCH_SPEED * -theDeltaY;

            float theLimitPitch = LimitPitch(theRawPitch);

            // Outside the slow-down zones every step is kept. Inside one, a step deeper in is kept
            // only while LimitPitch still changes by more than 0.1 over the next degree, and a
            // step that moves the limited pitch back toward the free range passes the last test.
            // Raw pitch therefore stops advancing where the curve flattens, so reversing the drag
            // responds at once.
            if(theRawPitch.Equals(theLimitPitch)
                || Math.Abs(LimitPitch(theRawPitch + 1f) - theLimitPitch) > 0.1f // slow down areas
                || (theLimitPitch < theRawPitch) == (theLimitPitch < LimitPitch(_RawPitch)))
            {
                _RawPitch = theRawPitch;
            }
        }

        private void EndRotate()
        {
            _ContinueMovementSpeed = _RotationSpeed.Value;

            StartContinueMovement();
        }

        private void StartContinueMovement()
        {
            Vector2 theMovementDir = _ContinueMovementSpeed.normalized;
            float theMovementSpeed = _ContinueMovementSpeed.magnitude;

            float theFieldOfView = _CameraTransform.FieldOfView;

            // Speeds are judged relative to field of view: at FieldOfView 60, speeds below 7.5
            // degrees per second count as zero.
            if (theMovementSpeed / theFieldOfView < _ContinueMovementSpeedThreshold)
            {
                theMovementSpeed = 0;
            }

            // Set one frame back so the first evaluation already advances along the curve.
            _ContinueMovementStartTime = Time.time - Time.deltaTime;


            // Deceleration opposes the motion on each axis: at 100 degrees per second purely in
            // yaw it is 4·100 + 10 = 410 against yaw, and zero on pitch because the direction's y
            // is 0.
            float theYawAcceleration = -(_ContinueMovementAccelerationVar * theMovementSpeed + _ContinueMovementAccelerationConst)
                                       * theMovementDir.x;
            _YawContinueMovementFunction = CubicFunction.AnimateToStandStill(
                _SmoothYaw,
                theMovementSpeed * theMovementDir.x,
                theYawAcceleration,
                out _YawContinueMovementDuration);

            float thePitchAcceleration = -(_ContinueMovementAccelerationVar * theMovementSpeed + _ContinueMovementAccelerationConst)
                                       * theMovementDir.y;
            _PitchContinueMovementFunction = CubicFunction.AnimateToStandStill(
                _CameraTransform.Pitch,
                theMovementSpeed * theMovementDir.y,
                thePitchAcceleration,
                out _PitchContinueMovementDuration);

            float theEndAngle = _PitchContinueMovementFunction.Evaluate(_PitchContinueMovementDuration);
            // A curve that would come to rest outside the pitch range is replaced by one ending
            // exactly at the bound; these branches keep the coast running even at zero speed.
            if (theEndAngle < _MinPitchUnforced)
            {
                _PitchContinueMovementFunction = CubicFunction.AnimateFromTo(_CameraTransform.Pitch, _MinPitchUnforced,
                    theMovementSpeed * theMovementDir.y,
                    out _PitchContinueMovementDuration);
                // When AnimateFromTo yields no duration, a half-second move from rest to
                // _MinPitchUnforced is used instead.
                if (_PitchContinueMovementDuration == 0)
                {
                    _PitchContinueMovementDuration = 0.5f;
                    theMovementSpeed = 0f;

                    _PitchContinueMovementFunction = CubicFunction.AnimateFromTo(_CameraTransform.Pitch, _MinPitchUnforced,
                        theMovementSpeed * theMovementDir.y,
                        _PitchContinueMovementDuration);
                }
            }
            else if (theEndAngle > _MaxPitch)
            {
                _PitchContinueMovementFunction = CubicFunction.AnimateFromTo(_CameraTransform.Pitch, _MaxPitch,
                    theMovementSpeed * theMovementDir.y,
                    out _PitchContinueMovementDuration);
            }
            else if (theMovementSpeed == 0)
            {
                _State = ComponentState.Idle;
                return;
            }

            _State = ComponentState.ContinuingMovement;
        }

        private void UpdateContinueMovement()
        {
            // Each axis is clamped to its own duration and then holds its end value; the state
            // returns to Idle only when both are done.
            bool theYawMoveDone = Time.time > _ContinueMovementStartTime + _YawContinueMovementDuration;
            _CameraTransform.Yaw = _YawContinueMovementFunction.Evaluate(
                theYawMoveDone ? _YawContinueMovementDuration : Time.time - _ContinueMovementStartTime);

            bool thePitchMoveDone = Time.time > _ContinueMovementStartTime + _PitchContinueMovementDuration;
            _CameraTransform.Pitch = _PitchContinueMovementFunction.Evaluate(
                thePitchMoveDone ? _PitchContinueMovementDuration : Time.time - _ContinueMovementStartTime);

            if(thePitchMoveDone && theYawMoveDone)
            {
                _State = ComponentState.Idle;
            }
        }

        private float LimitPitch(float aPitch)
        {
            // With S the slow-down start, M the span from S down to _MinPitch and d the distance
            // of the input below S, the result drops by M·(1 − 1/(1 + d/M)): d = M gives S − M/2,
            // and larger d approaches _MinPitch without reaching it.
            if (aPitch < _MinPitchSlowDownStart)
            {
                var theMaxSlowDown = _MinPitchSlowDownStart - _MinPitch;
                return _MinPitchSlowDownStart - theMaxSlowDown * (1f - 1f / (1f + (_MinPitchSlowDownStart - aPitch) / theMaxSlowDown));
            }
            // The sine ease covers 15 shown degrees over 35 raw ones: raw 92.5 shows 75 +
            // 15·sin(45°) ≈ 85.6, and raw 110 or more shows 90.
            if (aPitch > _MaxPitchSlowDownStart)
            {
                return SineEaseOut(
                    _MaxPitchSlowDownStart,
                    _MaxPitch,
                    (aPitch - _MaxPitchSlowDownStart) / _MaxPitchSlowDownAngle);
            }
            return aPitch;
        }

        private float InverseLimitPitch(float aPitch)
        {
            // Inverts LimitPitch after mapping the angle into (−180, 180]; a shown 85.6 maps back
            // to 92.5, so the limited pitch survives the round trip.
            aPitch = NormalizePitch(aPitch);

            if (aPitch < _MinPitchSlowDownStart)
            {
                var theMaxSlowDown = _MinPitchSlowDownStart - _MinPitch;
                return _MinPitchSlowDownStart - theMaxSlowDown * (-1f - theMaxSlowDown / (_MinPitchSlowDownStart - theMaxSlowDown - aPitch));
            }
            if (aPitch > _MaxPitchSlowDownStart)
            {
                return _MaxPitchSlowDownStart + SineEaseOutInv(_MaxPitchSlowDownStart, _MaxPitch, aPitch) * _MaxPitchSlowDownAngle;
            }
            return aPitch;
        }

        private float NormalizePitch(float aPitch)
        {
            // Repeat gives [0, 360); subtracting 360 above 180 yields (−180, 180], so 350 becomes
            // −10.
            aPitch = Mathf.Repeat(aPitch, 360f);

            if(aPitch > 180f)
            {
                aPitch -= 360f;
            }

            return aPitch;
        }

        private float SineEaseOut(float aStart, float aEnd, float aFraction)
        {
            return aStart + (aEnd - aStart) * Mathf.Sin(Mathf.Clamp01(aFraction) * Mathf.PI / 2f);
        }

        /// <summary>
        /// Returns the fraction, clamped to [−1, 1] before Asin, that SineEaseOut would need in
        /// order to produce aValue.
        /// </summary>
        private float SineEaseOutInv(float aStart, float aEnd, float aValue)
        {
            return 2f * Mathf.Asin(Mathf.Clamp((aValue - aStart) / (aEnd - aStart), -1f, 1f)) / Mathf.PI;
        }
    }
}
