/*
 * Holds a camera pose as an orbit: a target point, pitch, yaw and roll in degrees, and a distance
 * back from the target, plus field of view, clip distances and the transform of the object being
 * viewed. Position and Direction are not stored but derived from target, angles and distance, so
 * setting one of them moves the other stored values. Every stored value goes through a setter that
 * rejects NaN with a logged warning and keeps the previous value. Poses are copied between
 * instances and to and from Unity cameras, and ApplyTo can place the camera in the viewed object's
 * local frame.
 */
using UnityEngine;

namespace Lorneren.Bikes.View.Components.Cameras
{
    public class CameraTransform
    {
        public Vector3 Position
        {
            // Setting Position keeps the angles and distance and moves Target instead. Example:
            // Direction forward (0,0,1), distance 3 and target (0,0,10) give Position (0,0,7).
            set { Target = value + Direction * TargetDistance; }
            get { return Target - Direction * TargetDistance; }
        }

        public Quaternion Rotation
        {
            set
            {
                // Position is derived from the angles, so it is read before they change and
                // written back after. The turn then pivots around the camera and Target moves,
                // rather than the camera orbiting the target.
                Vector3 thePosition = Position;
                // eulerAngles yields values from 0 to 360, so a pitch of -10 is stored as 350.
                Pitch = value.eulerAngles.x;
                Yaw = value.eulerAngles.y;
                Roll = value.eulerAngles.z;
                Position = thePosition;
            }

            get { return Quaternion.Euler(_Pitch, _Yaw, _Roll); }
        }

        public Vector3 Direction
        {
            set
            {
                // Unlike Rotation, this keeps Target and distance, so changing Direction swings
                // the camera around the target. Only the vector's direction matters to
                // LookRotation, not its length.
                Quaternion theRotation = Quaternion.LookRotation(value);
                Pitch = theRotation.eulerAngles.x;
                Yaw = theRotation.eulerAngles.y;
                Roll = theRotation.eulerAngles.z;
            }

            get { return Rotation * Vector3.forward; }
        }

        public Vector3 Target
        {
            set
            {
                // A NaN in any component leaves the old target in place; the same guard protects
                // every stored value below.
                if (float.IsNaN(value.x) || float.IsNaN(value.y) || float.IsNaN(value.z))
                {
                    HandleNaN("Target");
                }
                else _Target = value;
            }
            get { return _Target; }
        }

        public float Pitch
        {
            set
            {
                if (float.IsNaN(value))
                {
                    HandleNaN("Pitch");
                }
                else _Pitch = value;
            }
            get { return _Pitch; }
        }

        public float Yaw
        {
            set
            {
                if (float.IsNaN(value))
                {
                    HandleNaN("Yaw");
                }
                else _Yaw = value;
            }

            get { return _Yaw; }
        }

        public float Roll
        {
            set
            {
                if (float.IsNaN(value))
                {
                    HandleNaN("Roll");
                }
                else _Roll = value;
            }

            get { return _Roll; }
        }

        public float TargetDistance
        {
            set
            {
                if (float.IsNaN(value))
                {
                    HandleNaN("TargetDistance");
                }
                else _TargetDistance = value;
            }
            get { return _TargetDistance; }
        }

        public float FieldOfView
        {
            set
            {
                if (float.IsNaN(value))
                {
                    HandleNaN("FieldOfView");
                }
                else _FieldOfView = value;
            }
            get { return _FieldOfView; }
        }

        public float Near
        {
            set
            {
                if (float.IsNaN(value))
                {
                    HandleNaN("Near");
                }
                else _Near = value;
            }
            get { return _Near; }
        }

        public float Far
        {
            set
            {
                if (float.IsNaN(value))
                {
                    HandleNaN("Far");
                }
                else _Far = value;
            }
            get { return _Far; }
        }

        public Vector3 ObjectPosition
        {
            set
            {
                if (float.IsNaN(value.x) || float.IsNaN(value.y) || float.IsNaN(value.z))
                {
                    HandleNaN("ObjectPosition");
                }
                else _ObjectPosition = value;
            }
            get { return _ObjectPosition; }
        }

