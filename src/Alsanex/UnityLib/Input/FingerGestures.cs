using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alsanex.UnityLib.Input
{
	/// <summary>
	/// Gesture source living on the "TouchScreen Gestures" / "Mouse Gestures" prefabs. Each frame it
	/// reads the engine's touches (or, with no touch, mouse button 0 as finger 0) and raises finger
	/// events and one- and two-finger gestures (tap, drag, swipe, long press, pinch, rotation).
	/// </summary>
	public class FingerGestures : MonoBehaviour
	{
		public enum SwipeDirection { Right, Left, Up, Down }

		public interface IFingerList
		{
			int Count { get; }
		}

		private const float TAP_TIME = 0.25f;
		private const float MULTI_TAP_TIME = 0.3f;
		private const float MOVE_THRESHOLD = 10f;
		private const float SWIPE_VELOCITY = 500f;
		private const float LONG_PRESS_TIME = 1f;
		private const float ROTATION_THRESHOLD = 5f;

		#region Events
		public static event Action OnFingersUpdated;
		public static event Action<int, Vector2> OnFingerDown;
		public static event Action<int, Vector2, float> OnFingerUp;
		public static event Action<int, Vector2> OnFingerStationaryBegin;
		public static event Action<int, Vector2, float> OnFingerStationary;
		public static event Action<int, Vector2, float> OnFingerStationaryEnd;
		public static event Action<int, Vector2, int> OnFingerTap;

		public static event Action<Vector2, Vector2> OnDragBegin;
		public static event Action<Vector2, Vector2> OnDragMove;
		public static event Action<Vector2> OnDragEnd;
		public static event Action<Vector2> OnLongPress;
		public static event Action<Vector2, SwipeDirection, float> OnSwipe;
		public static event Action<Vector2, int> OnTap;

		public static event Action<Vector2, Vector2> OnPinchBegin;
		public static event Action<Vector2, Vector2, float> OnPinchMove;
		public static event Action<Vector2, Vector2> OnPinchEnd;
		public static event Action<Vector2, Vector2> OnRotationBegin;
		public static event Action<Vector2, Vector2, float> OnRotationMove;
		public static event Action<Vector2, Vector2, float> OnRotationEnd;

		public static event Action<Vector2, Vector2> OnTwoFingerDragBegin;
		public static event Action<Vector2, Vector2> OnTwoFingerDragMove;
		public static event Action<Vector2> OnTwoFingerDragEnd;
		public static event Action<Vector2> OnTwoFingerLongPress;
		public static event Action<Vector2, SwipeDirection, float> OnTwoFingerSwipe;
		public static event Action<Vector2, int> OnTwoFingerTap;
		#endregion

		public static FingerGestures Instance { get; private set; }

		/// <summary>
		/// The fingers currently down, in the order they touched.
		/// </summary>
		public static IFingerList Touches { get { return _Touches; } }

		private static readonly FingerList _Touches = new FingerList();

		private readonly Dictionary<int, Vector2> _Down = new Dictionary<int, Vector2>();
		private Motion _Motion;
		/// <summary>
		/// Set when a gesture ends by a lift or is aborted while fingers stay down; no new gesture
		/// starts until every finger has lifted. A gesture cut short by an extra finger is followed
		/// by the two-finger one.
		/// </summary>
		private bool _Blocked;
		private float _LastTapTime = float.MinValue;
		private Vector2 _LastTapPosition;
		private int _TapCount;

		/// <summary>
		/// Drops the gesture in progress without raising its end events; true if there was one.
		/// </summary>
		public bool AbortGestures()
		{
			if (_Motion == null)
				return false;
			_Motion = null;
			_Blocked = _Touches.Count > 0;
			return true;
		}

		private void Awake()
		{
			Instance = this;
		}

		private void OnDestroy()
		{
			if (Instance == this)
			{
				Instance = null;
				_Touches.Clear();
			}
		}

		private void Update()
		{
			// While a replaced gesture object waits for its destruction only the newest one reads input.
			if (Instance != this)
				return;

			float theTime = Time.time;
			ReadInput();
			if (_Motion != null && _Motion.FingerCount == _Touches.Count)
				UpdateMotion(theTime);

			// Lifted fingers
			for (int i = _Touches.Count - 1; i >= 0; i--)
			{
				Finger theFinger = _Touches[i];
				if (_Down.ContainsKey(theFinger.Index))
					continue;
				_Touches.RemoveAt(i);
				if (theFinger.Stationary)
					OnFingerStationaryEnd?.Invoke(theFinger.Index, theFinger.Position, theTime - theFinger.StationaryTime);
				OnFingerUp?.Invoke(theFinger.Index, theFinger.Position, theTime - theFinger.StartTime);
				if (!theFinger.Moved && theTime - theFinger.StartTime <= TAP_TIME)
					OnFingerTap?.Invoke(theFinger.Index, theFinger.Position, 1);
			}

			// New fingers, and stationary tracking of the others
			foreach (var thePair in _Down)
			{
				Finger theFinger = _Touches.Find(f => f.Index == thePair.Key);
				if (theFinger == null)
				{
					_Touches.Add(new Finger { Index = thePair.Key, StartPosition = thePair.Value, Position = thePair.Value, PreviousPosition = thePair.Value, StartTime = theTime });
					OnFingerDown?.Invoke(thePair.Key, thePair.Value);
				}
				else if (theFinger.Position != theFinger.PreviousPosition)
				{
					if (theFinger.Stationary)
					{
						theFinger.Stationary = false;
						OnFingerStationaryEnd?.Invoke(theFinger.Index, theFinger.Position, theTime - theFinger.StationaryTime);
					}
				}
				else if (!theFinger.Stationary)
				{
					theFinger.Stationary = true;
					theFinger.StationaryTime = theTime;
					OnFingerStationaryBegin?.Invoke(theFinger.Index, theFinger.Position);
				}
				else
				{
					OnFingerStationary?.Invoke(theFinger.Index, theFinger.Position, theTime - theFinger.StationaryTime);
				}
			}

			if (_Motion != null && _Motion.FingerCount != _Touches.Count)
				EndMotion(theTime, _Motion.FingerCount == 1 ? _Touches.Count == 0 : _Touches.Count < 2);

			if (_Touches.Count == 0)
				_Blocked = false;
			else if (_Motion == null && !_Blocked && _Touches.Count <= 2)
				_Motion = new Motion(_Touches, theTime);

			OnFingersUpdated?.Invoke();
		}

		/// <summary>
		/// Touches win over the mouse; a touch in its Ended/Canceled phase only moves its finger to
		/// the final position and counts as lifted.
		/// </summary>
		private void ReadInput()
		{
			_Down.Clear();
			foreach (Finger theFinger in _Touches)
				theFinger.PreviousPosition = theFinger.Position;

			int theTouchCount = UnityEngine.Input.touchCount;
			for (int i = 0; i < theTouchCount; i++)
			{
				Touch theTouch = UnityEngine.Input.GetTouch(i);
				if (theTouch.phase != TouchPhase.Ended && theTouch.phase != TouchPhase.Canceled)
					_Down[theTouch.fingerId] = theTouch.position;
				Finger theFinger = _Touches.Find(f => f.Index == theTouch.fingerId);
				if (theFinger != null)
					theFinger.Position = theTouch.position;
			}
			if (theTouchCount == 0)
			{
				Vector2 theMouse = UnityEngine.Input.mousePosition;
				if (UnityEngine.Input.GetMouseButton(0))
					_Down[0] = theMouse;
				Finger theFinger = _Touches.Find(f => f.Index == 0);
				if (theFinger != null)
					theFinger.Position = theMouse;
			}

			foreach (Finger theFinger in _Touches)
				theFinger.Moved |= (theFinger.Position - theFinger.StartPosition).magnitude > MOVE_THRESHOLD;
		}

		private void UpdateMotion(float aTime)
		{
			Motion theMotion = _Motion;
			bool isSingle = theMotion.FingerCount == 1;
			Vector2 thePrevious = theMotion.Position;
			theMotion.Read(_Touches);
			Vector2 thePosition = theMotion.Position;
			float theDistance = (theMotion.Position2 - theMotion.Position1).magnitude;

			if (!theMotion.Dragging)
			{
				// Two fingers only drag when they keep their spread; a changing spread is a pinch.
				if ((thePosition - theMotion.StartPosition).magnitude > MOVE_THRESHOLD &&
					(isSingle || Mathf.Abs(theDistance - theMotion.StartDistance) <= MOVE_THRESHOLD))
				{
					theMotion.Dragging = true;
					(isSingle ? OnDragBegin : OnTwoFingerDragBegin)?.Invoke(thePosition, theMotion.StartPosition);
				}
				else if (!theMotion.LongPressed && !theMotion.Moved && aTime - theMotion.StartTime >= LONG_PRESS_TIME)
				{
					theMotion.LongPressed = true;
					(isSingle ? OnLongPress : OnTwoFingerLongPress)?.Invoke(thePosition);
				}
			}
			else if (thePosition != thePrevious)
			{
				(isSingle ? OnDragMove : OnTwoFingerDragMove)?.Invoke(thePosition, thePosition - thePrevious);
			}
			theMotion.Moved |= (thePosition - theMotion.StartPosition).magnitude > MOVE_THRESHOLD;

			if (isSingle)
				return;

			theMotion.Moved |= Mathf.Abs(theDistance - theMotion.StartDistance) > MOVE_THRESHOLD;
			if (!theMotion.Pinching && Mathf.Abs(theDistance - theMotion.StartDistance) > MOVE_THRESHOLD)
			{
				theMotion.Pinching = true;
				theMotion.Distance = theDistance;
				OnPinchBegin?.Invoke(theMotion.Position1, theMotion.Position2);
			}
			else if (theMotion.Pinching && theDistance != theMotion.Distance)
			{
				OnPinchMove?.Invoke(theMotion.Position1, theMotion.Position2, theDistance - theMotion.Distance);
				theMotion.Distance = theDistance;
			}

			float theAngle = theMotion.Angle();
			float theTotal = Mathf.DeltaAngle(theMotion.StartAngle, theAngle);
			if (!theMotion.Rotating && Mathf.Abs(theTotal) > ROTATION_THRESHOLD)
			{
				theMotion.Rotating = true;
				theMotion.Moved = true;
				OnRotationBegin?.Invoke(theMotion.Position1, theMotion.Position2);
			}
			else if (theMotion.Rotating && theTotal != theMotion.Rotation)
			{
				OnRotationMove?.Invoke(theMotion.Position1, theMotion.Position2, theTotal - theMotion.Rotation);
			}
			if (theMotion.Rotating)
				theMotion.Rotation = theTotal;
		}

		/// <summary>
		/// A motion whose fingers all lifted (aLifted) may end as a tap or a swipe; one ended by an
		/// extra finger only closes what it had begun.
		/// </summary>
		private void EndMotion(float aTime, bool aLifted)
		{
			Motion theMotion = _Motion;
			_Motion = null;
			_Blocked = aLifted && _Touches.Count > 0;
			bool isSingle = theMotion.FingerCount == 1;
			Vector2 thePosition = theMotion.Position;
			float theDuration = aTime - theMotion.StartTime;

			if (theMotion.Dragging)
			{
				(isSingle ? OnDragEnd : OnTwoFingerDragEnd)?.Invoke(thePosition);
				Vector2 theMove = thePosition - theMotion.StartPosition;
				float theVelocity = theMove.magnitude / Mathf.Max(theDuration, 0.001f);
				if (aLifted && theVelocity >= SWIPE_VELOCITY)
				{
					SwipeDirection theDirection = Mathf.Abs(theMove.x) >= Mathf.Abs(theMove.y)
						? (theMove.x > 0 ? SwipeDirection.Right : SwipeDirection.Left)
						: (theMove.y > 0 ? SwipeDirection.Up : SwipeDirection.Down);
					(isSingle ? OnSwipe : OnTwoFingerSwipe)?.Invoke(thePosition, theDirection, theVelocity);
				}
			}
			else if (aLifted && !theMotion.Moved && aTime - theMotion.FirstTouchTime <= TAP_TIME)
			{
				if (isSingle)
				{
					bool isRepeat = aTime - _LastTapTime <= MULTI_TAP_TIME && (thePosition - _LastTapPosition).magnitude <= 2 * MOVE_THRESHOLD;
					_TapCount = isRepeat ? _TapCount + 1 : 1;
					_LastTapTime = aTime;
					_LastTapPosition = thePosition;
					OnTap?.Invoke(thePosition, _TapCount);
				}
				else
				{
					OnTwoFingerTap?.Invoke(thePosition, 1);
				}
			}

			if (theMotion.Pinching)
				OnPinchEnd?.Invoke(theMotion.Position1, theMotion.Position2);
			if (theMotion.Rotating)
				OnRotationEnd?.Invoke(theMotion.Position1, theMotion.Position2, theMotion.Rotation);
		}

		private class Finger
		{
			public int Index;
			public Vector2 StartPosition;
			public Vector2 Position;
			public Vector2 PreviousPosition;
			public float StartTime;
			public bool Moved;
			public bool Stationary;
			public float StationaryTime;
		}

		private class FingerList : List<Finger>, IFingerList {}

		/// <summary>
		/// A one- or two-finger gesture in progress; Position is the centre of its fingers.
		/// </summary>
		private class Motion
		{
			public readonly int FingerCount;
			public readonly float StartTime;
			/// <summary>
			/// When the earliest of its fingers went down: a tap needs all of them to be quick.
			/// </summary>
			public readonly float FirstTouchTime;
			public readonly Vector2 StartPosition;
			public readonly float StartDistance;
			public readonly float StartAngle;
			public Vector2 Position1, Position2, Position;
			public bool Dragging, Moved, LongPressed, Pinching, Rotating;
			public float Distance, Rotation;

			public Motion(List<Finger> aFingers, float aTime)
			{
				FingerCount = aFingers.Count;
				StartTime = aTime;
				FirstTouchTime = Mathf.Min(aFingers[0].StartTime, aFingers[FingerCount - 1].StartTime);
				Read(aFingers);
				StartPosition = Position;
				StartDistance = (Position2 - Position1).magnitude;
				StartAngle = Angle();
			}

			public void Read(List<Finger> aFingers)
			{
				Position1 = aFingers[0].Position;
				Position2 = aFingers[FingerCount - 1].Position;
				Position = (Position1 + Position2) * 0.5f;
			}

			public float Angle()
			{
				return MathF.Atan2(Position2.y - Position1.y, Position2.x - Position1.x) * Mathf.Rad2Deg;
			}
		}
	}
}
