/*
 * Turns the viewed object about the world vertical axis in response to drags, with smoothing and a
 * coasting spin after release. Drag events only accumulate a target yaw in _RawRotation. Each
 * Update while Dragging smooths that yaw through a moving average, applies the change since the
 * last frame to ObjectRotation and records the angular speed. On release, a fast enough average
 * speed starts a CubicFunction that slows the yaw to a stop, and any new touch during that spin
 * cancels it.
 */
using UnityEngine;

using Alsanex.UnityLib.Input;
using Alsanex.UnityLib.Math;

namespace Lorneren.Bikes.View.Components.Cameras
{
	public class ObjectRotateComponent : MonoBehaviour 
	{
		private enum ComponentState
		{
			Idle,
			Dragging,
			ContinuingMovement
		};

		/// <summary>
		/// Degrees of rotation at full speed fraction for a horizontal drag equal to the mean of
		/// screen width and height.
		/// </summary>
		private const float ROTATION_SPEED = 360;
		private Camera _Camera;
		private CameraTransform _CameraTransform;
		private ComponentState _State;
		/// <summary>
		/// Cap on drag speed in normalised screen units per second; faster events are scaled down
		/// in both speed and distance.
		/// </summary>
		private float _MaxDragSpeed = 1.5f;
		private FloatAverage _RotationSpeed = new FloatAverage();
		private float _RawRotation;
		private FloatAverage _RawRotationAverage = new FloatAverage(3, 1f);
		private float _SmoothRotation;
		private float _LastRotation;
		private float _LastDragTime;
		/// <summary>
		/// Coasting needs |speed| divided by the camera field of view to reach this value. For
		/// example, with a fov of 60 the release speed must reach 7.5 degrees per second.
		/// </summary>
		private float _ContinueMovementSpeedThreshold = 0.125f;
		private float _ContinueMovementAccelerationConst = 10f;
		private float _ContinueMovementAccelerationVar = 4f;
		private float _ContinueMovementSpeed;
		private float _ContinueMovementStartTime;
		private float _RotationContinueMovementDuration;
		private CubicFunction _RotationContinueMovementFunction;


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
			InputController.Instance.BeginDrag += HandleBeginDrag;
			InputController.Instance.BeginTouch += HandleBeginTouch;
		}
		
		void OnDisable()
		{
			InputController.Instance.BeginDrag -= HandleBeginDrag;
			InputController.Instance.BeginTouch -= HandleBeginTouch;
			InputController.Instance.Drag -= HandleDrag;
			InputController.Instance.EndDrag -= HandleEndDrag;
			_State = ComponentState.Idle;
		}

		void Update()
		{
			ComponentState state = _State;
			switch(state)
			{
			case ComponentState.Dragging:
				// Applies only the difference between the smoothed yaw and the last applied one,
				// negated about world up.
				_RawRotationAverage.Add(_RawRotation);
				_SmoothRotation = _RawRotationAverage.Value;
				float rotation = _SmoothRotation - _LastRotation;
				
				_CameraTransform.ObjectRotation  = Quaternion.AngleAxis(-rotation, Vector3.up) * _CameraTransform.ObjectRotation ;
				
				// DeltaAngle takes the shortest signed difference, so a wrap from 359 to 1 counts
				// as 2 degrees and not -358.
				_RotationSpeed.Add(Mathf.DeltaAngle(_LastRotation, _SmoothRotation) / Time.deltaTime);
				_LastRotation = _SmoothRotation;
				break;
	
			case ComponentState.ContinuingMovement:
				UpdateContinueMovement();
				break;
			}
		}
		
		void HandleBeginDrag (object aSender, MonoTouchEventArgs aTouch)
		{
			aTouch.Use();
			InputController.Instance.Drag.Add(HandleDrag, 1);
			InputController.Instance.EndDrag.Add(HandleEndDrag, 1);
			StartRotate(aTouch);
		}
		
		void HandleDrag (object aSender, MonoTouchEventArgs aTouch)
		{
			aTouch.Use();
			UpdateRotate(aTouch);
		}
		
		void HandleEndDrag (object aSender, MonoTouchEventArgs aTouch)
		{
			aTouch.Use();
			InputController.Instance.Drag -= HandleDrag;
			InputController.Instance.EndDrag -= HandleEndDrag;
			EndRotate(aTouch);
		}

		/// <summary>
		/// Any new touch stops a coasting spin but leaves a drag in progress alone.
		/// </summary>
		void HandleBeginTouch (object aSender, MonoTouchEventArgs aTouch)
		{
			if(_State == ComponentState.ContinuingMovement)
			{
				_State = ComponentState.Idle;
			}
		}
		
