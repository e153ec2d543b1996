/*
 * Raises CameraRendered after the attached camera finishes each render, passing the camera itself,
 * not this component, as the sender.
 */
using System;
using UnityEngine;

namespace Lorneren.Bikes.View.Components.ViewController
{
    [RequireComponent(typeof(Camera))]
    public class CameraRenderedEventComponent : MonoBehaviour
    {
        private Camera _Camera;

        public EventHandler CameraRendered;

        private void Awake()
        {
            this._Camera = base.GetComponent<Camera>();
        }

        private void OnPostRender()
        {
            if (this.CameraRendered != null)
            {
                this.CameraRendered(this._Camera, EventArgs.Empty);
            }
        }
    }
}
