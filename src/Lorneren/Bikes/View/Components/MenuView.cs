/*
 * Animates a full-screen menu in and out. A wipe material is built in Awake and bound to the
 * Background image in Start, and it drives the backdrop while the title, divider line and menu
 * entries fade with a stagger. Show and Hide check the visibility flag, so repeated calls don't
 * restart the animation, but the close button is told to show or hide on every call. Each
 * transition first stops the running fade and swipe coroutines by name and then starts new ones.
 * SwipeOut deactivates the whole object when it finishes, so the menu stays active until the
 * wipe-out ends.
 */
using System.Collections;
using System.Collections.Generic;
using Alsanex.UnityLib.Animation;
using Alsanex.UnityLib.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Lorneren.Bikes.View.Components
{
	public class MenuView : BaseButtonBehavior
	{
		public CloseButtonView CloseButton;
		public Text Title;
		public GameObject Line;
		public Text VideoTitle;
		public Text ContactTitle;
		public Text BookTitle;
		public Text SettingsTitle;
		public Text TermsTitle;
		public Text VersionTitle;
		public GameObject Background;

		/// <summary>
		/// Per-instance wipe material: Awake creates it, then Start assigns it to the Background
		/// image and seeds its color and wipe value.
		/// </summary>
		private Material _BgMaterial = null;
		/// <summary>
		/// Builds a fresh list of the seven fading items on every access. VersionTitle and
		/// Background are not included, and each item needs a CanvasGroup because fadeItem reads
		/// one.
		/// </summary>
		private List<GameObject> GetAnimObjects {
			get {
				return new List<GameObject>() {
					Title.gameObject, Line, VideoTitle.gameObject
					, ContactTitle.gameObject, BookTitle.gameObject, SettingsTitle.gameObject
					, TermsTitle.gameObject };
			}
		}

		protected override void Awake() {
			var shader = Resources.Load<Shader>("Materials/WipeShader");
			_BgMaterial = new Material(shader);
			// The shader gets the screen size in pixels as it was during Awake.
			_BgMaterial.SetFloat("_RectWidth", Screen.width);
			_BgMaterial.SetFloat("_RectHeight", Screen.height);
		}

		protected override void Start() {
			OnStart();

			var bg = Background.GetComponent<Image>();
			bg.material = _BgMaterial;
			var color = bg.color;
			// The wipe takes the Background image's own color, and _Value starts at 1, the same
			// value SwipeOut ends on.
			_BgMaterial.SetColor("_Color", color);
			_BgMaterial.SetFloat("_Value", 1f);
			_BgMaterial.SetFloat("_Angle", 0.2127317f);
		}

		public override void Show(float aDuration = 0.3f, float aStartDelay = 0) {
			if (!_IsVisible) {
				_IsVisible = true;
				gameObject.SetActive(true);
				FadeIn(Mathf.Approximately(aDuration, 0));
			}

			CloseButton.Show();
		}

		public override void Hide(float aDuration = 0.3f, float aEndDelay = 0) {
			if (_IsVisible) {
				_IsVisible = false;
				FadeOut(Mathf.Approximately(aDuration, 0));
			}

			CloseButton.Hide();
		}

		private struct FadeParams {
			public GameObject Item;
			public float Duration;
			public float EndAlpha;
			public float StartDelay;
			public System.Func<float, float> Ease;
		}

		private void FadeIn(bool aImmediate) {
			// StopCoroutine with a string stops every coroutine on this behaviour started under
			// that name, so all pending item fades and both swipes are cancelled.
			StopCoroutine("fadeItem");
			StopCoroutine("SwipeOut");
			StopCoroutine("SwipeIn");

			const float theOffset = 0.05f;
			var theDelay = 0f;
			// theDelay is copied into each FadeParams when it is built, so items start 0.05 s
			// apart: the seven items get delays 0, 0.05, 0.10 and so on up to 0.30.
			GetAnimObjects.ForEach((obj) => {
				StartCoroutine("fadeItem", new FadeParams() { Item = obj, Duration = 0.5f, EndAlpha = 1, StartDelay = theDelay, Ease = Easing.sineOut });
				theDelay += theOffset;
			});

			StartCoroutine("SwipeIn");
			// The line is collapsed to zero height before ScaleLine grows it, so it stays
			// collapsed during ScaleLine's first 0.3 s wait.
			Line.transform.localScale = new Vector3(1, 0, 1);
			StartCoroutine("ScaleLine");
		}

		private void FadeOut(bool aImmediate) {
			StopCoroutine("fadeItem");
			StopCoroutine("SwipeOut");
			StopCoroutine("SwipeIn");

			// With a zero offset every item gets delay 0, so all of them fade out together over
			// 0.1 s.
			const float theOffset = 0f;
			var theDelay = 0f;
			GetAnimObjects.ForEach((obj) => {
				StartCoroutine("fadeItem", new FadeParams() { Item = obj, Duration = 0.1f, EndAlpha = 0, StartDelay = theDelay, Ease = Easing.sineOut });
				theDelay += theOffset;
			});

			StartCoroutine("SwipeOut");
		}

		private IEnumerator ScaleLine() {
			yield return new WaitForSeconds(0.3f);

			for(float theTime = 0, theDuration = 0.5f; theTime < 1; theTime += Time.deltaTime) {
				var scaleY = Easing.expoOut(theTime / theDuration);
				Line.transform.localScale = new Vector3(1, scaleY, 1);
				yield return 0;
			}
			// Snaps the line to full height after the timed loop, whatever the last eased value
			// was.
			Line.transform.localScale = new Vector3(1, 1, 1);
		}

		private IEnumerator fadeItem(FadeParams aParams) {
			var theCanvasGroup = aParams.Item.GetComponent<CanvasGroup>();
			// The start alpha is read when the coroutine begins, before the frame wait and the
			// delay, so the lerp starts from whatever alpha the item had at that moment.
			var theStartAlpha = theCanvasGroup.alpha;

			// With zero duration the loop body never runs, and EndAlpha is applied right after any
			// start delay.
			if (aParams.Duration > 0) yield return 0;
			if (aParams.StartDelay > 0) yield return new WaitForSeconds(aParams.StartDelay);
			for (var theTime = 0f; theTime < aParams.Duration; theTime += Time.deltaTime) {
				theCanvasGroup.alpha = Mathf.Lerp(theStartAlpha, aParams.EndAlpha, aParams.Ease(theTime / aParams.Duration));
				yield return 0;
			}
			theCanvasGroup.alpha = aParams.EndAlpha;
		}

		IEnumerator SwipeIn() {
			yield return new WaitForEndOfFrame();

			// SwipeIn writes _Flip 0 and SwipeOut writes 1, so the shader gets a different flag
			// for each direction. Here _Value follows 1 minus expoOut over 0.6 s and is finally
			// set to exactly 0.
			_BgMaterial.SetFloat("_Flip", 0);
			for (float theDuration = 0.6f, theTime = 0; theTime < theDuration; theTime += Time.deltaTime) {
				var theVal = 1 - Easing.expoOut(theTime / theDuration);
				_BgMaterial.SetFloat("_Value", theVal);
				yield return 0;
			}
			_BgMaterial.SetFloat("_Value", 0);
		}

		IEnumerator SwipeOut() {
			_BgMaterial.SetFloat("_Flip", 1);
			for (float theDuration = 0.6f, theTime = 0; theTime < theDuration; theTime += Time.deltaTime) {
				var theVal = Easing.quintOut(theTime / theDuration);
				_BgMaterial.SetFloat("_Value", theVal);
				yield return 0;
			}
			_BgMaterial.SetFloat("_Value", 1);
			// Deactivating the object ends the hide and also stops any coroutines still running on
			// this behaviour; Show reactivates it before fading in.
			gameObject.SetActive(false);
		}
	}
}