		void StartRotate(MonoTouchEventArgs aTouch)
		{	
			// All yaw trackers start from the object's current Euler y, so the first smoothed
			// change is zero.
			_LastRotation = _SmoothRotation = _RawRotation = CameraTransform.ObjectRotation.eulerAngles.y;
			_LastDragTime = Time.time;
			_RawRotationAverage.Clear();
			_RotationSpeed.Clear();
			_State = ComponentState.Dragging;
		}
		
		void UpdateRotate(MonoTouchEventArgs aTouch)
		{	
			// Drag is normalised by the mean of pixel width and height, so a delta of that many
			// pixels counts as 1.
			float screenDimensionSum = 0.5f * (_Camera.pixelHeight + _Camera.pixelWidth);
			
			float delta = aTouch.Delta.x / screenDimensionSum;
			float dragTime = Time.time - _LastDragTime;
			// Two events in the same frame give zero elapsed time. Speed is then 0, which eases to
			// a zero fraction and adds no rotation.
			float dragSpeed = dragTime > 0f ? Mathf.Abs(delta / dragTime) : 0f;	
			_LastDragTime = Time.time;
		
			// For example, a speed of 3 against the cap of 1.5 gives diff 0.5, halving both speed
			// and delta.
			if(dragSpeed > _MaxDragSpeed)
			{
				float diff = _MaxDragSpeed / dragSpeed;
				dragSpeed *= diff;
				delta *= diff;
			}
			
			// The fraction eases from 0 to 1 as dragSpeed rises to 1/3, so slow drags rotate less
			// per unit moved. For example, delta 0.1 at full fraction adds 36 degrees.
			float speedFraction = SineEaseOut(0f, 1, Mathf.Clamp01(3 * dragSpeed));
			_RawRotation += speedFraction * ROTATION_SPEED * delta;
		}
		
		void EndRotate(MonoTouchEventArgs aTouch)
		{
			_ContinueMovementSpeed = _RotationSpeed.Value;
			StartContinueMovement();
		}
		
		void StartContinueMovement()
		{
			float absoluteContinueMovementSpeed = Mathf.Abs(_ContinueMovementSpeed);	
			float widthOfPlaneAcrossDistance = _Camera.fieldOfView;
			
			if(absoluteContinueMovementSpeed / widthOfPlaneAcrossDistance < _ContinueMovementSpeedThreshold)
			{
				_State = ComponentState.Idle;
				return;
			}
			
			_ContinueMovementStartTime = Time.time - Time.deltaTime;
			// Acceleration opposes the spin direction and grows with speed. For example, 30
			// degrees/s gives -(4·30 + 10) = -130.
			float acceleration = -(_ContinueMovementAccelerationVar * absoluteContinueMovementSpeed + _ContinueMovementAccelerationConst) * Mathf.Sign(_ContinueMovementSpeed);
			// The function starts from the smoothed yaw, which Update has also stored in
			// _LastRotation, so the first coasting step adds only its own increment.
			_RotationContinueMovementFunction = CubicFunction.AnimateToStandStill(_SmoothRotation, _ContinueMovementSpeed, acceleration, out _RotationContinueMovementDuration);
			_State = ComponentState.ContinuingMovement;
		}
		
		void UpdateContinueMovement()
		{
			// Past the duration, the function is evaluated exactly at its end so the spin stops on
			// its final angle, then the state returns to Idle.
			bool finalUpdate = Time.time > _ContinueMovementStartTime + _RotationContinueMovementDuration;	
			float rotation = _RotationContinueMovementFunction.Evaluate(finalUpdate ? _RotationContinueMovementDuration : (Time.time - _ContinueMovementStartTime));
			float rotationChange = rotation - _LastRotation;
			
			_CameraTransform.ObjectRotation  = Quaternion.AngleAxis(-rotationChange, Vector3.up) * _CameraTransform.ObjectRotation;
			_LastRotation = rotation;
			
			if(finalUpdate)
			{
				_State = ComponentState.Idle;
			}
		}
		
		/// <summary>
		/// Sine ease-out; for example, a fraction of 0.5 returns start + 0.707·(end − start).
		/// </summary>
		private float SineEaseOut(float aStart, float aEnd, float aFraction)
		{
			return aStart + (aEnd - aStart) * Mathf.Sin(Mathf.Clamp01(aFraction) * Mathf.PI / 2);
		}
	}
}
