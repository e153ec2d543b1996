/*
 * Drives a camera transform from drag gestures by blending between a fixed view and an orbit view.
 * In the fixed view, dragging pans a rubber-band target offset; in the orbit view, dragging
 * rotates yaw and pitch. Horizontal drag moves OrbitAmount from 0 to 1, and each drag step weighs
 * rotation by OrbitAmount squared and panning by its complement squared. Input handlers only
 * record raw values; Update smooths them, writes the eased blend of _ReferenceFixedTransform and
 * ReferenceOrbitTransform into CameraTransform, and samples speeds. On release those speeds seed
 * cubic animations that settle the blend at 0 or 1, return the pan offset to zero and let the
 * rotation coast to rest within the pitch limits.
 */
using UnityEngine;
using System;
using Alsanex.UnityLib.Input;
using Alsanex.UnityLib.Math;
using Alsanex.UnityLib.Animation;

namespace Lorneren.Bikes.View.Components.Cameras
{
	// Component that orbits the camera around a target direction.
	// Can orbit around a modifyable target. It may either be a fixed point relative to the finger position when dragging
	// or a dynamic position following the finger like the target of the FeatureMoveComponent.
	public class ConfigurationOrbitComponent : MonoBehaviour
	{
		/// <summary>
		/// Blend position from 0 (fixed view) to 1 (orbit view); the setter raises
		/// OrbitAmountChanged only when the value changes, so repeated clamps at 0 or 1 fire no
		/// events.
		/// </summary>
		public float OrbitAmount
		{
			get { return _OrbitAmount; }
			private set
			{
				if (_OrbitAmount != value )
				{
					_OrbitAmount = value;
					if (OrbitAmountChanged != null)
					{
						OrbitAmountChanged.Invoke(this, EventArgs.Empty);
					}
				}
			}
		}

		/// <summary>
		/// Bounds in object-local space; their center, placed by ObjectRotation and ObjectPosition,
		/// sets the depth at which panning and the pan speed cap are measured.
		/// </summary>
		public Bounds Bounds { get; set; }


		/// <summary>
		/// Assigning a different transform calls Reset, which drops any running drag or animation
		/// state and rebuilds the fixed reference.
		/// </summary>
		public CameraTransform CameraTransform
		{
			get { return _CameraTransform; }
			set
			{
				if (_CameraTransform != value)
				{
					_CameraTransform = value;
					Reset();
				}
			}
		}

		/// <summary>
		/// Orbit-side blend target, and the start pose for rotation when a drag begins below full
		/// orbit; it has to be set before the first drag, since InitRotation and
		/// ApplyBlendedTransform read it.
		/// </summary>
		public CameraTransform ReferenceOrbitTransform
		{
			get { return _ReferenceOrbitTransform; }
			set { _ReferenceOrbitTransform = value; }
		}

		public event EventHandler OrbitAmountChanged;


		/// <summary>
		/// Returns to Idle, rebuilds _ReferenceFixedTransform from the current camera transform and
		/// drops the blend to 0; _TargetOffset is left as it is.
		/// </summary>
		public void Reset()
		{
			_State = ComponentState.Idle;
			_ReferenceFixedTransform = new CameraTransform(_CameraTransform);
			OrbitAmount = 0;
		}


		private enum ComponentState
		{
			Idle,               // no dragging, no animation
			Dragging,           // finger is on screen
			ContinuingMovement  // animation after drag end; touch can abort it
		}

		/// <summary>
		/// Degrees of rotation per normalized drag distance (pixels divided by the mean of camera
		/// width and height) at full bending, so a drag of that mean length turns 360 degrees.
		/// </summary>
		private const float PITCH_SPEED = 360;
		private const float YAW_SPEED = PITCH_SPEED;

		private Camera _Camera;
		private CameraTransform _CameraTransform;

		private ComponentState _State;
		private CameraTransform _ReferenceFixedTransform;
		private CameraTransform _ReferenceOrbitTransform;

		private Alsanex.UnityLib.Math.Vector2Average _TouchSpeed = new Alsanex.UnityLib.Math.Vector2Average();
		private Alsanex.UnityLib.Math.FloatAverage _BlendSpeed = new Alsanex.UnityLib.Math.FloatAverage(3, 1f);

		private float _MaxPitch = 90;                       // overall maximum of _SmoothPitch, both dragged and animated
		private float _MaxPitchSlowDownStart = 75;          // _SmoothPitch at which dragging starts to slow down to reach _MaxPitch
		/// <summary>
		/// Raw pitch span above _MaxPitchSlowDownStart over which the limit eases to _MaxPitch, so
		/// raw 75 to 110 maps onto 75 to 90.
		/// </summary>
		private float _MaxPitchSlowDownAngle = 35;

