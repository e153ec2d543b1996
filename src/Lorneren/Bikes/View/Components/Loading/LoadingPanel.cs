/*
 * Shows a full-screen loading overlay that fades in, counts a percentage label up toward a target,
 * and leaves either by fading out or by capturing the current screen and wiping it away through a
 * shader. Show resets the state and starts AnimateIn. SetProgress sets the target and starts the
 * count-up and the delayed label fade-in. Hide stops those coroutines and starts AnimateOut or
 * AnimateOutSwipe. Coroutines are started and stopped by name string, which lets Show and Hide
 * cancel each other's animations, and Start must have run before a swipe hide because it creates
 * the wipe material.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using Alsanex.UnityLib.Animation;

namespace Lorneren.Bikes.View.Components.Loading
{
    public class LoadingPanel : MonoBehaviour
    {
        public HandleProgressComplete OnProgressComplete;

        public RawImage RenderItem;

        public List<LoadingDot> _Dots;

        private RectTransform _LoadingBar;

        public GameObject AnimatingLoadingBar;

        public GameObject AnimatingLoadingBarBg;

        public Text ProgressLabel;

        /// <summary>
        /// Target percentage, rounded from SetProgress's argument times 100. Zero also means that
        /// no progress has arrived since the last Hide.
        /// </summary>
        private int _DestProgress;

        /// <summary>
        /// Last value the counter reached; UpdateProgress resumes counting from here.
        /// </summary>
        private int _CurrentProgress;

        /// <summary>
        /// Starts true, so Show does nothing until Hide has run once. Turning false also ends a
        /// running count-up.
        /// </summary>
        private bool _IsVisible = true;

        /// <summary>
        /// True while UpdateProgress is counting, so a later SetProgress only raises the target
        /// instead of starting a second counter.
        /// </summary>
        private bool _Progressing;

        private Texture2D _RenderTexture;

        private Material _RenderItemMaterial;

        private Image _BgImage;

        private CanvasGroup _CanvasGroup;

        /// <summary>
        /// Looked up on first use and cached.
        /// </summary>
        private Image BgImage
        {
            get
            {
                if (_BgImage == null)
                {
                    _BgImage = GetComponent<Image>();
                }
                return _BgImage;
            }
        }

        private CanvasGroup CanvasGroup
        {
            get
            {
                if (_CanvasGroup == null)
                {
                    _CanvasGroup = GetComponent<CanvasGroup>();
                }
                return _CanvasGroup;
            }
        }

        private void Start()
        {
            // Requires a child named "AnimatingBar", which replaces whatever was assigned to
            // AnimatingLoadingBar.
            this.AnimatingLoadingBar = base.transform.Find("AnimatingBar").gameObject;
            Shader shader = Resources.Load<Shader>("Materials/WipeShader");
            this._RenderItemMaterial = new Material(shader);
            if (this.RenderItem != null)
            {
                this.RenderItem.material = this._RenderItemMaterial;
            }
            // The wipe shader gets the screen size in pixels as it is at Start.
            this._RenderItemMaterial.SetFloat("_RectWidth", (float)Screen.width);
            this._RenderItemMaterial.SetFloat("_RectHeight", (float)Screen.height);
            this._RenderItemMaterial.SetFloat("_Angle", 0.7f);
            if (this.ProgressLabel != null)
            {
                this.ProgressLabel.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// A call made while the target is still zero starts FadeProgress, because the check reads
        /// the target before it is overwritten. For example, SetProgress(0.456) sets the target to
        /// 46 and, if no counter is running, starts UpdateProgress, which ticks the label to 46 one
        /// percent per frame.
        /// </summary>
        public void SetProgress(float percentage)
        {
            if (this._DestProgress == 0)
            {
                base.StartCoroutine("FadeProgress");
            }
            this._DestProgress = (int)Mathf.Round(percentage * 100f);
            // A zero target starts no counter. While a counter is running, its loop condition
            // picks up the new target.
            if (this._DestProgress > 0 && !this._Progressing)
            {
                base.StartCoroutine("UpdateProgress");
            }
        }

        public void Show()
        {
            if (this._IsVisible)
            {
                return;
            }
            // Stops any fade-out or wipe still in flight so it can't deactivate the panel after it
            // reappears.
            base.StopCoroutine("AnimateOut");
            base.StopCoroutine("AnimateOutSwipe");
            this._IsVisible = true;
            this._Progressing = false;
            this._CurrentProgress = 0;
            if (this.ProgressLabel != null)
            {
                this.ProgressLabel.gameObject.SetActive(false);
            }
            // Restores the half-transparent black background that AnimateOutSwipe clears to
            // transparent.
            this.BgImage.color = new Color(0f, 0f, 0f, 0.5f);
            this.AnimatingLoadingBar.SetActive(true);
            this.AnimatingLoadingBarBg.SetActive(true);
            // Alpha starts at zero and AnimateIn raises it. The object is activated before the
            // coroutine starts because coroutines can't run on an inactive object.
            this.CanvasGroup.alpha = 0f;
            base.gameObject.SetActive(true);
            base.StartCoroutine("AnimateIn");
        }

        public void Hide(bool withSwipe)
        {
            // These stop even when the panel is already hidden, so Hide always halts counting and
            // fading.
            base.StopCoroutine("AnimateIn");
            base.StopCoroutine("UpdateProgress");
            base.StopCoroutine("FadeProgress");
            if (this._IsVisible)
            {
                // Jumps the label straight to the target so the final value shows while the panel
                // leaves.
                this.UpdateProgressLabel(this._DestProgress);
                this._IsVisible = false;
                this._Progressing = false;
                this._CurrentProgress = 0;
                this._DestProgress = 0;
                if (withSwipe)
                {
                    base.StartCoroutine("AnimateOutSwipe");
                    return;
                }
                // Skips the fade when the panel is already inactive, where StartCoroutine would
                // fail.
                if (base.gameObject.activeSelf)
                {
                    base.StartCoroutine("AnimateOut");
                }
            }
        }

        private IEnumerator AnimateOut()
        {
            // Alpha falls one unit per 0.3 s from wherever it starts. From 0.8, the fraction at
            // 0.15 s is 0.5 and alpha is 0.3, and alpha reaches zero at 0.24 s.
            float theTime = 0f;
            float theDuration = 0.3f;
            float theAlpha = this.CanvasGroup.alpha;
            while (theTime < theDuration)
            {
                float theFraction = theTime / theDuration;
                this.CanvasGroup.alpha = Mathf.Clamp01(theAlpha - theFraction);
                theTime += Time.deltaTime;
                yield return null;
            }
            this.CanvasGroup.alpha = 0f;
            base.gameObject.SetActive(false);
        }

        private IEnumerator AnimateIn()
        {
            float theTime = 0f;
            float theDuration = 0.5f;
            // Waits 0.25 s, then raises alpha linearly from 0 to 1 over 0.5 s.
            yield return new WaitForSeconds(0.25f);
            while (theTime < theDuration)
            {
                float theFraction = theTime / theDuration;
                this.CanvasGroup.alpha = theFraction;
                theTime += Time.deltaTime;
                yield return null;
            }
            this.CanvasGroup.alpha = 1f;
        }

        private IEnumerator AnimateOutSwipe()
        {
            // After a one-second wait, WaitForEndOfFrame makes ReadPixels copy the fully rendered
            // frame rather than one still being drawn.
            yield return new WaitForSeconds(1f);
            yield return new WaitForEndOfFrame();
            int theWidth = Screen.width;
            int theHeight = Screen.height;
            this._RenderTexture = new Texture2D(theWidth, theHeight, TextureFormat.RGB24, false);
            this._RenderTexture.ReadPixels(new Rect(0f, 0f, (float)theWidth, (float)theHeight), 0, 0);
            this._RenderTexture.Apply();
            yield return new WaitForEndOfFrame();
            // The captured image stands in for the panel. Every other child and both bars are
            // hidden and the background is made transparent, so only the screenshot is left to
            // wipe.
            this.RenderItem.texture = this._RenderTexture;
            this.RenderItem.gameObject.SetActive(true);
            for (int i = 0; i < base.transform.childCount; i++)
            {
                Transform theChild = base.transform.GetChild(i);
                if (theChild != this.RenderItem.transform)
                {
                    theChild.gameObject.SetActive(false);
                }
            }
            this.AnimatingLoadingBar.SetActive(false);
            this.AnimatingLoadingBarBg.SetActive(false);
            base.GetComponent<Image>().color = Color.clear;
            // _Value is eased from 0 to 1 over 0.8 s. The captured texture is then destroyed
            // because each swipe creates a new one.
            this._RenderItemMaterial.SetFloat("_Flip", 1f);
            float theTime = 0f;
            float theDuration = 0.8f;
            while (theTime < theDuration)
            {
                float theFraction = Easing.expoOut(theTime / theDuration);
                this._RenderItemMaterial.SetFloat("_Value", theFraction);
                theTime += Time.deltaTime;
                yield return null;
            }
            this._RenderItemMaterial.SetFloat("_Value", 1f);
            this.RenderItem.gameObject.SetActive(false);
            UnityEngine.Object.Destroy(this._RenderTexture);
            base.gameObject.SetActive(false);
            yield break;
        }

        private IEnumerator UpdateProgress()
        {
            // Without a label nothing counts and _Progressing is never set.
            if (this.ProgressLabel == null)
            {
                yield break;
            }
            this.ProgressLabel.gameObject.SetActive(true);
            this._Progressing = true;
            int theProgress = this._CurrentProgress;
            // Counts one percent per frame and stops early if the panel is hidden. The target is
            // reread on each pass, so a raised target extends the count.
            while (theProgress < this._DestProgress && this._IsVisible)
            {
                theProgress++;
                this.UpdateProgressLabel(theProgress);
                yield return new WaitForEndOfFrame();
            }
            this._CurrentProgress = theProgress;
            this._Progressing = false;
            yield break;
        }

        private IEnumerator FadeProgress()
        {
            if (this.ProgressLabel == null)
            {
                yield break;
            }
            // The label fades only if it carries its own CanvasGroup. Its alpha drops to zero,
            // holds for 2 s, then climbs 0.1 per frame, reaching full in about ten frames.
            CanvasGroup theGroup = this.ProgressLabel.GetComponent<CanvasGroup>();
            if (theGroup != null)
            {
                theGroup.alpha = 0f;
                yield return new WaitForSeconds(2f);
                while (theGroup.alpha < 1f)
                {
                    theGroup.alpha += 0.1f;
                    yield return new WaitForEndOfFrame();
                }
            }
            yield return null;
        }

        private void UpdateProgressLabel(int aProgress)
        {
            if (this.ProgressLabel == null)
            {
                return;
            }
            // Shows the integer with a percent sign, so 46 becomes "46%".
            this.ProgressLabel.text = aProgress + "%";
        }
    }
}
