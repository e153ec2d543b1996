/*
 * Interpolates a camera pose between two CameraTransform instances over time and stores the
 * blended result in its own inherited fields. Animate is a coroutine that calls InitAnimation
 * once, then calls UpdateAnimation each frame with the eased fraction. It finishes by applying the
 * end pose and raising Complete. Angles are blended through shortest-arc offsets rather than raw
 * Euler values. From may keep changing while the transition runs: its angle changes are folded
 * into the offsets each frame, and with ApplyTargetChangeToSource the motion of To is copied onto
 * From as well.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Lorneren.Bikes.View.Components.Cameras
{
    public class CameraTransition : CameraTransform
    {
        public CameraTransform From { get { return _From; } }
        public CameraTransform To { get { return _To; } }

        private readonly CameraTransform _From;
        private readonly CameraTransform _To;
        private Vector3 _LastFromRotation;
        private Vector3 _RotationOffset;
        private Vector3 _LastFromObjectRotation;
        private Vector3 _ObjectRotationOffset;
        private Vector3 _LastToPosition;
        private Quaternion _LastToRotation;

        public bool ApplyTargetChangeToSource { get; set; }

        public EventHandler Complete;

        private Func<float, float> _Ease;

        public CameraTransition(CameraTransform aFrom, CameraTransform aTo, Func<float, float> aEase)
        {
            _From = aFrom;
            _To = aTo;
            _Ease = aEase;
            ApplyTargetChangeToSource = false;
        }

        public IEnumerator Animate(float aDuration)
        {
            InitAnimation();

            // Time advances by the frame delta, so the ease function sees values from 0 up to just
            // below 1. A duration of zero or less skips the loop and jumps straight to the end
            // pose.
            for (float theTime = 0.0f; theTime < aDuration; theTime += Time.deltaTime)
            {
                UpdateAnimation(_Ease(theTime / aDuration));
                yield return 0;
            }

            // The end pose is applied, then applied again one frame later, so a change to To
            // during that frame still shows before Complete is raised.
            UpdateAnimation(1.0f);
            yield return 0;
            UpdateAnimation(1.0f);

            if (Complete != null)
                Complete(this, EventArgs.Empty);
        }

        private void InitAnimation()
        {
            // Each offset is the shortest signed angle from To to From. Blending yaw from 350 to
            // 10 stores -20 and passes through 0, instead of sweeping 340 degrees.
            _RotationOffset = new Vector3(Mathf.DeltaAngle(_To.Pitch, _From.Pitch),
                                                  Mathf.DeltaAngle(_To.Yaw, _From.Yaw),
                                                  Mathf.DeltaAngle(_To.Roll, _From.Roll));
            _LastFromRotation = new Vector3(_From.Pitch, _From.Yaw, _From.Roll);

            Vector3 theTo = _To.ObjectRotation.eulerAngles;
            Vector3 theFrom = _From.ObjectRotation.eulerAngles;
            _ObjectRotationOffset = new Vector3(Mathf.DeltaAngle(theTo.x, theFrom.x),
                                                        Mathf.DeltaAngle(theTo.y, theFrom.y),
                                                        Mathf.DeltaAngle(theTo.z, theFrom.z));
            _LastFromObjectRotation = theFrom;

            // Baseline for the per-frame To deltas used when ApplyTargetChangeToSource is on.
            _LastToPosition = _To.Position;
            _LastToRotation = _To.Rotation;
        }

        private void UpdateAnimation(float aFraction)
        {
            if (ApplyTargetChangeToSource)
            {
                // From is shifted by however far To moved since the last update, so both ends
                // travel together.
                _From.Position += (_To.Position - _LastToPosition);
                // Should determine the rotation to transform (_LastToRotation) -> (To.Rotation) into (From.Rotation)
                _From.Rotation = (_To.Rotation * Quaternion.Inverse(_LastToRotation)) * _From.Rotation;
                _LastToPosition = _To.Position;

                _LastToRotation = _To.Rotation;
            }

            // Target, distance, clip planes, field of view and object position blend linearly. The
            // camera position itself is derived from the blended target, angles and distance.
            Target = Vector3.Lerp(_From.Target, _To.Target, aFraction);
            TargetDistance = Mathf.Lerp(_From.TargetDistance, _To.TargetDistance, aFraction);
            Near = Mathf.Lerp(_From.Near, _To.Near, aFraction);
            Far = Mathf.Lerp(_From.Far, _To.Far, aFraction);
            FieldOfView = Mathf.Lerp(_From.FieldOfView, _To.FieldOfView, aFraction);
            ObjectPosition = Vector3.Lerp(_From.ObjectPosition, _To.ObjectPosition, aFraction);

            // Any rotation of From since the last frame is added to the offset, so the fraction-0
            // end keeps matching From's current angles.
            _RotationOffset.x += Mathf.DeltaAngle(_LastFromRotation.x, _From.Pitch);
            _RotationOffset.y += Mathf.DeltaAngle(_LastFromRotation.y, _From.Yaw);
            _RotationOffset.z += Mathf.DeltaAngle(_LastFromRotation.z, _From.Roll);
            _LastFromRotation.x = _From.Pitch;
            _LastFromRotation.y = _From.Yaw;
            _LastFromRotation.z = _From.Roll;

            // At fraction 0 this gives To plus the full offset, which equals From's angle modulo
            // 360; at fraction 1 it is exactly To. Example: To yaw 10, offset -20 and fraction 0.5
            // give yaw 0.
            Pitch = _To.Pitch + (1 - aFraction) * _RotationOffset.x;
            Yaw = _To.Yaw + (1 - aFraction) * _RotationOffset.y;
            Roll = _To.Roll + (1 - aFraction) * _RotationOffset.z;

            // The object rotation is blended the same way, through its Euler angles and a tracked
            // shortest-arc offset.
            Vector3 theTo = _To.ObjectRotation.eulerAngles;
            Vector3 theFrom = _From.ObjectRotation.eulerAngles;
            _ObjectRotationOffset.x += Mathf.DeltaAngle(_LastFromObjectRotation.x, theFrom.x);
            _ObjectRotationOffset.y += Mathf.DeltaAngle(_LastFromObjectRotation.y, theFrom.y);
            _ObjectRotationOffset.z += Mathf.DeltaAngle(_LastFromObjectRotation.z, theFrom.z);
            _LastFromObjectRotation = theFrom;
            ObjectRotation = Quaternion.Euler(theTo + (1 - aFraction) * _ObjectRotationOffset);
        }
    }
}
