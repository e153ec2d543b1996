using System;
using UnityEngine;

using Alsanex.UnityLib.Input;

namespace Lorneren.Bikes.View.Components.Cameras
{
	/// <summary>
	/// Feature mode: a one-finger drag moves the target with the finger. Released after a sideways
	/// move of more than a sixth of the screen width, it selects the next feature (drag to the
	/// left) or the previous one (drag to the right); the target then eases back to where the drag
	/// began.
	/// </summary>
	public class FeatureMoveComponent : MonoBehaviour
	{
		private enum ComponentState
		{
			Idle,
			Dragging,
			Returning
		};

		private const float SELECT_DRAG_FRACTION = 1f / 6f;
		private const float RETURN_DURATION = 0.3f;

		private Camera _Camera;
		private CameraTransform _CameraTransform;
		private ComponentState _State;
		private Vector2 _StartTouch;
		private Vector3 _StartTarget;
		private Vector3 _ReleaseTarget;
		private float _ReturnStartTime;

		public Bounds Bounds { get; set; }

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
					Reset();
				}
			}
		}

		public event EventHandler SelectNext;
		public event EventHandler SelectPrevious;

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
		}

		void OnDisable()
		{
			InputController.Instance.BeginDrag -= HandleBeginDrag;
			InputController.Instance.Drag -= HandleDrag;
			InputController.Instance.EndDrag -= HandleEndDrag;
			InputController.Instance.GesturesAborted -= HandleGesturesAborted;
			_State = ComponentState.Idle;
		}

		void Update()
		{
			if(_State == ComponentState.Returning)
			{
				float theFraction = Mathf.Clamp01((Time.time - _ReturnStartTime) / RETURN_DURATION);
				_CameraTransform.Target = Vector3.Lerp(_ReleaseTarget, _StartTarget, Mathf.SmoothStep(0f, 1f, theFraction));

				if(theFraction >= 1f)
				{
					_State = ComponentState.Idle;
				}
			}
		}

		void HandleBeginDrag(object aSender, MonoTouchEventArgs aTouch)
		{
			aTouch.Use();
			InputController.Instance.Drag.Add(HandleDrag, 1);
			InputController.Instance.EndDrag.Add(HandleEndDrag, 1);
			InputController.Instance.GesturesAborted += HandleGesturesAborted;

			// A drag during the return starts from where the target is going back to.
			if(_State != ComponentState.Returning)
			{
				_StartTarget = _CameraTransform.Target;
			}
			_StartTouch = aTouch.StartPosition;
			_State = ComponentState.Dragging;
			UpdateMove(aTouch);
		}

		/// <summary>
		/// A new transform handed over mid-drag resets the state, and the rest of that drag is
		/// ignored.
		/// </summary>
		void HandleDrag(object aSender, MonoTouchEventArgs aTouch)
		{
			aTouch.Use();
			if(_State == ComponentState.Dragging)
			{
				UpdateMove(aTouch);
			}
		}

		void HandleEndDrag(object aSender, MonoTouchEventArgs aTouch)
		{
			aTouch.Use();
			RemoveDragHandlers();
			if(_State != ComponentState.Dragging)
			{
				return;
			}
			StartReturn();

			// The return starts first: selecting a feature hands over a new transform, which
			// resets this component.
			float theDrag = aTouch.Position.x - _StartTouch.x;
			if(theDrag < -SELECT_DRAG_FRACTION * Screen.width)
			{
				if(SelectNext != null)
				{
					SelectNext(this, EventArgs.Empty);
				}
			}
			else if(theDrag > SELECT_DRAG_FRACTION * Screen.width)
			{
				if(SelectPrevious != null)
				{
					SelectPrevious(this, EventArgs.Empty);
				}
			}
		}

		void HandleGesturesAborted(object aSender, EventArgs aEventArgs)
		{
			RemoveDragHandlers();
			if(_State == ComponentState.Dragging)
			{
				StartReturn();
			}
		}

		void RemoveDragHandlers()
		{
			InputController.Instance.Drag -= HandleDrag;
			InputController.Instance.EndDrag -= HandleEndDrag;
			InputController.Instance.GesturesAborted -= HandleGesturesAborted;
		}

		/// <summary>
		/// The touch and its start are unprojected at the target distance; the target moves by
		/// their difference, so the point under the finger stays under it.
		/// </summary>
		void UpdateMove(MonoTouchEventArgs aTouch)
		{
			float theDistance = _CameraTransform.TargetDistance;
			Vector3 theStartPoint = _Camera.ScreenToWorldPoint(new Vector3(_StartTouch.x, _StartTouch.y, theDistance));
			Vector3 theTouchPoint = _Camera.ScreenToWorldPoint(new Vector3(aTouch.Position.x, aTouch.Position.y, theDistance));
			_CameraTransform.Target = _StartTarget + theStartPoint - theTouchPoint;
		}

		void StartReturn()
		{
			_ReleaseTarget = _CameraTransform.Target;
			_ReturnStartTime = Time.time;
			_State = ComponentState.Returning;
		}
	}
}
