/*
 * A price filter panel that slides in horizontally from the right edge of the screen. Show and
 * Hide clear _FadeEnabled and drive the DoSlide coroutine through StartSlide. A duration of zero
 * skips the animation. A finished slide-out calls Hide(0, 0), which passes on to the base Hide to
 * complete hiding. Dispose deactivates the panel at once.
 */
using System.Collections;
using Lorneren.Bikes.Model.Proxies.Analytics;
using Alsanex.UnityLib;
using Alsanex.UnityLib.Animation;
using Alsanex.UnityLib.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Lorneren.Bikes.View.Components
{
    public class AccessoryCataloguePriceFilterView : BaseFadeTransitionBehavior
    {
        //=====================================//
        //  PUBLIC VARIABLES & ACCESSORS
        //=====================================//

        public Text HeaderText;

        public Text OrderText;

        public Button BackButton;

		public PriceDragBar DragBar;

        /// <summary>
        /// Uses this class's own two-argument OnFilterSelected delegate, which takes a value and a
        /// type.
        /// </summary>
        public OnFilterSelected OnFilterSelect;

        //=====================================//
        //  PROTECTED VARIABLES & ACCESSORS
        //=====================================//

        protected bool _isAnimating = false;

        //=====================================//
        //  PUBLIC METHODS
        //=====================================//

        public void Dispose()
        {
            gameObject.SetActive(false);
            _IsVisible = false;
        }

        public override void Show(float aDuration = 0.2F, float aStartDelay = 0)
        {
            _FadeEnabled = false;
            base.Show(aDuration, aStartDelay);

            // A positive duration animates the slide. A duration of zero snaps the panel straight
            // into place.
            if (aDuration > 0)
            {
                StartSlide(true);
            }
            else
            {
                StartSlide(true, false);
            }
        }

        public override void Hide(float aDuration = 0.2F, float aEndDelay = 0)
        {
            // Hiding an already hidden panel is a no-op.
            if (!_IsVisible)
            {
                return;
            }

            _FadeEnabled = false;

            if (aDuration > 0)
            {
                StartSlide(false);
            }
            else
            {
                // This is reached directly for a zero duration, and also at the end of a
                // slide-out. At that point _IsVisible is still true, so Hide(0, 0) from DoSlide
                // lands here.
                base.Hide(aDuration, aEndDelay);
            }
        }
        //=====================================//
        //  PROTECTED METHODS
        //=====================================//

        protected void StartSlide(bool aSlideIn, bool aAnimate = true)
        {
            // Stopping by name cancels a slide still running before starting the new one. The
            // name-based form is needed for StopCoroutine(string) to match it.
            StopCoroutine("DoSlide");
            StartCoroutine("DoSlide", new SlideOptions(aSlideIn, aAnimate));
        }

        protected IEnumerator DoSlide(SlideOptions aOptions)
        {
            _isAnimating = true;

            RectTransform rt = transform as RectTransform;

            float theScale = UICanvasScaler.GetUIScale();
            // Screen width in canvas units. For example, 1920 pixels at scale 1.5 gives 1280, so
            // the panel starts a full screen width to the right.
            float theScreenWidth = (Screen.width / theScale);

            if (aOptions.Animate)
            {
                float theDuration = .3f;

                bool isIntro;
                float theStartValue;
                float theTarget;

                isIntro = aOptions.SlideIn;
                theStartValue = isIntro ? 1.0f : 0.0f;
                theTarget = isIntro ? 0.0f : 1.0f;

                float theTime = 0;

                // Slide-in starts at x equal to the full width and slide-out starts at 0, with a
                // 0.1 s pause before moving.
                rt.anchoredPosition = new Vector2(aOptions.SlideIn == true ? theScreenWidth : 0, rt.anchoredPosition.y);

                yield return new WaitForSeconds(.1f);

                while (theTime < theDuration)
                {
                    // The factor runs from 1 to 0 when sliding in and from 0 to 1 when sliding
                    // out. x is the screen width times the factor.
                    float theValue = Mathf.SmoothStep(theStartValue, theTarget, Easing.quadOut(theTime / theDuration));
                    rt.anchoredPosition = new Vector2(theScreenWidth * theValue, rt.anchoredPosition.y);

                    yield return null;

                    theTime = theTime + Time.deltaTime;
                }
            }

            // Sets the exact end position. This is the only positioning step when Animate is
            // false.
            rt.anchoredPosition = new Vector2(aOptions.SlideIn == true ? 0 : theScreenWidth, rt.anchoredPosition.y);

            _isAnimating = false;

            if (!aOptions.SlideIn)
            {
                // Only after a slide-out does the base hide run, through Hide(0, 0).
                Hide(0, 0);
            }
        }

        //
        // PUBLIC CLASSES
        //

        public delegate void OnFilterSelected(string aValue, string aType);

        /// <summary>
        /// StartCoroutine(string, object) passes a single argument, so both flags travel together
        /// in this object.
        /// </summary>
        protected class SlideOptions
        {
            public bool SlideIn;
            public bool Animate;

            public SlideOptions(bool aSlideIn, bool aAnimate)
            {
                SlideIn = aSlideIn;
                Animate = aAnimate;
            }
        }
    }
}