		private float _MinPitch = -5;                       // overall minimum of _SmoothPitch, both dragged and animated
		/// <summary>
		/// Cap on normalized drag speed per second in UpdateRotation; faster drags are scaled down
		/// together with their deltas.
		/// </summary>
		private float _MaxDragSpeed = 1.5f;

		private Vector2 _Touch, _LastTouch, _StartTouch;
		private float _LastDragTime;

		/// <summary>
		/// Set when a drag begins at full orbit; ApplyBlendedTransform then writes only yaw and
		/// pitch for that drag and its follow-up animation.
		/// </summary>
		private bool _IsOrbitOnlyDrag;

		private Vector2Average _RotationSpeed = new Vector2Average();
		private FloatAverage _RawPitchAverage = new FloatAverage(3, 1f);
		private FloatAverage _RawYawAverage = new FloatAverage(3, 1f);

		/// <summary>
		/// _LastOrbitAmount feeds blend speed sampling; _StartOrbitAmount is the blend at drag
		/// start, which HandleBeginTouch also checks to tell whether a running animation is
		/// orbit-only.
		/// </summary>
		private float _OrbitAmount, _LastOrbitAmount, _StartOrbitAmount;

		/// <summary>
		/// Below this pitch, LimitPitch compresses raw pitch toward _MinPitch.
		/// </summary>
		private float _MinPitchSlowDownStart;
		/// <summary>
		/// Pitch that a release animation is pulled back to if its coast would end lower.
		/// </summary>
		private float _MinPitchUnforced;
		/// <summary>
		/// Unlimited pitch and yaw accumulated from drag deltas; pitch becomes a camera angle only
		/// after LimitPitch.
		/// </summary>
		private float _RawPitch, _RawYaw;

		/// <summary>
		/// Raw values after the short moving average; rotation animations also write here, and
		/// pitch stays in unlimited space.
		/// </summary>
		private float _SmoothPitch, _SmoothYaw;
		private float _LastPitch, _LastYaw;

		/// <summary>
		/// Pan offset added to the fixed reference target; drags build it from _StartTargetOffset
		/// and the release animation drives it back to zero.
		/// </summary>
		private Vector3 _TargetOffset, _StartTargetOffset, _LastTargetOffset;

		private Vector3Average _MoveSpeed = new Vector3Average();
		/// <summary>
		/// Release speeds below this fraction of the field of view per second count as zero; at a
		/// 60 degree field of view that is 7.5 degrees per second.
		/// </summary>
		private float _RotationAnimationSpeedThreshold = 0.125f;
		/// <summary>
		/// Coasting deceleration is Const plus Var times speed, so a 100 degrees per second flick
		/// slows at 410 degrees per second squared.
		/// </summary>
		private float _RotationAnimationAccelerationConst = 10;
		private float _RotationAnimationAccelerationVar = 4;

		private Vector2 _RotationAnimationSpeed;

		private float _AnimationStartTime;
		private bool _AnimateBlend, _AnimateMove, _AnimateRotation;

		private Alsanex.UnityLib.Math.CubicFunction _BlendAnimationFunction;
		private float _BlendAnimationDuration;

		/// <summary>
		/// Caps the release pan speed at twice the view extent at the target distance, per second.
		/// </summary>
		private const float _MoveAnimationMaxSpeed = 2;
		private float _MoveAnimationDuration;
		private Alsanex.UnityLib.Math.CubicFunction _MoveAnimationFunctionX, _MoveAnimationFunctionY, _MoveAnimationFunctionZ;

		private float _PitchAnimationDuration;
		private Alsanex.UnityLib.Math.CubicFunction _PitchAnimationFunction;
		private float _YawAnimationDuration;
		private Alsanex.UnityLib.Math.CubicFunction _YawAnimationFunction;



		// MonoBehaviour methods.
		private void Awake()
		{
			// This Camera supplies the pixel size for rotation and the screen-to-world projection
			// for panning.
			_Camera = gameObject.GetComponent<Camera>();
		}

		private void OnEnable()
		{
			// Only BeginDrag and BeginTouch stay subscribed while enabled; Drag, EndDrag,
			// GesturesAborted and EndTouch handlers are added per gesture.
			InputController.Instance.BeginDrag += HandleBeginDrag;
			InputController.Instance.BeginTouch += HandleBeginTouch;
		}

		private void OnDisable()
		{
			// Removes every handler this component may have added, so a gesture in progress cannot
			// keep moving the camera after disabling.
			InputController.Instance.BeginDrag -= HandleBeginDrag;

			InputController.Instance.Drag -= HandleDrag;
			InputController.Instance.EndDrag -= HandleEndDrag;

			InputController.Instance.BeginTouch -= HandleBeginTouch;
			InputController.Instance.EndTouch -= HandleEndTouch;
			InputController.Instance.GesturesAborted -= HandleGesturesAborted;

			_State = ComponentState.Idle;
		}

