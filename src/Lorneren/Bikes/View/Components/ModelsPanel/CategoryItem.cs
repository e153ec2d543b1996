/*
 * Slides a category's Bikes panel up from below the canvas, then fades and scales in its
 * MoreButton, or snaps the panel back out of view. Show cancels any running animation on this item
 * before restarting AnimateIn with the given delay. HideBikes and HideMoreBikeButton reset the
 * same values without animation, leaving the start state that AnimateIn expects.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using Alsanex.UnityLib.Animation;

namespace Lorneren.Bikes.View.Components.ModelsPanel
{
	public class CategoryItem : UIBehaviour 
	{
		/* IMPLEMENTATION
		---------------------------------*/

		RenderTexture _RenderTexture;
        private float _AnimDuration;
        private EasingHandler _Easing;

		public void Show(float delay = 0)
		{
			if(gameObject.activeSelf)
			{
                // Stopping first keeps two AnimateIn runs from fighting over the same offsets.
                StopAllCoroutines();
                StartCoroutine("AnimateIn", delay);
			}
		}

		IEnumerator AnimateIn(float delay = 0)
		{
            RectTransform bikes = transform.Find("Bikes").GetComponent<RectTransform>();

			HideMoreBikeButton();

			// Labels are turned off until the end of the frame and back on before the slide
			// starts.
			foreach(Transform child in bikes.transform)
			{
				child.transform.Find("Label").gameObject.SetActive(false);
			}

 			yield return new WaitForEndOfFrame();

			foreach(Transform child in bikes.transform)
			{
				child.transform.Find("Label").gameObject.SetActive(true);
			}

            // We set the size based on the refernce, and return it back to center.
            Vector2 endSize = new Vector2(bikes.offsetMax.x, -250f);

            // Starts 10 units more than the canvas height below the upper anchor, so a 1080-high
            // canvas gives -1090, and the panel stays there while the delay runs.
            bikes.offsetMax = new Vector2(bikes.offsetMax.x, -(10f + UnityEngine.Object.FindObjectOfType<Canvas>().GetComponent<RectTransform>().rect.height));

            yield return new WaitForSeconds(delay);



			float theTime = 0;
			float theDuration = 1f;

			Vector2 startPosition = bikes.offsetMax;
			Vector2 endPosition = endSize;

			while( theTime < theDuration ) {
				
				var easeDelta = Alsanex.UnityLib.Animation.Easing.expoOut(theTime/theDuration);
				
				bikes.offsetMax = Vector2.Lerp(startPosition,endPosition, easeDelta);

				yield return 0;
				theTime += Time.deltaTime;
			}

            bikes.offsetMax = endPosition;

            var moreButton = transform.Find("MoreButton").gameObject;

            // After the slide, an active MoreButton grows from 0 in both alpha and scale over 0.3
            // s with cubicOut easing.
            if(moreButton != null && moreButton.activeSelf)
            {
                theTime = 0;
                theDuration = 0.3f;


                while (theTime < theDuration)
                {
                    var easeDelta = Alsanex.UnityLib.Animation.Easing.cubicOut(theTime / theDuration);

                    var val = Mathf.Lerp(0, 1, easeDelta);

                    moreButton.GetComponent<CanvasGroup>().alpha = val;

                    moreButton.transform.localScale = new Vector3(val, val, val);

                    yield return 0;
                    theTime += Time.deltaTime;
                }
            }
        }

		public void Hide()
		{
			if(gameObject.activeSelf)
			{
				StartCoroutine("AnimateOut");
			}
		}

        public void HideBikes()
        {
			HideMoreBikeButton();

            RectTransform bikesTransform = transform.Find("Bikes").GetComponent<RectTransform>();

            bikesTransform.offsetMax = new Vector2(bikesTransform.offsetMax.x, -(10f + UnityEngine.Object.FindObjectOfType<Canvas>().GetComponent<RectTransform>().rect.height));
        }

		protected void HideMoreBikeButton()
		{
            var more = transform.Find("MoreButton").gameObject;

            // Only an active button is reset, to zero alpha and zero scale, which is where
            // AnimateIn's pop-in begins.
            if (more != null && more.activeSelf) {
                var cg = more.GetComponent<CanvasGroup>();

                cg.alpha = 0;
                more.transform.localScale = Vector2.zero;
            }
		}

	}
}
