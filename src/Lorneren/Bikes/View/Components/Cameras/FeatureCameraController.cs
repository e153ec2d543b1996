/*
 * Creates a FeatureMoveComponent on its own GameObject in Awake and drives it. Bounds and
 * CameraTransform assignments are passed through, the added component's enabled flag mirrors this
 * one's, and its SelectNext and SelectPrevious events are re-raised with this controller as
 * sender. Enable and Disable toggle enabled, and OnDestroy destroys the added component.
 */
using UnityEngine;
using System;
using Alsanex.UnityLib.Input;
using Alsanex.UnityLib.Math;
using Alsanex.UnityLib.Animation;


namespace Lorneren.Bikes.View.Components.Cameras
{
    // Implements ICameraController by forwarding bounds, camera transform and
    // selection events to a FeatureMoveComponent.
    public class FeatureCameraController : MonoBehaviour, ICameraController
	{
		public Bounds       Bounds {
			get { return _Bounds; }
			set {
				_Bounds = value;
				_FeatureMoveComponent.Bounds = _Bounds;
			}
		}

		public CameraTransform CameraTransform {
			get { return _CameraTransform; }
			set {
				if (_CameraTransform != value) {
					_CameraTransform = value;
					// Only a different transform is forwarded.
					_FeatureMoveComponent.CameraTransform = _CameraTransform;
				}
			}
		}

		private FeatureMoveComponent _FeatureMoveComponent;
		private CameraTransform 	 _CameraTransform;
		private Bounds 				 _Bounds;


		public event EventHandler SelectNext;
		public event EventHandler SelectPrevious;

        private void Awake() {
		
			_FeatureMoveComponent = gameObject.AddComponent<FeatureMoveComponent>();
			_FeatureMoveComponent.SelectNext += OnSelectNext;
			_FeatureMoveComponent.SelectPrevious += OnSelectPrevious;
			// Set through the property so the new transform also reaches the move component.
			CameraTransform = new CameraTransform();
		}

		private void OnDestroy()
		{
			if (_FeatureMoveComponent != null)
			{
				// Removes the added component together with this controller.
				Destroy(_FeatureMoveComponent);
				_FeatureMoveComponent = null;
			}
		}

		void OnEnable()
		{
			_FeatureMoveComponent.enabled = true;
		}

		void OnDisable()
		{
			_FeatureMoveComponent.enabled = false;
		}


		public void Disable()
		{
			enabled = false;
		}

		public void Enable()
		{
			enabled = true;
		}

		private void OnSelectNext(object aSender, EventArgs aEventArgs)
		{
			if (SelectNext != null)
			{
				SelectNext(this, EventArgs.Empty);
			}
		}

		private void OnSelectPrevious(object aSender, EventArgs aEventArgs)
		{
			if (SelectPrevious != null)
			{
				SelectPrevious(this, EventArgs.Empty);
			}
		}
	}
}
