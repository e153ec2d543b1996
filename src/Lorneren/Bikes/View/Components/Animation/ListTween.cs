/*
 * Staggers a fade-and-slide animation across the GameObjects in _List. FadeOut and FadeIn reset
 * every item to its start alpha and anchor, then start one fadeListItem coroutine per item. Each
 * item's start delay grows by a shrinking step, so later items follow ever closer behind earlier
 * ones. Each coroutine tweens the CanvasGroup alpha and the horizontal anchor. FadeOut counts
 * completions to call its callback once, while FadeIn has none.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using EaseUtils = Alsanex.UnityLib.Animation.EaseUtils;

namespace Lorneren.Bikes.View.Components.Animation
{
	public class ListTween : MonoBehaviour
	{
		// --------------------------------------------------------------------------
		// 								PUBLIC
		// --------------------------------------------------------------------------

		struct FadeParams
		{
			/// <summary>
			/// Carries one item's tween settings into fadeListItem, since starting a coroutine by
			/// name passes a single argument.
			/// </summary>
			public GameObject Item;
			public float Duration;
			public float StartDelay;
			public float StartAlpha;
			public float EndAlpha;
			public float StartX;
			public float EndX;
			public System.Action OnComplete;
			public Func<float, float> Ease;
		}

		/// <summary>
		/// Seconds before the first item starts. Later items each add a step that begins at AnimInc
		/// and is multiplied by AnimDampOut or AnimDampIn after every item.
		/// </summary>
		public float DelayIn = 0.2f;
		public float DelayOut = 0.2f;
		/// <summary>
		/// Anchor x offset, as a fraction of the parent's width, where items sit when hidden: -0.3
		/// is 30% to the left.
		/// </summary>
		public float AnimX = -0.3f;

		public float AnimInc = 0.05f;
		public float AnimDampOut = 0.95f;
		public float AnimDampIn = 0.95f;

		public float AnimDurOut = 0.5f;
		public float AnimDurIn = 0.5f;

		public string EaseIn = "expoIn";
		public string EaseOut = "expoIn";



		/// <summary>
		/// Every entry needs a RectTransform and a CanvasGroup, because the fades and the coroutine
		/// fetch both with GetComponent and use them directly.
		/// </summary>
		public List<GameObject> _List;

		// --------------------------------------------

		public void FadeOut(System.Action cB = null, bool aImmediate = false)
		{
			// Create a callback here
			int theDoneCount = 0;
			// Counts completions and calls cB once, when the last of _List.Count items finishes.
			// With an empty list no coroutine runs, so cB is called directly after the loop.
			System.Action theItemDoneCb = () => { if (theDoneCount++ == _List.Count - 1) { if (cB != null) cB(); } };

			// Stops every running fadeListItem on this behaviour so two fades do not fight over
			// the same items. A FadeOut stopped this way never calls its callback.
			StopCoroutine("fadeListItem");

			// Immediate mode zeroes delay, step and duration. Each coroutine then finishes inside
			// StartCoroutine without yielding, and cB runs before FadeOut returns.
			float theStartDelay = aImmediate ? 0f : DelayOut;
			float theInc = aImmediate ? 0f : AnimInc;

			foreach (GameObject go in _List)
			{
				RectTransform rT = go.GetComponent<RectTransform>();
				rT.anchorMin = rT.anchorMax = new Vector3(0f, 1f);

				CanvasGroup cG = go.GetComponent<CanvasGroup>();
				cG.alpha = 1f;

				StartCoroutine("fadeListItem", new FadeParams
				{
					Item = go,
					Duration = aImmediate ? 0f : AnimDurOut,
					StartDelay = theStartDelay,
					StartAlpha = cG.alpha,
					EndAlpha = 0f,
					EndX = AnimX,
					StartX = 0f,
					OnComplete = theItemDoneCb,
					Ease = Alsanex.UnityLib.Animation.EaseUtils.GetEaseByString(EaseOut)
				});

				// With the defaults, items start at 0.2, 0.25, 0.2975 and 0.342625 seconds, as the
				// 0.05 step shrinks by 0.95 after each item.
				theStartDelay += theInc;
				theInc *= AnimDampOut;
			}

			if (_List.Count == 0 && cB != null) cB();
		}

		public void FadeIn(bool aImmediate = false)
		{
			StopCoroutine("fadeListItem");

			float theStartDelay = aImmediate ? 0f : DelayIn;
			float theInc = aImmediate ? 0f : AnimInc;

			foreach (GameObject go in _List)
			{
				RectTransform rT = go.GetComponent<RectTransform>();
				float animValue = AnimX;
				// Items jump to AnimX with zero alpha before any delay, so staggered items stay
				// hidden while they wait.
				rT.anchorMin = rT.anchorMax = new Vector3(animValue, 1f);

				CanvasGroup cG = go.GetComponent<CanvasGroup>();
				cG.alpha = 0f;

				StartCoroutine("fadeListItem", new FadeParams
				{
					Item = go,
					Duration = aImmediate ? 0f : AnimDurIn,
					StartDelay = theStartDelay,
					StartAlpha = cG.alpha,
					EndAlpha = 1f,
					EndX = 0f,
					StartX = AnimX,
					Ease = Alsanex.UnityLib.Animation.EaseUtils.GetEaseByString(EaseIn)
				});

				theStartDelay += theInc;
				theInc *= AnimDampIn;
			}

		}

		/// <summary>
		/// Runs one item's tween. The item stops receiving raycasts while it plays, and alpha and
		/// anchor x follow the eased progress. At the end the exact final values are written,
		/// raycasts are turned back on even after a fade to zero, and OnComplete runs last.
		/// </summary>
		private IEnumerator fadeListItem(FadeParams aParams)
		{
			CanvasGroup _CanvasGroup = aParams.Item.GetComponent<CanvasGroup>();
			_CanvasGroup.blocksRaycasts = false;

			RectTransform rT = aParams.Item.GetComponent<RectTransform>();


			System.Action cB = aParams.OnComplete;

			float theStartAlpha = aParams.StartAlpha;
			float theEndAlpha = aParams.EndAlpha;

			float theStartX = aParams.StartX;
			float theEndX = aParams.EndX;

			float theDuration = aParams.Duration;

			// A timed tween waits one frame first. With zero duration and zero delay nothing
			// yields, so the whole coroutine runs synchronously.
			if (theDuration > 0f) yield return 0;

			if (aParams.StartDelay > 0f) yield return new WaitForSeconds(aParams.StartDelay);

			// Time advances by Time.deltaTime each frame, so the last step can stop short of the
			// end. The writes after the loop snap to the exact end values.
			for (float theTime = 0; theTime < theDuration; theTime += Time.deltaTime)
			{
				float theNewRatio = Alsanex.UnityLib.Animation.Easing.expoOut(theTime / theDuration);

				// Alpha also passes the eased ratio through SmoothStep, while anchor x moves
				// linearly with the eased ratio.
				_CanvasGroup.alpha = Mathf.SmoothStep(theStartAlpha, theEndAlpha, theNewRatio);
				float theNewX = theStartX + (theEndX - theStartX) * theNewRatio;
				rT.anchorMax = rT.anchorMin = new Vector3(theNewX, 1f);

				yield return 0;
			}

			_CanvasGroup.alpha = theEndAlpha;
			rT.anchorMax = rT.anchorMin = new Vector3(theEndX, 1f);
			_CanvasGroup.blocksRaycasts = true;

			if (cB != null) cB();
		}
	}
}