		private void Update()
		{
			switch (_State)
			{
				case ComponentState.Idle:
					break;

				case ComponentState.Dragging:
					// Input events only change the raw values; averaging them once per frame here
					// smooths jitter before the blended transform is written.
					_RawYawAverage.Add(_RawYaw);
					_RawPitchAverage.Add(_RawPitch);
					_SmoothYaw = _RawYawAverage.Value;
					_SmoothPitch = _RawPitchAverage.Value;
					ApplyBlendedTransform();

					// Per-frame speeds are sampled after the transform is applied; EndDrag and the
					// Start animation methods read their averages as release velocities.
					_TouchSpeed.Add((_Touch - _LastTouch) / Time.deltaTime);
					_LastTouch = _Touch;
					// Pitch speed is measured on the limited camera pitch, matching the limited
					// space in which StartRotationAnimation animates pitch.
					_RotationSpeed.Add(new Vector2(
						Mathf.DeltaAngle(_LastYaw, _SmoothYaw) / Time.deltaTime,
						Mathf.DeltaAngle(_LastPitch, _CameraTransform.Pitch) / Time.deltaTime));
					_LastPitch = _CameraTransform.Pitch;
					_LastYaw = _SmoothYaw;
					_MoveSpeed.Add((_TargetOffset - _LastTargetOffset) / Time.deltaTime);
					_LastTargetOffset = _TargetOffset;
					_BlendSpeed.Add((_OrbitAmount - _LastOrbitAmount) / Time.deltaTime);
					_LastOrbitAmount = _OrbitAmount;

					break;

				case ComponentState.ContinuingMovement:
					UpdateAnimation();
					break;
			}
		}


		// Drag handling

		private void HandleBeginDrag(object aSender, MonoTouchEventArgs aTouch)
		{
			aTouch.Use();
			InputController.Instance.Drag.Add(HandleDrag, 1);            // with higher priority than move component
			InputController.Instance.EndDrag.Add(HandleEndDrag, 1);

			// Registered per drag, so only a drag in progress reacts to an abort, which ends it
			// like a release but sends a partial blend back to 0.
			InputController.Instance.GesturesAborted += HandleGesturesAborted;

			InitDrag(aTouch);
		}

		private void HandleDrag(object aSender, MonoTouchEventArgs aTouch)
		{
			aTouch.Use();
			UpdateDrag(aTouch);
		}

		private void HandleEndDrag(object aSender, MonoTouchEventArgs aTouch)
		{
			aTouch.Use();
			// Drag handlers are removed before EndDrag, so the release animations run without
			// further drag input.
			InputController.Instance.Drag -= HandleDrag;
			InputController.Instance.EndDrag -= HandleEndDrag;
			InputController.Instance.GesturesAborted -= HandleGesturesAborted;

			EndDrag(false);
		}

		private void HandleGesturesAborted(object aSender, EventArgs aEventArgs)
		{
			InputController.Instance.Drag -= HandleDrag;
			InputController.Instance.EndDrag -= HandleEndDrag;
			InputController.Instance.GesturesAborted -= HandleGesturesAborted;

			EndDrag(true);
		}

		private void HandleBeginTouch(object aSender, MonoTouchEventArgs aTouch)
		{
			// animation fully in background? interrupt!
			if (_State == ComponentState.ContinuingMovement && _StartOrbitAmount >= 1)
			{
				_State = ComponentState.Idle;     // not ContinuingMovement -> no further animation

				// Removing before adding keeps a single EndTouch subscription when several touches
				// start during the animation.
				InputController.Instance.EndTouch -= HandleEndTouch;
				InputController.Instance.EndTouch += HandleEndTouch;
			}
		}

		private void HandleEndTouch(object aSender, MonoTouchEventArgs aTouch)
		{
			// Waits until every finger is lifted and no new drag has taken over, then lets the
			// interrupted state settle.
			if (FingerGestures.Touches.Count == 0 && _State == ComponentState.Idle)
			{
				InputController.Instance.EndTouch -= HandleEndTouch;

				// With zero rotation speed the restart only springs pitch back inside its limits,
				// and passing true as aborted sends a partial blend back to 0; pitch is converted
				// back into unlimited space.
				_RotationAnimationSpeed = Vector2.zero;
				_SmoothPitch = InverseLimitPitch(_CameraTransform.Pitch);
				_SmoothYaw = _CameraTransform.Yaw;
				StartAnimation(true);
			}
		}


