/*
 * Bundles an OrbitRotateComponent and an OrbitZoomComponent on the same GameObject behind
 * ICameraController. Awake creates both, forwards the rotate component's gesture notifications
 * through OnGesture and gives both the same new CameraTransform. The Bounds go only to the zoom
 * component, and the distance limits are read back from it. Enabling or disabling this controller
 * switches both components with it, and destroying it destroys them.
 */
using UnityEngine;
using Alsanex.UnityLib.Input;
using Alsanex.UnityLib.Math;
			
namespace Lorneren.Bikes.View.Components.Cameras
{
	public class OrbitCameraController : MonoBehaviour, ICameraController
	{	
		private OrbitRotateComponent _OrbitComponent;
		private OrbitZoomComponent _ZoomComponent;
		private CameraTransform _CameraTransform;
		private Bounds _Bounds;
		public GestureHandler OnGesture;

		public Bounds Bounds
		{
			get
			{
				return _Bounds;	
			}
			set
			{
				_Bounds = value;
				_ZoomComponent.Bounds = _Bounds;
			}	
		}
		
		public CameraTransform CameraTransform 
		{ 
			get 
			{
				return _CameraTransform;	
			}
			set 
			{
				if(_CameraTransform != value)
				{
					_CameraTransform = value;
					_OrbitComponent.CameraTransform = _CameraTransform;
					_ZoomComponent.CameraTransform = _CameraTransform;
				}
			}
		}
		
		public float MaxTargetDistance { get { return _ZoomComponent.MaxTargetDistance; } }
		
		public float MinTargetDistance { get { return _ZoomComponent.MinTargetDistance; } }
		 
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
			_OrbitComponent = gameObject.AddComponent<OrbitRotateComponent>();
			_OrbitComponent.OnGesture += HandleGestureHandler;
			
			_ZoomComponent = gameObject.AddComponent<OrbitZoomComponent>();
			// Set through the property so both components just added receive the transform.
			CameraTransform = new CameraTransform();
		}

		/// <summary>
		/// Raises OnGesture only when a handler is attached, passing the sender, event data and
		/// type string on unchanged.
		/// </summary>
		void HandleGestureHandler (object sender, MonoTouchEventArgs evtArgs, string type)
		{
			if(OnGesture != null)
			{
				OnGesture(sender, evtArgs, type);
			}
		}

		void OnDestroy()
		{
			if(_OrbitComponent != null)
			{
				Destroy(_OrbitComponent);
				_OrbitComponent = null;
			}

			if(_ZoomComponent != null)
			{
				Destroy(_ZoomComponent);
				_ZoomComponent = null;
			}
		}
		
		void OnEnable()
		{
			_OrbitComponent.enabled = true;
			_ZoomComponent.enabled = true;
		}
		
		void OnDisable()
		{
			_OrbitComponent.enabled = false;
			_ZoomComponent.enabled = false;
		}
	}
}
