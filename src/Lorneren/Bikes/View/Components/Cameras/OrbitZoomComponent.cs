/*
 * Changes a CameraTransform's target distance from two-finger pinches, then lets the zoom coast to
 * a stop. A pinch with neither finger over a CameraUIBlockerComponent rect attaches the pinch
 * handlers, which only store the latest delta and midpoint; Update turns that delta into a
 * smoothed speed once per frame and applies it through DoZoom. On pinch end, a fast enough
 * averaged speed becomes a cubic deceleration curve whose per-frame increments pass through the
 * same DoZoom, until the curve ends or a touch cancels it. DoZoom scales each step by the visible
 * height at the target and bounds the distance by limits derived from Bounds.
 */
using System;
using UnityEngine;
using Alsanex.UnityLib.Input;
using Alsanex.UnityLib.Math;
using Vector2 = UnityEngine.Vector2;
using System.Linq;

namespace Lorneren.Bikes.View.Components.Cameras
{
    public class OrbitZoomComponent : MonoBehaviour
    {
        private enum ComponentState
        {
            Idle,
            Zooming,
            ContinuingMovement
        }

        public Bounds Bounds { get; set; }

        public CameraTransform CameraTransform
        {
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

        private float _ZoomSpeed = 3f;

        private FloatAverage _PinchSpeedAverage = new FloatAverage(5, 1f);

        private FloatAverage _ContinueMovePinchSpeedAverage = new FloatAverage();
        private float _ContinueMovementSpeedThreshold = 0.25f;
        private float _ContinueMovementAccellerationConst = 0.5f;
        private float _ContinueMovementAccellerationVar = 2f;

        private Camera UICamera;
        private Camera _Camera;

        private CameraTransform _CameraTransform;

        private ComponentState _State;

        private Vector2 _ZoomPosition;
        private float _PinchDelta;
        private float _ContinueMovementStartTime;
        private float _LastFingerDistance;
        private float _ContinueMovementDuration;

        private CubicFunction _ContinueMovementFunction;

        /// <summary>
        /// Distance at which a sphere of radius 1.25 times the largest bounds extent fills the
        /// narrower view, using width over height in portrait; at field of view 60 in landscape
        /// with largest extent 2 this is 2.5 / 0.577 ≈ 4.33, and it never drops below 2.
        /// </summary>
        public float MaxTargetDistance
        {
            get
            {
                try
                {
                    var theHalfFovTan = Mathf.Tan(Mathf.Deg2Rad * 0.5f * _CameraTransform.FieldOfView);

                    if(Screen.width < Screen.height)
                    {
                        theHalfFovTan *= (float)Screen.width / (float)Screen.height;
                    }

                    var theBoundsRadius = 1.25f * Mathf.Max(Bounds.extents.x, Bounds.extents.y, Bounds.extents.z);

                    return Mathf.Max(2f, theBoundsRadius / theHalfFovTan);
                }
                catch (NullReferenceException)
                {
                    // Any NullReferenceException raised while computing the distance gives 0.
                    return 0;
                }
            }
        }

        public float MinTargetDistance
        {
            // 1.25 times the half-diagonal of the bounds, keeping the target distance outside a
            // sphere around the whole box.
            get { return 1.25f * Bounds.extents.magnitude; }
        }

        public void  Reset()
        {
            _State = ComponentState.Idle;
        }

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
            InputController.Instance.BeginPinch += HandleBeginPinch;
            InputController.Instance.BeginTouch += HandleBeginTouch;
        }

        private void OnDisable()
        {
            // Per-gesture pinch handlers are removed as well, and the state is reset so no zoom
            // resumes on re-enable.
            InputController.Instance.BeginPinch -= HandleBeginPinch;
            InputController.Instance.BeginTouch -= HandleBeginTouch;

            InputController.Instance.Pinch -= HandlePinch;
            InputController.Instance.EndPinch -= HandleEndPinch;

            _State = ComponentState.Idle;
        }

        private void Update()
        {
            switch(_State)
            {
                case ComponentState.Zooming:
                {
                    // The stored delta becomes a speed per second and feeds both averages;
                    // clearing it makes frames with no pinch event count as zero speed, and the
                    // live zoom applies the five-sample average times frame time.
                    var theSpeed = _PinchDelta / Time.deltaTime;
                    _PinchSpeedAverage.Add(theSpeed);
                    _ContinueMovePinchSpeedAverage.Add(theSpeed);
                    _PinchDelta = 0f;

                    DoZoom(_ZoomPosition, _PinchSpeedAverage.Value * Time.deltaTime);
                }
                break;

                case ComponentState.ContinuingMovement:
                {
                    UpdateContinueMovement();
                }
                break;
            }
        }

        private bool BlockAction(MultiTouchEventArgs aTouch)
        {
            // Blocked if either finger lies in any blocker rect, seen through the UI camera when
            // one was found.
            Camera cam = UICamera ? UICamera : _Camera;
            bool block = false;

            FindObjectsOfType<CameraUIBlockerComponent>().ToList().ForEach(item =>
            {
                if (RectTransformUtility.RectangleContainsScreenPoint(item.transform as RectTransform, aTouch.Position1, cam))
                {
                    block = true;
                }
                if (RectTransformUtility.RectangleContainsScreenPoint(item.transform as RectTransform, aTouch.Position2, cam))
                {
                    block = true;
                }
            });

            return block;
        }

        private void HandleBeginPinch(object aSender, MultiTouchEventArgs aTouch)
        {
            if(BlockAction(aTouch))
            {
                return;
            }
            aTouch.Use();

            InitZoom(aTouch);

            InputController.Instance.Pinch.Add(HandlePinch);
            InputController.Instance.EndPinch.Add(HandleEndPinch);
        }

