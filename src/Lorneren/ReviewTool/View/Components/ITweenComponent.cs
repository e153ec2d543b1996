/*
 * Generic tween contract for animating a value of type T. To, From and FromTo overloads vary by
 * optional easing, delay and completion callback. DoTween returns an IEnumerator so it can run as
 * a Unity coroutine, and DoInterpolate takes a single float position instead of a duration.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Lorneren.ReviewTool.View.Components
{
	/// <summary>
	/// Internal, so only code in the same assembly can implement or use it.
	/// </summary>
	internal interface ITweenComponent<T>
	{
		T Property { get; set; }
		/// <summary>
		/// Takes two T values and a float and returns a T, so each implementation defines how its
		/// own type is blended.
		/// </summary>
		Func<T, T, float, T> InterpolationFunction { get; }

		void To( T to, float duration );
		void To( T to, float duration, Easing.Functions easing );
		void To( T to, float duration, float delay );
		void To( T to, float duration, Easing.Functions easing, float delay );
		void To( T to, float duration, UnityAction callback );
		void To( T to, float duration, Easing.Functions easing, UnityAction callback );
		void To( T to, float duration, Easing.Functions easing, float delay, UnityAction callback );

		void From( T from, float duration );
		void From( T from, float duration, Easing.Functions easing );
		void From( T from, float duration, float delay );
		void From( T from, float duration, Easing.Functions easing, float delay );
		void From( T from, float duration, UnityAction callback );
		void From( T from, float duration, Easing.Functions easing, UnityAction callback );
		void From( T from, float duration, float delay, UnityAction callback );
		void From( T from, float duration, Easing.Functions easing, float delay, UnityAction callback );

		void FromTo( T from, T to, float duration );
		void FromTo( T from, T to, float duration, Easing.Functions easing );
		void FromTo( T from, T to, float duration, float delay );
		void FromTo( T from, T to, float duration, Easing.Functions easing, float delay );
		void FromTo( T from, T to, float duration, UnityAction callback );
		void FromTo( T from, T to, float duration, Easing.Functions easing, UnityAction callback );
		void FromTo( T from, T to, float duration, float delay, UnityAction callback );
		void FromTo( T from, T to, float duration, Easing.Functions easing, float delay, UnityAction callback );

		/// <summary>
		/// Takes every option explicitly, so each shorter overload's arguments fit into this one
		/// signature.
		/// </summary>
		IEnumerator DoTween( T from, T to, float duration, Easing.Functions easing, float delay, UnityAction callback );

		void DoInterpolate( T from, T to, float t, Easing.Functions easing );
	}
}