		private void InitDrag(MonoTouchEventArgs aTouch)
		{
			// Decided once per drag: a drag starting at full orbit keeps the blend at 1 and
			// changes only yaw and pitch.
			_IsOrbitOnlyDrag = _OrbitAmount >= 1;
			InitBlend(aTouch);
			InitRotation(aTouch);
			InitMove(aTouch);

			_LastDragTime = Time.time;
			// Setting _LastDragTime to now makes the first Drag event measure its speed from the
			// drag start.
			_LastTouch = _Touch = _StartTouch = aTouch.Position;

			_TouchSpeed.Clear();
			_State = ComponentState.Dragging;
		}

		private void UpdateDrag(MonoTouchEventArgs aTouch)
		{
			UpdateBlend(aTouch);
			// At OrbitAmount 0.5 both rotation and pan get weight 0.25; at 0 only panning applies,
			// at 1 only rotation.
			UpdateRotation(aTouch, _OrbitAmount * _OrbitAmount);
			UpdateMove(aTouch, (1 - _OrbitAmount) * (1 - _OrbitAmount));

			_Touch = aTouch.Position;
			_LastDragTime = Time.time;
		}

		private void EndDrag(bool aIsDragAborted)
		{
			// The averaged rotation speed sampled in Update becomes the release velocity.
			_RotationAnimationSpeed = _RotationSpeed.Value;
			StartAnimation(aIsDragAborted);
		}

		private void StartAnimation(bool aIsDragAborted)
		{
			_AnimateBlend = StartBlendAnimation(aIsDragAborted);
			_AnimateMove = StartMoveAnimation();
			_AnimateRotation = StartRotationAnimation();
			
			if (_AnimateBlend || _AnimateMove || _AnimateRotation)
			{
				// Back-dated by one frame so the first animated frame already evaluates one step
				// past the start.
				_AnimationStartTime = Time.time - Time.deltaTime;
				_State = ComponentState.ContinuingMovement;
			}
			else
			{
				_State = ComponentState.Idle;
			}
		}

		private void UpdateAnimation()
		{
			bool aFinishedBlend, aFinishedMove, aFinishedRotation;
			aFinishedBlend = UpdateBlendAnimation();
			aFinishedMove = UpdateMoveAnimation();
			aFinishedRotation = UpdateRotationAnimation();
			ApplyBlendedTransform();

			// Each part reports finished when it is not animating, so the state turns Idle once
			// the longest running part ends.
			if (aFinishedBlend && aFinishedMove && aFinishedRotation)
			{
				_State = ComponentState.Idle;
			}
		}


		private void ApplyBlendedTransform()
		{
			// At full orbit the blend is skipped and yaw is wrapped into 0 to 360, since
			// _SmoothYaw accumulates without bound.
			if (_IsOrbitOnlyDrag)
			{
				_CameraTransform.Yaw = Mathf.Repeat(_SmoothYaw, 360);
				_CameraTransform.Pitch = LimitPitch(_SmoothPitch);
				return;
			}

			// The eased weight blends every camera property between the fixed snapshot plus pan
			// offset and the orbit reference; LerpAngle takes yaw the short way round, and pitch
			// is limited before blending.
			float oEaseBlendAmount = Easing.sineInOut(_OrbitAmount);
			// interpol
			_CameraTransform.Target = Vector3.Lerp(_ReferenceFixedTransform.Target + _TargetOffset, _ReferenceOrbitTransform.Target, oEaseBlendAmount);
			_CameraTransform.Yaw = Mathf.LerpAngle(_ReferenceFixedTransform.Yaw, _SmoothYaw, oEaseBlendAmount);
			_CameraTransform.Pitch = Mathf.Lerp(_ReferenceFixedTransform.Pitch, LimitPitch(_SmoothPitch), oEaseBlendAmount);
			_CameraTransform.Roll = Mathf.Lerp(_ReferenceFixedTransform.Roll, _ReferenceOrbitTransform.Roll, oEaseBlendAmount);
			_CameraTransform.TargetDistance = Mathf.Lerp(_ReferenceFixedTransform.TargetDistance, _ReferenceOrbitTransform.TargetDistance, oEaseBlendAmount);
			_CameraTransform.Near = Mathf.Lerp(_ReferenceFixedTransform.Near, _ReferenceOrbitTransform.Near, oEaseBlendAmount);
			_CameraTransform.Far = Mathf.Lerp(_ReferenceFixedTransform.Far, _ReferenceOrbitTransform.Far, oEaseBlendAmount);
			_CameraTransform.FieldOfView = Mathf.Lerp(_ReferenceFixedTransform.FieldOfView, _ReferenceOrbitTransform.FieldOfView, oEaseBlendAmount);
			_CameraTransform.ObjectPosition = Vector3.Lerp(_ReferenceFixedTransform.ObjectPosition, _ReferenceOrbitTransform.ObjectPosition, oEaseBlendAmount);
			_CameraTransform.ObjectRotation = Quaternion.Lerp(_ReferenceFixedTransform.ObjectRotation, _ReferenceOrbitTransform.ObjectRotation, oEaseBlendAmount);
		}


