/*
 * Camera helpers that tilt a plane so the camera never sees it too edge-on, and that recover field
 * of view from a projection matrix.
 */
using UnityEngine;

namespace Lorneren.Bikes.View.Components.Cameras
{
    public class CameraUtils
    {
        public static Plane GetProjectionPlane(Vector3 aPlaneOrigin, Vector3 aPlaneNormal, Camera aCamera, float aMinimumAngle)
        {
            Vector3 thePositionFromCamera = -aCamera.worldToCameraMatrix.MultiplyPoint(aPlaneOrigin);
            Vector3 theNormalFromCamera = aCamera.worldToCameraMatrix.MultiplyVector(aPlaneNormal);

            Vector3 theAdjustmentAxis = Vector3.Cross(Vector3.forward, theNormalFromCamera).normalized;
            thePositionFromCamera -= Vector3.Dot(thePositionFromCamera, theAdjustmentAxis) * theAdjustmentAxis;
            float theAngle = Vector3.Angle(thePositionFromCamera, theNormalFromCamera);
            float theDesiredAngle = 90 - aMinimumAngle;
            if (theAngle > theDesiredAngle)
            {
                // Slerping by desired/actual angle leaves exactly the desired angle between the
                // vector toward the camera and the normal. A minimum of 20 gives 70, so an angle
                // of 80 uses t = 0.875.
                theNormalFromCamera = Vector3.Slerp(thePositionFromCamera, theNormalFromCamera, theDesiredAngle / theAngle).normalized;
            }
            Vector3 theNormal = aCamera.cameraToWorldMatrix.MultiplyVector(theNormalFromCamera);

            return new Plane(theNormal, aPlaneOrigin);
        }

        public static float CalculateFovFromProjectionMatrix(Matrix4x4 aMatrix)
        {
            // m11 of a perspective matrix is the cotangent of half the vertical field of view; m11
            // = 1 gives 90 degrees.
            return 2 * Mathf.Atan(1.0f / aMatrix.m11) * Mathf.Rad2Deg;
        }
    }
}