        public Quaternion ObjectRotation
        {
            set
            {
                if (float.IsNaN(value.x) || float.IsNaN(value.y) ||
                    float.IsNaN(value.z) || float.IsNaN(value.w))
                {
                    HandleNaN("ObjectRotation");
                }
                else _ObjectRotation = value;
            }
            get { return _ObjectRotation; }
        }

        private Vector3 _Target;
        private float _Pitch;
        private float _Yaw;
        private float _Roll;
        /// <summary>
        /// Defaults: three units behind the target, a 0.1 to 1000 clip range and a 60 degree field
        /// of view. The object transform starts at the origin with no rotation.
        /// </summary>
        private float _TargetDistance = 3.0f;
        private float _Near = 0.1f;
        private float _Far = 1000.0f;
        private float _FieldOfView = 60.0f;
        private Vector3 _ObjectPosition = Vector3.zero;
        Quaternion _ObjectRotation = Quaternion.identity;

        public CameraTransform()
        {
        }

        public CameraTransform(CameraTransform aCameraTransform)
        {
            CopyFrom(aCameraTransform);
        }

        public void CopyFrom(CameraTransform aCameraTransform)
        {
            // Copying goes through the setters, so a NaN in the source logs a warning and leaves
            // this instance's value unchanged. Target, angles and distance are copied directly, so
            // Position follows without any recomputation.
            Target = aCameraTransform.Target;
            TargetDistance = aCameraTransform.TargetDistance;
            FieldOfView = aCameraTransform.FieldOfView;
            Pitch = aCameraTransform.Pitch;
            Yaw = aCameraTransform.Yaw;
            Roll = aCameraTransform.Roll;
            Near = aCameraTransform.Near;
            Far = aCameraTransform.Far;

            ObjectPosition = aCameraTransform.ObjectPosition;
            ObjectRotation = aCameraTransform.ObjectRotation;
        }

        public void CopyFrom(Camera aCamera)
        {
            // Position is set before Rotation, and the Rotation setter holds that position fixed.
            // The camera therefore ends exactly where the Unity camera is, with Target placed
            // TargetDistance ahead of it. Far and the object transform keep their current values.
            Position = aCamera.transform.position;
            Rotation = aCamera.transform.rotation;
            FieldOfView = aCamera.fieldOfView;
            Near = aCamera.nearClipPlane;
        }

        public void ApplyTo(Camera aCamera, bool aIncludeObjectTransform = false)
        {
            if (aIncludeObjectTransform)
            {
                // Expresses the pose relative to the object by subtracting ObjectPosition and
                // undoing ObjectRotation. A camera orbiting a rotated object is then placed as if
                // the object sat unrotated at the origin.
                Quaternion theInverseObjectRotation = Quaternion.Inverse(ObjectRotation);
                aCamera.transform.position = theInverseObjectRotation * (Position - ObjectPosition);
                aCamera.transform.rotation = theInverseObjectRotation * Rotation;
            }
            else
            {
                aCamera.transform.position = Position;
                aCamera.transform.rotation = Rotation;
            }

            aCamera.fieldOfView = FieldOfView;
            aCamera.nearClipPlane = Near;
        }

        public void LookAt(Vector3 aTarget)
        {
            // The offset is taken from the current Position before Target changes. Setting Target,
            // then Direction, then distance keeps the camera where it was. Example: old Position
            // (0,0,0) and aTarget (0,0,10) give direction forward and distance 10, so Position =
            // (0,0,10) - 10 * forward = origin.
            Vector3 theTargetDifference = aTarget - Position;
            Target = aTarget;
            Direction = theTargetDifference.normalized;
            TargetDistance = theTargetDifference.magnitude;
        }

        private void HandleNaN(string aFieldName)
        {
            Debug.LogWarning("Invalid value specified for " + aFieldName);
        }
    }
}