		private void InitBlend(MonoTouchEventArgs aTouch)
		{
			_StartOrbitAmount = _LastOrbitAmount = _OrbitAmount;
			_BlendSpeed.Clear();
		}

		private void UpdateBlend(MonoTouchEventArgs aTouch)
		{
			// Once full orbit is reached, the blend stops following the finger for the rest of
			// this drag.
			if (_OrbitAmount >= 1)
			{
				return;
			}

			// Dragging left by half the screen width adds 1: starting at 0.2, a leftward drag of a
			// quarter width gives 0.7, clamped to 0 to 1.
			OrbitAmount = Mathf.Clamp01(_StartOrbitAmount + (_StartTouch.x - aTouch.Position.x) / (.5f * Screen.width));
		}

		private bool StartBlendAnimation(bool aIsAborted)
		{
			// Nothing to animate at either end of the blend.
			if (_OrbitAmount <= 0 || _OrbitAmount >= 1)
			{
				return false;
			}

			float oBlendSpeed = _BlendSpeed.Value;
			// Blend speed is scaled by how horizontal the recent finger motion is; beyond plus or
			// minus 1 per second it decides the direction, otherwise the nearer end wins, and an
			// abort returns to 0.
			float oBlendAcceleration = Mathf.Abs(_TouchSpeed.Value.normalized.x) * oBlendSpeed;
			float oBlendTarget = aIsAborted ? 0 : (oBlendAcceleration > 1 ? 1 : (oBlendAcceleration < -1 ? 0 : (_OrbitAmount > .5f ? 1 : 0)));
			_BlendAnimationFunction = CubicFunction.AnimateFromTo(_OrbitAmount, oBlendTarget, oBlendSpeed, out _BlendAnimationDuration);

			// Durations outside 0.25 to 0.5 seconds are clamped, and the curve is refit for the
			// clamped duration.
			if (_BlendAnimationDuration < .25f || _BlendAnimationDuration > .5f)
			{
				_BlendAnimationDuration = Mathf.Clamp(_BlendAnimationDuration, .25f, .5f);
				_BlendAnimationFunction = CubicFunction.AnimateFromTo(_OrbitAmount, oBlendTarget, oBlendSpeed, _BlendAnimationDuration);
			}

			return true;
		}

		private bool UpdateBlendAnimation()
		{
			if (!_AnimateBlend)
			{
				return true;
			}

			bool aIsFinished = (Time.time > _AnimationStartTime + _BlendAnimationDuration);
			OrbitAmount = Mathf.Clamp01(_BlendAnimationFunction.Evaluate(aIsFinished ? _BlendAnimationDuration : Time.time - _AnimationStartTime));
			if (aIsFinished)
			{
				// Rounding snaps any residue to exactly 0 or 1, so checks such as OrbitAmount >= 1
				// hold afterwards.
				OrbitAmount = Mathf.Round(OrbitAmount);
			}

			return aIsFinished;
		}


		private void InitMove(MonoTouchEventArgs aTouch)
		{
			_StartTargetOffset = _LastTargetOffset = _TargetOffset;
			_MoveSpeed.Clear();
		}

		private void UpdateMove(MonoTouchEventArgs aTouch, float aAmount)
		{
			Camera oCamera = _Camera;
			// The depth of the bounds center from the camera, at least 0.1, fixes the plane on
			// which finger motion is turned into world distance.
			Vector3 oTargetCenter = _CameraTransform.ObjectRotation * Bounds.center + _CameraTransform.ObjectPosition;
			float oTargetDistance = Mathf.Max(.1f, Vector3.Distance(_CameraTransform.Position, oTargetCenter));

			Vector3 oTouch3 = new Vector3(aTouch.Position.x, aTouch.Position.y, oTargetDistance);
			Vector3 oCurrentTouchPoint = oCamera.ScreenToWorldPoint(oTouch3);
			Ray oTouchRay = new Ray(_CameraTransform.Position, oCurrentTouchPoint - oCamera.transform.position);

			Vector3 oStartTouch3 = new Vector3(_StartTouch.x, _StartTouch.y, oTargetDistance);
			Vector3 oStartTouchPoint = oCamera.ScreenToWorldPoint(oStartTouch3);
			Ray oStartTouchRay = new Ray(_CameraTransform.Position, oStartTouchPoint - oCamera.transform.position);

			// Start point minus current point at that depth, so the offset moves opposite to the
			// finger and the content appears to follow it.
			Vector3 oTargetOffset = oStartTouchRay.GetPoint(oTargetDistance) - oTouchRay.GetPoint(oTargetDistance);

			Vector3 oFixedTargetOffset = oTargetOffset;
			// Removes the part along the fixed view direction, leaving movement within the view
			// plane.
			oFixedTargetOffset -= _ReferenceFixedTransform.Direction * Vector3.Dot(oFixedTargetOffset, _ReferenceFixedTransform.Direction);

			// Rubber-band resistance: a small drag moves the target a third of the finger distance
			// times aAmount, and an offset as large as the target distance moves it only one
			// eleventh.
			float oConversionFactor = aAmount * 1 / (8 * oFixedTargetOffset.magnitude / oTargetDistance + 3);
			_TargetOffset = _StartTargetOffset + oConversionFactor * oFixedTargetOffset;
		}

