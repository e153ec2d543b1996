/*
 * Shows the details of one accessory in a panel that slides in from the right edge instead of
 * fading. Populate copies the item's texts, sprite and price, hides the price row when there is no
 * price, and sizes the scroll content to the text. Show and Hide both go through StartSlide, which
 * restarts the DoSlide coroutine by name. An animated slide-out ends by calling Hide(0, 0), which
 * takes the branch that hands over to the base class's hide.
 */
using UnityEngine;
using UnityEngine.UI;
using Alsanex.UnityLib.UI;
using System.Collections;
using Alsanex.UnityLib.Animation;
namespace Lorneren.Bikes.View.Components
{
    public class AccessoryCatalogueDetailsView : BaseFadeTransitionBehavior
    {
        public Text Price;
        public Text PartNumber;
        public Text Title;
        public Text Description;
        public Image Thumb;
        public GameObject PriceContainer;
        public RectTransform Content;
        public Button FindDealerButton;
        public Text FindDealerButtonLabel;

        /// <summary>
        /// True while DoSlide is running and false once it has snapped to its end position.
        /// </summary>
        protected bool _isAnimating;

        protected bool _HasPrices = true;

        protected override void OnStart()
        {
            base.OnStart();
        }

        /// <summary>
        /// Hides at once by deactivating the GameObject, with no slide and no base transition.
        /// </summary>
        public void Dispose()
        {
            _IsVisible = false;
            gameObject.SetActive(false);
        }

        public void Populate(AccessoryCatalogueView.AccessoryItem aData)
        {
            Title.text = aData.Label;
            PartNumber.text = aData.PartNumber;
            Description.text = aData.Description;
            Thumb.sprite = aData.Image.sprite;

            // A null or empty price hides the whole price container, and the old Price text is
            // left in place but not shown.
            if (string.IsNullOrEmpty(aData.Price))
            {
                HasPrices(false);
            }
            else
            {
                HasPrices(true);
                Price.text = aData.Price;
            }

            //resize content so the scroller have the correct size
            float theSize = 150 //Price and PartNumber height
                + Description.preferredHeight
                + Title.preferredHeight
                - Title.GetComponent<RectTransform>().anchoredPosition.y;
            // Worked example: description 300 and title 60 preferred height, title anchored at y =
            // -20, gives 150 + 300 + 60 + 20 = 530 units of content height; only the height is
            // changed, the width is kept.
            Content.sizeDelta = new Vector2(Content.sizeDelta.x, theSize);
        }

        public override void Show(float aDuration = 0.3f, float aStartDelay = 0)
        {
            // The fade is switched off before the base Show; the visible motion is the slide,
            // animated only when aDuration is positive.
            _FadeEnabled = false;
            base.Show(aDuration, aStartDelay);
            StartSlide(true, aDuration > 0);
        }

        public override void Hide(float aDuration = 0.3f, float aEndDelay = 0)
        {
            _FadeEnabled = false;

            // Coroutines can't start on an inactive object, so a panel that is already off is left
            // as it is.
            if (!isActiveAndEnabled)
            {
                return;
            }

            // A positive duration slides the panel out; DoSlide then calls Hide(0, 0), which
            // arrives at the else branch and finishes through base.Hide.
            if (aDuration > 0)
            {
                StartSlide(false, true);
            }
            else
            {
                base.Hide(aDuration, aEndDelay);
            }
        }

        public void HasPrices(bool aEnable)
        {
            PriceContainer.SetActive(aEnable);
        }

        protected void StartSlide(bool aSlideIn, bool aAnimate)
        {
            // DoSlide is started by its string name so that this string stop can cancel a slide
            // still running; without it two slides would both write anchoredPosition.
            StopCoroutine("DoSlide");
            StartCoroutine("DoSlide", new SlideOptions(aSlideIn, aAnimate));
        }

        protected IEnumerator DoSlide(SlideOptions aOptions)
        {
            _isAnimating = true;
            RectTransform rt = transform as RectTransform;
            // Dividing pixels by the UI scale gives the screen width in canvas units, e.g. 1080 px
            // at scale 1.5 is 720, so the panel's off-screen x is one full width.
            float theScale = UICanvasScaler.GetUIScale();
            float theScreenWidth = (float)Screen.width / theScale;
            
            if (aOptions.Animate)
            {
                float theDuration = 0.3f;
                float theStartValue = aOptions.SlideIn ? 1f : 0f;
                float theTarget = aOptions.SlideIn ? 0f : 1f;

                float theTime = 0;

                // A slide-in starts one screen width to the right, and a slide-out starts at 0.
                rt.anchoredPosition = new Vector2(aOptions.SlideIn ? theScreenWidth : 0f, rt.anchoredPosition.y);

                yield return new WaitForSeconds(0.1f);

                while (theTime < theDuration)
                {
                    // The time fraction is eased and then smoothed between start and target, so
                    // the offset runs 1→0 of the width when sliding in and 0→1 when sliding out.
                    float percent = Mathf.SmoothStep(theStartValue, theTarget, Easing.quadOut(theTime / theDuration));
                    rt.anchoredPosition = new Vector2(theScreenWidth * percent, rt.anchoredPosition.y);

                    yield return 0;

                    // Time is added after the yield, so the first frame uses fraction 0 and the
                    // loop can stop short of the target; the line after the loop fixes that.
                    theTime += Time.deltaTime;
                }
            }
            // Snaps to the exact end x whether or not the slide was animated.
            rt.anchoredPosition = new Vector2(aOptions.SlideIn ? 0f : theScreenWidth, rt.anchoredPosition.y);
            _isAnimating = false;
            if (!aOptions.SlideIn)
            {
                Hide(0, 0);
            }
        }

        /// <summary>
        /// Bundles both flags because the string form of StartCoroutine accepts only one argument.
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
