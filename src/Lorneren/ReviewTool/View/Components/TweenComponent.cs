/*
 * Animates one value of type T on a coroutine. A subclass supplies the value through Property and
 * the blend through InterpolationFunction. Every To, From and FromTo overload ends up in the
 * six-argument FromTo, which starts DoTween. DoTween sets the value once per frame through
 * DoInterpolate, then sets the final value and runs the callback.
 */
using System;
using System.Collections;
using Easing;
using UnityEngine;
using UnityEngine.Events;

namespace Lorneren.ReviewTool.View.Components
{
	/// <summary>
	/// Tweens one property of its GameObject over time on a coroutine. A new tween stops the one
	/// still running on the same component. FromTo and From set the start value at once, so a
	/// delayed fade-in stays hidden until it starts; To starts from the value at the call.
	/// </summary>
	public abstract class TweenComponent<T> : MonoBehaviour, ITweenComponent<T>
	{
		/// <summary>
		/// Read when a To or From overload is called and written on every step. For example,
		/// TransformLocalRotationTweenComponent maps it to transform.localRotation.
		/// </summary>
		public abstract T Property { get; set; }

		/// <summary>
		/// Called with the start value, the end value and a t that has already been eased.
		/// </summary>
		public abstract Func<T, T, float, T> InterpolationFunction { get; }

		/// <summary>
		/// Handle of the running coroutine. It is null when no tween has run yet and after a tween
		/// has finished.
		/// </summary>
		private Coroutine _Tween;

		/// <summary>
		/// The start value is read at the moment of the call, so a To that interrupts a running
		/// tween continues from the value it had reached. Omitted arguments default to Linear
		/// easing, no delay and no callback.
		/// </summary>
		public void To( T to, float duration ) { FromTo(Property, to, duration, Functions.Linear, 0f, null); }
		public void To( T to, float duration, Functions easing ) { FromTo(Property, to, duration, easing, 0f, null); }
		public void To( T to, float duration, float delay ) { FromTo(Property, to, duration, Functions.Linear, delay, null); }
		public void To( T to, float duration, Functions easing, float delay ) { FromTo(Property, to, duration, easing, delay, null); }
		public void To( T to, float duration, UnityAction callback ) { FromTo(Property, to, duration, Functions.Linear, 0f, callback); }
		public void To( T to, float duration, Functions easing, UnityAction callback ) { FromTo(Property, to, duration, easing, 0f, callback); }
		public void To( T to, float duration, Functions easing, float delay, UnityAction callback ) { FromTo(Property, to, duration, easing, delay, callback); }

		/// <summary>
		/// The value at the call becomes the end value, so the property jumps to from and then
		/// moves back to where it was.
		/// </summary>
		public void From( T from, float duration ) { FromTo(from, Property, duration, Functions.Linear, 0f, null); }
		public void From( T from, float duration, Functions easing ) { FromTo(from, Property, duration, easing, 0f, null); }
		public void From( T from, float duration, float delay ) { FromTo(from, Property, duration, Functions.Linear, delay, null); }
		public void From( T from, float duration, Functions easing, float delay ) { FromTo(from, Property, duration, easing, delay, null); }
		public void From( T from, float duration, UnityAction callback ) { FromTo(from, Property, duration, Functions.Linear, 0f, callback); }
		public void From( T from, float duration, Functions easing, UnityAction callback ) { FromTo(from, Property, duration, easing, 0f, callback); }
		public void From( T from, float duration, float delay, UnityAction callback ) { FromTo(from, Property, duration, Functions.Linear, delay, callback); }
		public void From( T from, float duration, Functions easing, float delay, UnityAction callback ) { FromTo(from, Property, duration, easing, delay, callback); }

		public void FromTo( T from, T to, float duration ) { FromTo(from, to, duration, Functions.Linear, 0f, null); }
		public void FromTo( T from, T to, float duration, Functions easing ) { FromTo(from, to, duration, easing, 0f, null); }
		public void FromTo( T from, T to, float duration, float delay ) { FromTo(from, to, duration, Functions.Linear, delay, null); }
		public void FromTo( T from, T to, float duration, Functions easing, float delay ) { FromTo(from, to, duration, easing, delay, null); }
		public void FromTo( T from, T to, float duration, UnityAction callback ) { FromTo(from, to, duration, Functions.Linear, 0f, callback); }
		public void FromTo( T from, T to, float duration, Functions easing, UnityAction callback ) { FromTo(from, to, duration, easing, 0f, callback); }
		public void FromTo( T from, T to, float duration, float delay, UnityAction callback ) { FromTo(from, to, duration, Functions.Linear, delay, callback); }

		/// <summary>
		/// A stopped tween never reaches its callback.
		/// </summary>
		public void FromTo( T from, T to, float duration, Functions easing, float delay, UnityAction callback )
		{
			if (_Tween != null)
			{
				StopCoroutine(_Tween);
			}

			_Tween = StartCoroutine(DoTween(from, to, duration, easing, delay, callback));
		}

		public IEnumerator DoTween( T from, T to, float duration, Functions easing, float delay, UnityAction callback )
		{
			// The start value is applied before the delay, not after it.
			DoInterpolate(from, to, 0f, easing);

			if (delay > 0f)
			{
				yield return new WaitForSeconds(delay);
			}

			// With duration 0.5 and frames 0.2 s long, t goes 0, 0.4, 0.8, and then the loop ends
			// at 0.6. A duration of zero or less skips the loop, so there is no division by it.
			// Time.deltaTime is scaled time.
			for (float theTime = 0f; theTime < duration; theTime += Time.deltaTime)
			{
				DoInterpolate(from, to, theTime / duration, easing);
				yield return null;
			}

			// Reaches the exact end value however the frames fell.
			DoInterpolate(from, to, 1f, easing);
			// Cleared before the callback runs, because a callback that starts a new tween sets
			// _Tween, and clearing it afterwards would lose that new handle.
			_Tween = null;

			if (callback != null)
			{
				callback();
			}
		}

		public void DoInterpolate( T from, T to, float t, Functions easing )
		{
			Property = InterpolationFunction(from, to, Interpolation.Ease(easing, t));
		}
	}
}