		private bool StartMoveAnimation()
		{
			// A zero offset needs no return; any other offset animates back to zero.
			if (_TargetOffset.magnitude <= 0)
			{
				return false;
			}

			Vector3 oMoveSpeed = _MoveSpeed.Value;
			float oSpeed = oMoveSpeed.magnitude;
			Vector3 oTargetCenter = _CameraTransform.ObjectRotation * Bounds.center + _CameraTransform.ObjectPosition;
			float oTargetDistance = Mathf.Max(.1f, Vector3.Distance(_CameraTransform.Position, oTargetCenter));

			// View extent at the target distance for this field of view (PI/360 halves the angle
			// and converts it to radians); the release speed is capped at _MoveAnimationMaxSpeed
			// times that per second.
			float oMaxMovePerSecond = 2 * oTargetDistance * Mathf.Tan((Mathf.PI / 360) * _CameraTransform.FieldOfView);
			if (oSpeed / oMaxMovePerSecond > _MoveAnimationMaxSpeed)
			{
				oSpeed = _MoveAnimationMaxSpeed * oMaxMovePerSecond;
			}

			Vector3 oNormalizedMoveSpeed = (oMoveSpeed).normalized;
			// A fixed half-second return, with each axis starting at its share of the capped
			// release velocity.
			_MoveAnimationDuration = 0.5f;
			_MoveAnimationFunctionX = CubicFunction.AnimateFromTo(_TargetOffset.x, 0, oSpeed * oNormalizedMoveSpeed.x, _MoveAnimationDuration);
			_MoveAnimationFunctionY = CubicFunction.AnimateFromTo(_TargetOffset.y, 0, oSpeed * oNormalizedMoveSpeed.y, _MoveAnimationDuration);
			_MoveAnimationFunctionZ = CubicFunction.AnimateFromTo(_TargetOffset.z, 0, oSpeed * oNormalizedMoveSpeed.z, _MoveAnimationDuration);

			return true;
		}

		private bool UpdateMoveAnimation()
		{
			if (!_AnimateMove)
			{
				return true;
			}

			bool aIsFinished = (Time.time > _AnimationStartTime + _MoveAnimationDuration);
			_TargetOffset = new Vector3(_MoveAnimationFunctionX.Evaluate(aIsFinished ? _MoveAnimationDuration : Time.time - _AnimationStartTime),
										_MoveAnimationFunctionY.Evaluate(aIsFinished ? _MoveAnimationDuration : Time.time - _AnimationStartTime),
										_MoveAnimationFunctionZ.Evaluate(aIsFinished ? _MoveAnimationDuration : Time.time - _AnimationStartTime));

			return aIsFinished;
		}


		private void InitRotation(MonoTouchEventArgs aTouch)
		{
			// A drag that interrupts a running animation continues from the animated values, so
			// the camera does not jump.
			if (_State == ComponentState.ContinuingMovement)
			{
				_LastPitch = _RawPitch = _SmoothPitch;
				_LastYaw = _RawYaw = _SmoothYaw;
			}
			else
			{
				// From rest, rotation starts from the camera itself at full orbit, and otherwise
				// from the orbit reference the blend heads toward.
				bool aIsOrbit = _OrbitAmount >= 1;
				_LastPitch = aIsOrbit ? _CameraTransform.Pitch : _ReferenceOrbitTransform.Pitch;
				float oSmoothPitch =  aIsOrbit ? InverseLimitPitch(_CameraTransform.Pitch) : InverseLimitPitch(_ReferenceOrbitTransform.Pitch);
				_RawPitch = _SmoothPitch = oSmoothPitch;
				_RawYaw = _LastYaw = _SmoothYaw = aIsOrbit ? _CameraTransform.Yaw : _ReferenceOrbitTransform.Yaw;
			}
			_RawYawAverage.Clear();
			_RawPitchAverage.Clear();
			_RotationSpeed.Clear();
		}

