/*
 * Drives a CameraTransform from a separate tracked Unity camera, while drags can also pan it or
 * turn the viewed object about the vertical axis. Awake adds an ObjectMoveComponent and an
 * ObjectRotateComponent to the same GameObject and gives each the same CameraTransform. Enabling
 * or disabling this controller switches both components on or off with it. Each frame, Update
 * copies the tracked camera's rotation and field of view but adds only its change in position
 * since the last frame, so offsets the move component applied earlier are kept and not
 * overwritten.
 */
using UnityEngine;

using Alsanex.UnityLib.Input;
using Alsanex.UnityLib.Math;

namespace Lorneren.Bikes.View.Components.Cameras
{
	public class MarkerCameraController : MonoBehaviour, ICameraController
	{	
		private ObjectMoveComponent _MoveComponent;
		private ObjectRotateComponent _RotateComponent;
		private CameraTransform _CameraTransform;
		private Camera _TrackedCamera;
		private Vector3 _PreviousTrackedCameraPosition;
		private Bounds _Bounds;
		
		public CameraTransform CameraTransform 
		{ 
			get 
			{
				return _CameraTransform;	
			}
			set 
			{
				// Assigning the same transform again does nothing. A new one is first filled from
				// the tracked camera, then handed to both components, which reset their gesture
				// state when it changes.
				if(_CameraTransform != value)
				{
					_CameraTransform = value;
					InitTransform();
					_MoveComponent.CameraTransform = _CameraTransform;
					_RotateComponent.CameraTransform = _CameraTransform;
				}
			}
		}	
		public Camera TrackedCamera 
		{ 
			get 
			{
				return _TrackedCamera;	
			}
			set 
			{
				// Re-seeding on a camera change also resets the previous-position baseline, so the
				// next Update adds no jump from the old camera's position.
				if(_TrackedCamera!=value)
				{
					_TrackedCamera = value;
					InitTransform();
				}
			}
		}	
		public Bounds Bounds
		{
			get
			{
				return _Bounds;	
			}
			set
			{
				_Bounds = value;
				// Only the move component reads the bounds; it uses their centre to find the
				// distance that scales drags.
				_MoveComponent.Bounds = _Bounds;
			}	
		}
		
		public void Disable()
		{
			enabled = false;	
		}
		
		public void Enable()
		{
			enabled = true;	
		}
		
		void Awake()
		{
			_MoveComponent = gameObject.AddComponent<ObjectMoveComponent>();
			_RotateComponent = gameObject.AddComponent<ObjectRotateComponent>();
			// Assigning through the property rather than the field pushes the new transform into
			// both components just added. No tracked camera is set yet, so InitTransform leaves it
			// unfilled.
			CameraTransform = new CameraTransform();
		}
		
		void OnEnable()
		{
			_MoveComponent.enabled = true;
			_RotateComponent.enabled = true;
		}
		
		void OnDisable()
		{
			_MoveComponent.enabled = false;
			_RotateComponent.enabled = false;
		}

		void OnDestroy()
		{
			if(_MoveComponent != null)
			{
				Destroy(_MoveComponent);
				_MoveComponent = null;
			}

			if(_RotateComponent != null)
			{
				Destroy(_RotateComponent);
				_RotateComponent = null;
			}
		}

		void Update()
		{
			if(_TrackedCamera != null)
			{
				// Adds only the tracked camera's movement. For example, if it moved from (0,0,0)
				// to (1,0,0) while a pan had put Position at (5,0,2), Position becomes (6,0,2).
				_CameraTransform.Position = _CameraTransform.Position + _TrackedCamera.transform.position - _PreviousTrackedCameraPosition;
				_CameraTransform.Rotation = _TrackedCamera.transform.rotation;
				_CameraTransform.FieldOfView = CameraUtils.CalculateFovFromProjectionMatrix(_TrackedCamera.projectionMatrix);
				
				_PreviousTrackedCameraPosition = _TrackedCamera.transform.position;
			}
		}
		
		void InitTransform()
		{
			if(_TrackedCamera != null)
			{
				_CameraTransform.Position = _PreviousTrackedCameraPosition = _TrackedCamera.transform.position;
				_CameraTransform.Rotation = _TrackedCamera.transform.rotation;
				_CameraTransform.FieldOfView = CameraUtils.CalculateFovFromProjectionMatrix(_TrackedCamera.projectionMatrix);
			}
		}
	}
}
