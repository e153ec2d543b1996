/*
 * Camera controller for the configuration view. On Awake it adds an orbit component and a zoom
 * component to its own GameObject, then keeps both fed with the same CameraTransform and Bounds.
 * Both components switch on and off with this controller, and zoom only runs once the orbit amount
 * reaches 1. Orbit amount changes from the orbit component are raised again as this controller's
 * OrbitAmountChanged.
 */
using System;
using UnityEngine;

namespace Lorneren.Bikes.View.Components.Cameras
{
    public class ConfigurationCameraController : MonoBehaviour, ICameraController
    {
        public float OrbitAmount { get { return _OrbitComponent.OrbitAmount; } }
        public Bounds Bounds
        {
            get { return _Bounds; }
            set
            {
                // Both components are reached through fields that Awake fills, so this setter
                // needs Awake to have run first.
                _Bounds = value;
                _OrbitComponent.Bounds = _Bounds;
                _ZoomComponent.Bounds = _Bounds;
            }
        }

        public CameraTransform CameraTransform
        {
            get { return _CameraTransform; }
            set
            {
                // Reassigning the same instance is skipped. Awake relies on the initial null so
                // that the first transform reaches both components.
                if (_CameraTransform != value)
                {
                    _CameraTransform = value;
                    _OrbitComponent.CameraTransform = _CameraTransform;
                    _ZoomComponent.CameraTransform = _CameraTransform;
                }
            }
        }

        public CameraTransform ReferenceOrbitTransform
        {
            set { _OrbitComponent.ReferenceOrbitTransform = value; }
            get { return _OrbitComponent.ReferenceOrbitTransform; }
        }

        private ConfigurationOrbitComponent _OrbitComponent;
        private OrbitZoomComponent _ZoomComponent;
        private CameraTransform _CameraTransform;
        private Bounds _Bounds;

        public EventHandler OrbitAmountChanged;

        void Awake()
        {
            _ZoomComponent = gameObject.AddComponent<OrbitZoomComponent>();
            _OrbitComponent = gameObject.AddComponent<ConfigurationOrbitComponent>();
            _OrbitComponent.OrbitAmountChanged += HandleOrbitAmountChanged;
            // The components are created before these assignments because both setters forward to
            // them.
            CameraTransform = new CameraTransform();
            ReferenceOrbitTransform = new CameraTransform();
        }

        void OnDestroy()
        {
            if (_ZoomComponent != null)
            {
                Destroy(_ZoomComponent);
                _ZoomComponent = null;
            }

            if (_OrbitComponent != null)
            {
                // The handler is unsubscribed before the orbit component is destroyed.
                _OrbitComponent.OrbitAmountChanged -= HandleOrbitAmountChanged;
                Destroy(_OrbitComponent);
                _OrbitComponent = null;
            }
        }

        void OnEnable()
        {
            UpdateComponentActivation();
        }

        void OnDisable()
        {
            UpdateComponentActivation();
        }

        /// <summary>
        /// Runs from OnEnable, OnDisable and every orbit change. Zoom runs only when OrbitAmount is
        /// at least 1; at 0.6, for example, only orbiting is enabled.
        /// </summary>
        void UpdateComponentActivation()
        {
            if (enabled)
            {
                _OrbitComponent.enabled = true;
                _ZoomComponent.enabled = OrbitAmount >= 1.0f;
            }
            else
            {
                _ZoomComponent.enabled = false;
                _OrbitComponent.enabled = false;
            }
        }

        private void HandleOrbitAmountChanged(object aSender, EventArgs aEventArgs)
        {
            // Activation is updated before listeners are told, so they already see zoom switched
            // on or off.
            UpdateComponentActivation();

            if (OrbitAmountChanged != null)
                OrbitAmountChanged(this, EventArgs.Empty);
        }

        public void Disable()
        {
            enabled = false;
        }

        public void Enable()
        {
            enabled = true;
        }
    }
}
