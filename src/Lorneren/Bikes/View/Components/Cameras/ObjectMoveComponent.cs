/*
 * Pans a CameraTransform across a horizontal plane with two-finger drags and lets it glide to a
 * halt after release. A begin-drag event subscribes the per-drag and end handlers, and the end
 * handler unsubscribes both. While Dragging, each drag event moves Position by the world-space
 * distance between the previous and current touch, flattened onto the plane, and Update averages
 * the resulting velocity. On release, a fast enough average starts a ContinuingMovement phase. In
 * that phase a CubicFunction gives the distance travelled along the averaged direction until its
 * computed duration ends.
 */
using UnityEngine;

using Alsanex.UnityLib.Input;
using Alsanex.UnityLib.Math;

namespace Lorneren.Bikes.View.Components.Cameras
{
	public class ObjectMoveComponent : MonoBehaviour 
	{
		private enum ComponentState
		{
			Idle,
			Dragging,
			ContinuingMovement
		};

		private Camera _Camera;
		private CameraTransform _CameraTransform;
		private ComponentState _State;
		/// <summary>
		/// Horizontal plane through the origin. Pan motion along its normal (world up) is removed,
		/// so drags never change height.
		/// </summary>
		private Plane _TransformationPlane = new Plane(Vector3.up, Vector3.zero);
		private Vector3 _LastTouchPosition;
		private Vector3 _TouchPosition;
		private Vector3Average _TouchPositionAverage = new Vector3Average();
		/// <summary>
		/// Minimum average drag speed for coasting to start, measured as a fraction of the visible
		/// width at the target distance per second.
		/// </summary>
		private const float _ContinueMovementSpeedThreshold = 0.25f;
		/// <summary>
		/// Deceleration terms: the constant part scales with the visible width and the variable
		/// part with the release speed, so faster flicks and wider views both brake harder.
		/// </summary>
		private const float _ContinueMovementAccellerationConst = 0.5f;
		private const float _ContinueMovementAccellerationVar = 2f;
		private Vector3 _ContinueMovementDirection;
		private float _ContinueMovementDuration;
		/// <summary>
		/// Distance already applied along the direction while coasting, so each frame adds only the
		/// increase.
		/// </summary>
		private Vector3 _ContinueMovementLastMoveDistance;
		private CubicFunction _ContinueMovementFunction;
		private float _ContinueMovementStartTime;

		public Bounds Bounds { get; set; }

		public CameraTransform CameraTransform 
		{ 
			get 
			{
				return _CameraTransform;	
			}
			set 
			{
				if(_CameraTransform!=value)
				{
					_CameraTransform = value;
					Reset();				
				}
			}
		}
		
		public void Reset()
		{
			_State = ComponentState.Idle;
		}

		void Awake()
		{
			_Camera = gameObject.GetComponent<Camera>();
		}
		
		void OnEnable()
		{
			// Only the begin handler is attached while enabled. The drag and end handlers are
			// added per gesture, and OnDisable removes all three in case a drag is in progress.
			InputController.Instance.BeginTwoFingerDrag += HandleBeginTwoFingerDrag;
		}
		
		void OnDisable()
		{
			InputController.Instance.BeginTwoFingerDrag -= HandleBeginTwoFingerDrag;
			InputController.Instance.TwoFingerDrag -= HandleTwoFingerDrag;
			InputController.Instance.EndTwoFingerDrag -= HandleEndTwoFingerDrag;
			_State = ComponentState.Idle;
		}

		void Update()
		{
			switch(_State)
			{
			case ComponentState.Dragging:
				// Each velocity sample is the position change since the previous frame divided by
				// frame time. _TouchPosition holds the camera position, not a screen point, so the
				// average is in world units per second.
				_TouchPositionAverage.Add((_TouchPosition - _LastTouchPosition) / Time.deltaTime);				
				_LastTouchPosition = _TouchPosition;
				break;
	
			case ComponentState.ContinuingMovement:
				UpdateContinueMovement();
				break;

			}
		}
		
		void HandleBeginTwoFingerDrag (object aSender, MonoTouchEventArgs aTouch)
		{
			aTouch.Use();
			InputController.Instance.TwoFingerDrag.Add(HandleTwoFingerDrag, 1);
			InputController.Instance.EndTwoFingerDrag.Add(HandleEndTwoFingerDrag, 1);
			InitMove(aTouch);
		}

		void HandleTwoFingerDrag (object aSender, MonoTouchEventArgs aTouch)
		{
			aTouch.Use();
			UpdateMove(aTouch);
		}
		
		void HandleEndTwoFingerDrag (object aSender, MonoTouchEventArgs aTouch)
		{
			aTouch.Use();
			InputController.Instance.TwoFingerDrag -= HandleTwoFingerDrag;
			InputController.Instance.EndTwoFingerDrag -= HandleEndTwoFingerDrag;
			EndMove(aTouch);
		}
						
		void InitMove(MonoTouchEventArgs aTouch)
		{
			// Seeds both position markers with the current camera position so the first velocity
			// sample is zero.
			_TouchPosition = _CameraTransform.Position;
			_LastTouchPosition = _TouchPosition;
			_TouchPositionAverage.Clear();
			_State = ComponentState.Dragging;			
		}
				