		private void UpdateRotation(MonoTouchEventArgs aTouch, float aAmount)
		{
			// The mean of pixel width and height normalizes the deltas, so a gesture turns the
			// same angle for the same fraction of the view at any resolution.
			float oPixelToAngleFactor = 0.5f * (_Camera.pixelWidth + _Camera.pixelHeight);
			float oYawDelta = aAmount * aTouch.Delta.x / oPixelToAngleFactor;
			float oPitchDelta = aAmount * aTouch.Delta.y / oPixelToAngleFactor;
			// The speed divides by the time since the last drag event; two events at the same time
			// carry no usable speed and do not rotate.
			float oDragTimeDelta = Time.time - _LastDragTime;
			if (oDragTimeDelta <= 0)
			{
				return;
			}
			Vector2 oDragSpeed = new Vector2(oYawDelta / oDragTimeDelta, oPitchDelta / oDragTimeDelta);

			// A normalized speed of 3 per second is scaled by 0.5, which halves the deltas as
			// well.
			if (oDragSpeed.magnitude > _MaxDragSpeed)
			{
 				float oReductionFactor = _MaxDragSpeed / oDragSpeed.magnitude;
				oDragSpeed *= oReductionFactor;
				oYawDelta *= oReductionFactor;
				oPitchDelta *= oReductionFactor;
			}
			// Slow motion is damped: bending rises from 0 to full at a speed of 1/3 per second, so
			// careful drags turn less per pixel.
			float oBending = SineEaseOut(0, 1, 3 * oDragSpeed.magnitude);

			_RawYaw += oBending * YAW_SPEED * oYawDelta;
			float oRawPitch = _RawPitch + oBending * PITCH_SPEED * -oPitchDelta ;
			float oLimitedRawPitch = LimitPitch(oRawPitch);
			// Accepts the new raw pitch when it is outside the slowdown zones, when the limit
			// still reacts (slope above 0.1 per degree), or when it moves back toward the free
			// range; otherwise raw pitch stops where the limit has flattened, so reversing the
			// drag responds at once.
			if (oRawPitch.Equals(oLimitedRawPitch)
				|| Mathf.Abs(LimitPitch(oRawPitch + 1) - oLimitedRawPitch) > .1f
				|| oLimitedRawPitch < oRawPitch == oLimitedRawPitch < LimitPitch(_RawPitch))
			{
				_RawPitch = oRawPitch;
			}
		}

		private bool StartRotationAnimation()
		{
			// Release speed is in degrees per second, with yaw taken from smooth yaw and pitch
			// from the limited camera pitch.
			Vector2 oAnimationSpeedDirection = (_RotationAnimationSpeed).normalized;
			float oAnimationSpeed = _RotationAnimationSpeed.magnitude;
			float oFieldOfView = _CameraTransform.FieldOfView;
			if (oAnimationSpeed / oFieldOfView < _RotationAnimationSpeedThreshold)
			{
				oAnimationSpeed = 0;
			}

			// Acceleration opposes each component's direction, so yaw and pitch coast to rest
			// along the release direction.
			float oYawAcceleration = -(_RotationAnimationAccelerationVar * oAnimationSpeed + _RotationAnimationAccelerationConst) * oAnimationSpeedDirection.x;
			_YawAnimationFunction = CubicFunction.AnimateToStandStill(_SmoothYaw, oAnimationSpeed * oAnimationSpeedDirection.x, oYawAcceleration, out _YawAnimationDuration);

			float oSmoothPitch = LimitPitch(_SmoothPitch);
			float oPitchAcceleration = -(_RotationAnimationAccelerationVar * oAnimationSpeed + _RotationAnimationAccelerationConst) * oAnimationSpeedDirection.y;
			_PitchAnimationFunction = CubicFunction.AnimateToStandStill(oSmoothPitch, oAnimationSpeed * oAnimationSpeedDirection.y, oPitchAcceleration, out _PitchAnimationDuration);

			// The end pitch of the coasting curve decides whether it must be redirected to a
			// limit.
			float rOverdrag = _PitchAnimationFunction.Evaluate(_PitchAnimationDuration);
			if (rOverdrag < _MinPitchUnforced)
			{
				// The pitch is pulled back to _MinPitchUnforced instead; if that fit yields no
				// duration, a half-second move from rest is used.
				_PitchAnimationFunction = CubicFunction.AnimateFromTo(oSmoothPitch, _MinPitchUnforced, oAnimationSpeed * oAnimationSpeedDirection.y, out _PitchAnimationDuration);
				if (_PitchAnimationDuration == 0)
				{
					_PitchAnimationDuration = 0.5f;
					oAnimationSpeed = 0;
					_PitchAnimationFunction = CubicFunction.AnimateFromTo(oSmoothPitch, _MinPitchUnforced, oAnimationSpeed * oAnimationSpeedDirection.y, _PitchAnimationDuration);
				}
			}
			else if (rOverdrag > _MaxPitch)
			{
				// A coast past _MaxPitch is refit to stop at _MaxPitch.
				_PitchAnimationFunction = CubicFunction.AnimateFromTo(oSmoothPitch, _MaxPitch, oAnimationSpeed * oAnimationSpeedDirection.y, out _PitchAnimationDuration);
			}
			else if (oAnimationSpeed == 0)
			{
				// Below the speed threshold and with pitch in range, rotation does not animate.
				return false;
			}
			return true;
		}

