/*
 * Animates a wipe on the attached Image by driving the _Value float of a material that Start
 * builds from the ShopWipeShader resource. Show runs AnimateIn after a stored delay, easing the
 * value from 0 to 0.23 over 1.5 s. Hide runs AnimateOut, easing the value back to 0 over 0.8 s,
 * but only while the object is active. Each of the two stops the other by name first.
 */
using System.Collections;
using Alsanex.UnityLib.Animation;
using UnityEngine;
using UnityEngine.UI;

namespace Lorneren.Bikes.View.Components
{
	public class SwipeTransition : MonoBehaviour
	{
	    private Material _SwipeMaterial;
		private float _Swipe;

		private float _Delay;
		private float _DestValue = 0.23f;

		public float Swipe
		{
			set
			{
				_Swipe = value;
				// A value set before Start is kept in _Swipe and written to the material when
				// Start creates it.
				if (_SwipeMaterial != null)
				{
					_SwipeMaterial.SetFloat("_Value", _Swipe);
				}
			}
		}

		
		private void Start()
		{
			var theShader = Resources.Load<Shader>("Materials/ShopWipeShader");

			_SwipeMaterial = new Material(theShader);
			_SwipeMaterial.SetFloat("_Value", _Swipe);

			GetComponent<Image>().material = _SwipeMaterial;
		}

		private void Update()
		{
		}

		public void Show(float aStartDelay = 0f) {
			_Delay = aStartDelay;
			StopCoroutine("AnimateOut");
			StartCoroutine("AnimateIn");
		}
		
		public void Hide(float aDuration = 0.3f, float aEndDelay = 0f) {
			// A coroutine can't be started on an inactive object, so an inactive object skips the
			// wipe-out entirely.
			if (gameObject.activeSelf) {
				StopCoroutine("AnimateIn");
				StartCoroutine("AnimateOut");
			}
		}
		
		private IEnumerator AnimateIn()
		{
			yield return new WaitForSeconds(this._Delay);

			var theDuration = 1.5f;
			var theTime = 0f;

			while (theTime < theDuration)
			{
				var t = Easing.expoOut(theTime / theDuration);

				Swipe = t * _DestValue;

				yield return 0;
				theTime += Time.deltaTime;
			}

			Swipe = _DestValue;
		}

		private IEnumerator AnimateOut()
		{
			var theDuration = 0.8f;
			var theTime = 0f;

			while (theTime < theDuration)
			{
				var t = Easing.expoOut(theTime / theDuration);

				Swipe = (1 - t) * _DestValue;

				yield return 0;
				theTime += Time.deltaTime;
			}

			Swipe = 0;
		}
	}
}