		void UpdateMove(MonoTouchEventArgs aTouch)
		{
			Camera unityCamera = _Camera;	
		
			// The target is the bounds centre placed by the object's rotation and position. The
			// distance to it, at least 0.1, sets the depth at which touch points are unprojected,
			// so a given screen drag covers more world distance when the camera is farther away.
			Vector3 targetPosition = _CameraTransform.ObjectRotation * Bounds.center + _CameraTransform.ObjectPosition;
			float distanceToTarget = Mathf.Max(0.1f, Vector3.Distance(_CameraTransform.Position, targetPosition));
				
			Vector3 touchToWorld = new Vector3(aTouch.Position.x, aTouch.Position.y, distanceToTarget);
			Vector3 currentTouchInWorldSpace = unityCamera.ScreenToWorldPoint(touchToWorld);
	        Ray currentRay = new Ray(_CameraTransform.Position, currentTouchInWorldSpace - unityCamera.transform.position);

			// The previous touch point is rebuilt as the current position minus this event's
			// delta.
			Vector3 previousTouchToWorld = new Vector3(aTouch.Position.x - aTouch.Delta.x, aTouch.Position.y - aTouch.Delta.y, distanceToTarget);
			Vector3 previousTouchInWorldSpace = unityCamera.ScreenToWorldPoint(previousTouchToWorld);
	        Ray previousRay = new Ray(_CameraTransform.Position, previousTouchInWorldSpace - unityCamera.transform.position);       

			Vector3 transformation = Vector3.zero;

			Plane transformationPlane = _TransformationPlane;
        	// CameraUtils builds a plane from the current touch point's foot on the horizontal
        	// plane, the up normal and the camera. Both rays are intersected with it; if either
        	// misses, transformation stays zero and the camera does not move for this event.
        	Plane transformationProjection = CameraUtils.GetProjectionPlane(currentTouchInWorldSpace - transformationPlane.normal * transformationPlane.GetDistanceToPoint(currentTouchInWorldSpace), transformationPlane.normal, unityCamera, unityCamera.fieldOfView);
			float currentRayDistance, previousRayDistance;
			if(transformationProjection.Raycast(currentRay, out currentRayDistance) && transformationProjection.Raycast(previousRay, out previousRayDistance))
       		{
				Vector3 currentRayPoint = currentRay.GetPoint(currentRayDistance);
         		Vector3 previousRayPoint = previousRay.GetPoint(previousRayDistance);
        		// Previous minus current moves the camera opposite to the finger, so the scene
        		// appears to follow the touch.
        		transformation = (previousRayPoint - currentRayPoint);
				//discard transformation in direction of transformation plane normal
        		transformation -= Vector3.Dot(transformation, transformationPlane.normal) * transformationPlane.normal;
			}

			// Also records the new position for the velocity sample taken in Update.
			_TouchPosition = _CameraTransform.Position = _CameraTransform.Position + transformation;
		}
		
		void EndMove(MonoTouchEventArgs aTouch)
		{
			StartContinueMovement();
		}

		void StartContinueMovement()
		{
			Vector3 touchPositionAverage = _TouchPositionAverage.Value;
			float averageSpeed = touchPositionAverage.magnitude;

			Vector3 targetPosition = _CameraTransform.ObjectRotation * Bounds.center + _CameraTransform.ObjectPosition;
			float distanceToTarget = Mathf.Max(0.1f, Vector3.Distance(_CameraTransform.Position, targetPosition));
			// Visible width at the target distance is 2·d·tan(fov/2). For example, d = 10 and fov
			// = 60 give about 11.5 units, so coasting needs an average of at least about 2.9 units
			// per second.
			float widthOfPlaneAcrossDistance = 2 * distanceToTarget * Mathf.Tan(0.5f * Mathf.Deg2Rad * _CameraTransform.FieldOfView);

			//No continue movement when drag speed is below 25% of the screen width per second
			if(averageSpeed / widthOfPlaneAcrossDistance < _ContinueMovementSpeedThreshold)
			{
				_State = ComponentState.Idle;
				return;
			}

			_ContinueMovementDirection = touchPositionAverage.normalized;
			// With that width and a release speed of 6 units/s, acceleration = -2·6 - 0.5·11.5 ≈
			// -17.8.
			float constantAcceleration = -_ContinueMovementAccellerationVar * averageSpeed  - _ContinueMovementAccellerationConst * widthOfPlaneAcrossDistance;
			// The function starts at distance 0 with the release speed, and the call sets the
			// coasting duration through the out parameter.
			_ContinueMovementFunction = CubicFunction.AnimateToStandStill(0f, averageSpeed, constantAcceleration, out _ContinueMovementDuration);
			_ContinueMovementLastMoveDistance = Vector3.zero;
			// The start time is set one frame back so the first coasting update already advances
			// by one frame's worth.
			_ContinueMovementStartTime = Time.time - Time.deltaTime;
			_State = ComponentState.ContinuingMovement;		
		}

		void UpdateContinueMovement()
		{
			// Once past the duration, the function is evaluated exactly at its end so the last
			// step lands on the final distance; the state then returns to Idle.
			bool finalUpdate = Time.time > _ContinueMovementStartTime + _ContinueMovementDuration;	
			Vector3 moveDistance = _ContinueMovementFunction.Evaluate(finalUpdate ? _ContinueMovementDuration : (Time.time - _ContinueMovementStartTime)) * _ContinueMovementDirection;
			_CameraTransform.Position += moveDistance - _ContinueMovementLastMoveDistance;
			_ContinueMovementLastMoveDistance = moveDistance;

			if(finalUpdate)
			{
				_State = ComponentState.Idle;
			}
		}
	}
}
