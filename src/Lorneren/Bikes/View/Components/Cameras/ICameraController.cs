/*
 * Declares a touch-gesture callback type and a camera controller contract with a settable
 * transform and bounds, plus Disable and Enable.
 */
using UnityEngine;
using Alsanex.UnityLib.Input;

namespace Lorneren.Bikes.View.Components.Cameras
{
    public delegate void GestureHandler(object sender, MonoTouchEventArgs evtArgs, string type);

    public interface ICameraController
    {
        CameraTransform CameraTransform { get; set; }
        Bounds Bounds { get; set; }

        void Disable();
        void Enable();
    }
}