		private bool UpdateRotationAnimation()
		{
			if (!_AnimateRotation)
			{
				return true;
			}

			bool aIsYawFinished = (Time.time > _AnimationStartTime + _YawAnimationDuration);
			_SmoothYaw = _YawAnimationFunction.Evaluate(aIsYawFinished ? _YawAnimationDuration : Time.time - _AnimationStartTime);
			bool aIsPitchFinished = (Time.time > _AnimationStartTime + _PitchAnimationDuration);
			// The curve runs in limited space; InverseLimitPitch converts back, so
			// ApplyBlendedTransform reproduces the curve's pitch.
			_SmoothPitch = InverseLimitPitch(_PitchAnimationFunction.Evaluate(aIsPitchFinished ? _PitchAnimationDuration : Time.time - _AnimationStartTime));

			return aIsYawFinished && aIsPitchFinished;
		}

		/// <summary>
		/// Maps raw pitch to camera pitch: it is unchanged between the slowdown starts, approaches
		/// _MinPitch asymptotically below, and eases to _MaxPitch above, so raw 92.5 gives 75 + 15
		/// * sin(pi/4), about 85.6, and raw 110 or more gives 90.
		/// </summary>
		private float LimitPitch(float aPitch)
		{
			if (aPitch < _MinPitchSlowDownStart)
			{
				float oMinPitchSlowDownOverdrag = _MinPitchSlowDownStart - _MinPitch;
				return _MinPitchSlowDownStart - oMinPitchSlowDownOverdrag * (1 - 1 / (1 + (_MinPitchSlowDownStart - aPitch) / oMinPitchSlowDownOverdrag));
			}

			if (aPitch > _MaxPitchSlowDownStart)
			{
				return SineEaseOut(_MaxPitchSlowDownStart, _MaxPitch, (aPitch - _MaxPitchSlowDownStart) / _MaxPitchSlowDownAngle);
			}

			return aPitch;
		}

		/// <summary>
		/// Inverse of LimitPitch after wrapping into -180 to 180; camera pitch 90 maps back to raw
		/// 110, the end of the max slowdown span.
		/// </summary>
		private float InverseLimitPitch(float aPitch)
		{
			aPitch = NormalizePitch(aPitch);
			if (aPitch < _MinPitchSlowDownStart)
			{
				float oMinPitchSlowDownOverdrag = _MinPitchSlowDownStart - _MinPitch;
				return _MinPitchSlowDownStart - oMinPitchSlowDownOverdrag * (-1 - oMinPitchSlowDownOverdrag / (_MinPitchSlowDownStart - oMinPitchSlowDownOverdrag - aPitch));
			}

			if (aPitch > _MaxPitchSlowDownStart)
			{
				return _MaxPitchSlowDownStart + SineEaseOutInv(_MaxPitchSlowDownStart, _MaxPitch, aPitch) * _MaxPitchSlowDownAngle;
			}

			return aPitch;
		}

		private float NormalizePitch(float aPitch)
		{
			// 350 wraps to -10, and 90 stays 90.
			aPitch = Mathf.Repeat(aPitch, 360);
			if (aPitch > 180)
			{
				aPitch -= 360;
			}
			return aPitch;
		}


		/// <summary>
		/// Sine ease over a fraction clamped to 0 to 1; fraction 0.5 gives start plus 0.707 of the
		/// range.
		/// </summary>
		private float SineEaseOut(float aStart, float aEnd, float aFraction)
		{
			return aStart + (aEnd - aStart) * Mathf.Sin(Mathf.Clamp01(aFraction) * Mathf.PI / 2);
		}

		private float SineEaseOutInv(float aStart, float aEnd, float aValue)
		{
			// Returns the fraction in 0 to 1 whose SineEaseOut gives aValue; ratios beyond the
			// range are clamped to 1 or -1 first.
			return 2 * Mathf.Asin(Mathf.Clamp((aValue - aStart) / (aEnd - aStart), -1, 1)) / Mathf.PI;
		}
	}
}
