/*
 * Carries the data for single-point touch and gesture events and for two-point pinch and rotate
 * events; each constructor fills only the fields its kind of event supplies, and every other
 * property keeps its default of zero. For example, Tap supplies Count as the fourth argument, and
 * BeginDrag supplies a start position as the fifth.
 */
using UnityEngine;
using FingerGestures = Alsanex.UnityLib.Input.FingerGestures;

namespace Alsanex.UnityLib.Input {
	public class MonoTouchEventArgs : UsableEventArgs {
		public int Id { get; private set; }
		public Vector2 Position { get; private set; }
		public Vector2 StartPosition { get; private set; }
		public FingerGestures.SwipeDirection Direction { get; private set; }
		public Vector2 Delta { get; private set; }
		public float Time { get; private set; }
		public float Speed { get; private set; }
		public int Count { get; private set; }

		public MonoTouchEventArgs(int aId, Vector2 aPosition, Vector2? aDelta = null, int? aCount = null, Vector2? aStartPosition = null) {
			Id = aId;
			Position = aPosition;
			if (aDelta.HasValue)
				Delta = aDelta.Value;
			if (aCount.HasValue)
				Count = aCount.Value;
			if (aStartPosition.HasValue)
				StartPosition = aStartPosition.Value;
		}
		/// <summary>
		/// Used for finger-up and stationary events, where the duration is carried in Time.
		/// </summary>
		public MonoTouchEventArgs(int aId, Vector2 aPosition, float aTime) {
			Time = aTime;
			Position = aPosition;
			Id = aId;
		}
		/// <summary>
		/// Only this constructor sets Direction and Speed, which are used by swipe events.
		/// </summary>
		public MonoTouchEventArgs(int aId, Vector2 aPosition, FingerGestures.SwipeDirection aDirection, float aSpeed) {
			Id = aId;
			Position = aPosition;
			Direction = aDirection;
			Speed = aSpeed;
		}
	}
	public class MultiTouchEventArgs : UsableEventArgs {
		public Vector2 Position1 { get; private set; }
		public Vector2 Position2 { get; private set; }
		public float Delta { get; private set; }

		/// <summary>
		/// Start and end of pinch or rotate carry no change, so Delta is 0.
		/// </summary>
		public MultiTouchEventArgs(Vector2 aPosition1, Vector2 aPosition2) : this(aPosition1, aPosition2, 0) { }
		public MultiTouchEventArgs(Vector2 aPosition1, Vector2 aPosition2, float aDelta) {
			Position1 = aPosition1;
			Position2 = aPosition2;
			Delta = aDelta;
		}
	}
}