        private void HandlePinch(object aSender, MultiTouchEventArgs aTouch)
        {
            aTouch.Use();

            UpdateZoom(aTouch);
        }

        private void HandleEndPinch(object aSender, MultiTouchEventArgs aTouch)
        {
            aTouch.Use();

            InputController.Instance.Pinch -= HandlePinch;
            InputController.Instance.EndPinch -= HandleEndPinch;

            EndZoom(aTouch);
        }

        private void HandleBeginTouch(object aSender, MonoTouchEventArgs aTouch)
        {
            if(_State == ComponentState.ContinuingMovement)
            {
                _State = ComponentState.Idle;
            }
        }

        private void InitZoom(MultiTouchEventArgs aTouch)
        {
            _ZoomPosition = 0.5f * (aTouch.Position1 + aTouch.Position2);
            _PinchDelta = 0f;
            _PinchSpeedAverage.Clear();
            _ContinueMovePinchSpeedAverage.Clear();

            _State = ComponentState.Zooming;
        }

        private void UpdateZoom(MultiTouchEventArgs aTouch)
        {
            _ZoomPosition = 0.5f * (aTouch.Position1 + aTouch.Position2);
            // Only the latest delta per frame is kept; earlier events in the same frame are
            // overwritten.
            _PinchDelta = aTouch.Delta;
        }

        private void EndZoom(MultiTouchEventArgs aTouch)
        {
            var theDeltaVelocity = _ContinueMovePinchSpeedAverage.Value;
            // Pixel height sets the scale: at 1080 the coast needs an averaged speed of at least
            // 270 per second.
            float theMinDimension = _Camera.pixelHeight;

            if (Mathf.Abs(theDeltaVelocity) / theMinDimension < _ContinueMovementSpeedThreshold)
            {
                _State = ComponentState.Idle;
                return;
            }

            // Deceleration grows with speed and opposes it: at 1000 per second and height 1080 it
            // is 2·1000 + 0.5·1080 = 2540, made negative for a positive speed.
            var theAccelleration = _ContinueMovementAccellerationVar * Mathf.Abs(theDeltaVelocity) + _ContinueMovementAccellerationConst * theMinDimension;

            if(theDeltaVelocity > 0)
            {
                theAccelleration = -theAccelleration;
            }

            _ContinueMovementStartTime = Time.time - Time.deltaTime;
            // The curve starts at 0, and UpdateContinueMovement passes DoZoom only the difference
            // between successive samples.
            _LastFingerDistance = 0f;

            _ContinueMovementFunction = CubicFunction.AnimateToStandStill(
                _LastFingerDistance,
                theDeltaVelocity,
                theAccelleration,
                out _ContinueMovementDuration);

            _State = ComponentState.ContinuingMovement;
        }

        private void UpdateContinueMovement()
        {
            // Past the duration the curve is held at its end, so the last frame applies the
            // remaining step before going idle.
            bool theMoveDone = Time.time > _ContinueMovementStartTime + _ContinueMovementDuration;
            var theDistance = _ContinueMovementFunction.Evaluate(
                theMoveDone ? _ContinueMovementDuration : Time.time - _ContinueMovementStartTime);

            var theDelta = theDistance - _LastFingerDistance;
            _LastFingerDistance = theDistance;

            DoZoom(_ZoomPosition, theDelta);

            if (theMoveDone)
            {
                _State = ComponentState.Idle;
            }
        }

        private void DoZoom(Vector2 aZoomPosition, float aDelta)
        {
            var theTargetDistance = _CameraTransform.TargetDistance;
            // World height visible at the target, taken at no less than MinTargetDistance;
            // dividing by pixel height turns pixel deltas into world units, tripled by _ZoomSpeed.
            // At distance 5, field of view 60 and 1080 pixels, a delta of 100 moves about 1.6
            // units.
            var theHeight = 2f * Mathf.Max(theTargetDistance, MinTargetDistance)
                              * Mathf.Tan(Mathf.Deg2Rad * 0.5f * _CameraTransform.FieldOfView); // Fov is vertical, tan of half angle
            var theSpeed = _ZoomSpeed * theHeight / _Camera.pixelHeight;

            var theMaxDistance = Mathf.Max(theTargetDistance, MaxTargetDistance);
            var theSlowDownDistance = 0.5f * theMaxDistance;
            // Zooming out slows linearly over the outer half of the allowed distance: at three
            // quarters of the maximum the speed is halved.
            if(aDelta < 0 && theTargetDistance > theMaxDistance - theSlowDownDistance)
            {
                theSpeed *= Mathf.Lerp(0f, 1f, (theMaxDistance - theTargetDistance) / theSlowDownDistance);
            }

            // Zooming in, which is a positive delta, slows below distance 3: at 1.5 the speed is
            // halved.
            if(aDelta > 0)
            {
                theSlowDownDistance = 3f;
                if(theTargetDistance < theSlowDownDistance)
                {
                    theSpeed *= Mathf.Clamp01(theTargetDistance / theSlowDownDistance);
                }
            }

            // The upper bound is at least the current distance, so a view already beyond
            // MaxTargetDistance is not pulled in by this clamp.
            var theNewTargetDistance = Mathf.Clamp(theTargetDistance - theSpeed * aDelta,
                MinTargetDistance,
                theMaxDistance);

            // Yaw is read before the distance changes and written back after, keeping it at its
            // prior value.
            var theCurrentYaw = _CameraTransform.Yaw;
            _CameraTransform.TargetDistance = theNewTargetDistance;
            _CameraTransform.Yaw = theCurrentYaw;
        }
    }
}
