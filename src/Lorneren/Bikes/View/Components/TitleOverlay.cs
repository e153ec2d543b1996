/*
 * Shows one feature item at a time inside a fading overlay, with an optional background bar that
 * scales in and out horizontally. The overlay fades through the Fade coroutine, which Show, Hide
 * and SetAlpha restart by name so that only one such fade runs at once. Each item fades separately
 * through DoShowItem and DoHideItem. ShowItem builds items from a template with Title and
 * Description children, skips rebuilding when the template and texts are unchanged, and
 * cross-fades from the previous item. CreateItems can prebuild one item per feature Id; CreateItem
 * reuses those cached items, and on hide they are only faded to zero, whereas uncached items are
 * destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Lorneren.Bikes.Model.VO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Lorneren.Bikes.View.Components
{
    /// <summary>
    /// This component shows a fading title and optional description. It also implements the logic
    /// that assembles a title from a list of features. This is used to show the features for each
    /// part of the 3D model.
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public class TitleOverlay : UIBehaviour
    {
        /// <summary>
        /// Drives the opacity of the whole overlay; it is set in Awake, so Alpha, SetAlpha, Show
        /// and Hide rely on Awake having run.
        /// </summary>
        private CanvasGroup _CanvasGroup;

        /// <summary>
        /// Target opacity while visible; Fade reads it every frame, so changing it mid-fade
        /// redirects the running fade.
        /// </summary>
        private float _Alpha = 1.0f;

        /// <summary>
        /// Logical visibility: Hide clears it at the start, while the object stays active until the
        /// fade-out callback runs.
        /// </summary>
        private bool _IsVisible;

        /// <summary>
        /// True while a Fade runs, so the Alpha setter leaves the canvas group to the fade instead
        /// of jumping to the new value.
        /// </summary>
        private bool _IsFading;

        /// <summary>
        /// The item currently shown; DoShowItem compares against it each frame and stops once
        /// another item has replaced it.
        /// </summary>
        private GameObject _Item;

        // Used to check whether an already existing item really needs to be re-created
        private string _CurrentTitle;

        private string _CurrentDescription;

        private GameObject _CurrentTemplate;

        public GameObject DefaultTemplate;

        public GameObject Background;

        /// <summary>
        /// Sets the opacity (alpha value). The GameObject needs to be visible for
        /// this to have an effect.
        /// </summary>
        /// <value>The opaque value.</value>
        public float Alpha
        {
            get { return _Alpha; }

            set
            {
                // When hidden, the value is only stored and takes effect through the fade on the
                // next Show.
                if (_Alpha != value)
                {
                    _Alpha = value;
                    if (_IsVisible && !_IsFading)
                    {
                        _CanvasGroup.alpha = value;
                    }
                }
            }
        }

        public void SetAlpha(float aValue, float aDuration = 0.3f)
        {
            // Stored even when hidden, so the next Show fades to it.
            _Alpha = aValue;
            if (_IsVisible)
            {
                // Fade is started by name so that it can be stopped by name; stopping it first
                // keeps two fades from writing the alpha together.
                StopCoroutine("Fade");
                var theParam = new FadeParams();
                theParam.Duration = aDuration;
                StartCoroutine("Fade", theParam);
            }
        }

        /// <summary>
        /// Shows this game object
        /// </summary>
        public void Show(float aDuration = 0.3f)
        {
            if (!_IsVisible)
            {
                // Activated before StartCoroutine, because Unity cannot start a coroutine on an
                // inactive object.
                gameObject.SetActive(true);
                _IsVisible = true;
                StopCoroutine("Fade");
                var theParam = new FadeParams();
                theParam.Duration = 0.7f;
                StartCoroutine("Fade", theParam);
            }
        }

        /// <summary>
        /// Hides this game object
        /// </summary>
        public void Hide(float aDuration = 0.3f)
        {
            if (_IsVisible)
            {
                // Cleared before the fade starts, so Fade targets 0 instead of _Alpha.
                _IsVisible = false;
                StopCoroutine("Fade");
                var theParam = new FadeParams();
                theParam.Duration = aDuration;
                // Deactivation waits until the fade reaches 0; if Show stops this fade first, the
                // callback never runs and the object stays active.
                theParam.Callback = () =>
                {
                    gameObject.SetActive(false);
                };
                StartCoroutine("Fade", theParam);

                HideBackground();
            }
        }

        public void ClearItem()
        {
            if (_Item != null)
            {
                StartCoroutine(DoHideItem(_Item, 0.3f));
            }

            // Cleared even when nothing was shown. A DoShowItem still running for the old item
            // sees the change and stops, and the next ShowItem passes IsItemGood even with the
            // same texts.
            _Item = null;
        }

        public void ShowBackground()
        {
            StartCoroutine(DoTransitionBackground(true, 0.4f));
        }

        public void HideBackground()
        {
            StartCoroutine(DoTransitionBackground(false, 0.4f));
        }

        /// <summary>
        /// Scales the x of Background from its current value to 1 or 0 over time seconds, keeping y
        /// and z. Because it starts from the current scale, a reversal continues from a partial
        /// state: going from 0.5 towards 0 over 0.4 s, an elapsed time of 0.2 gives 0.25.
        /// </summary>
        public IEnumerator DoTransitionBackground(bool aShow, float time)
        {
            float elapsed = 0;
            RectTransform rt = Background.transform as RectTransform;
            float to = aShow ? 1 : 0;
            float from = rt.localScale.x;
            while (elapsed < time)
            {
                float currLerp = Mathf.Lerp(@from, to, elapsed / time);
                rt.localScale = new Vector3(currLerp, rt.localScale.y, rt.localScale.z);
                elapsed += Time.deltaTime;

                yield return new WaitForEndOfFrame();
            }
            // Snaps to the exact end value, since the loop exits once elapsed passes time, without
            // a final lerp at 1.
            rt.localScale = new Vector3(to, rt.localScale.y, rt.localScale.z);
        }

        /// <summary>
        /// Using this overlay with aTemplate will provide more flexibility, e.g. a couple of icons or even a
        /// video thumbnail depending on the information in Feature. The rules are fairly simple: There must be
        /// a Title object and an optional Description object that are used to inject title and description.
        /// </summary>
        /// <param name="aTemplate"></param>
        /// <param name="aTitle"></param>
        /// <param name="aDescription"></param>
        public void ShowItem(GameObject aTemplate, string aTitle, string aDescription, string id, bool aVerticalAlign = false)
        {
            // Activated whether or not the item changes, so ShowItem makes a hidden overlay
            // active; _IsVisible is not changed here.
            gameObject.SetActive(true);

            if (aTemplate != null)
            {
                aTemplate.SetActive(true);
            }

            // Check whether the specified title is new, compared to the current one. If not, there
            // is no need to create the item again.
            if (!IsItemGood(aTemplate, aTitle, aDescription))
            {
                return;
            }

            // Captured before _Item is replaced, to choose the timing. A first item fades in over
            // 1.1 s at once; a replacement fades in over 0.3 s after a 0.2 s delay, while the old
            // one fades out over 0.3 s.
            var theAnotherShown = _Item != null;

            if (theAnotherShown)
            {
                StartCoroutine(DoHideItem(_Item, 0.3f));
            }

            _Item = CreateItem(aTemplate, aTitle, aDescription, id, aVerticalAlign);
            if (_Item != null)
            {
                StartCoroutine(DoShowItem(_Item, theAnotherShown ? 0.3f : 1.1f, theAnotherShown ? 0.2f : 0f));
            }
            else
            {
                // A null item means there was no template and no cached item for the id; the
                // background is collapsed as well.
                HideBackground();
            }
        }

        public void CreateItems(List<FeatureVO> features)
        {
            // Earlier cached instances are destroyed first, so items from a previous feature list
            // are never reused.
            foreach (var ct in _CachedTemplates)
            {
                Destroy(ct.Value);
            }
            _CachedTemplates.Clear();
            features.ForEach(Feature =>
            {
                var go = CreateItem(Feature.UIComponent, Feature.TitleText, Feature.DescriptionText, Feature.Id, true);
                // A repeated Id gets the already-cached object back from CreateItem, so no second
                // instance is made; features whose item failed to build are skipped.
                if (!_CachedTemplates.ContainsKey(Feature.Id) && go!=null)
                {
                    _CachedTemplates.Add(Feature.Id, go);
                    // Named after the Id because DoHideItem looks the item up by name to decide
                    // between keeping and destroying it.
                    go.name = Feature.Id;
                    go.GetComponent<CanvasGroup>().alpha = 0f;
                }
            });


        }

        /// <summary>
        /// Make an assumption and set the initial alpha value to 1
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            _CanvasGroup = GetComponent<CanvasGroup>();
            _CanvasGroup.alpha = 1;
            _IsVisible = true;
        }

        /// <summary>
        /// Returns false only when an item is shown and the template (compared by reference) and
        /// both texts equal the last ones. Otherwise it records the new values as current and
        /// returns true, so calling it has a side effect. The id is not compared.
        /// </summary>
        private bool IsItemGood(GameObject aTemplate, string aTitle, string aDescription)
        {
            if (_Item != null && _CurrentTemplate == aTemplate && _CurrentTitle == aTitle && _CurrentDescription == aDescription)
            {
                return false;
            }
            else
            {
                _CurrentTemplate = aTemplate;
                _CurrentTitle = aTitle;
                _CurrentDescription = aDescription;
                return true;
            }
        }

        /// <summary>
        /// Fades the overlay from its present alpha over param.Duration using SmoothStep, then runs
        /// the optional callback. The target is re-read each frame: 0 when hidden, _Alpha when
        /// visible. Yielding 0 waits one frame.
        /// </summary>
        private IEnumerator Fade(FadeParams param)
        {
            _IsFading = true;

            var theStartAlpha = _CanvasGroup.alpha;
            var theDuration = param.Duration;
            for (var theTime = 0f; theTime < theDuration; theTime += Time.deltaTime)
            {
                _CanvasGroup.alpha = Mathf.SmoothStep(
                    theStartAlpha,
                    _IsVisible ? _Alpha : 0f,
                    Mathf.Clamp01(theTime / theDuration));
                yield return 0;
            }
            // Sets the exact target, since the loop can end with the fraction still below 1.
            _CanvasGroup.alpha = Mathf.SmoothStep(theStartAlpha, _IsVisible ? _Alpha : 0f, 1);

            if (param.Callback != null)
            {
                param.Callback();
            }

            _IsFading = false;
        }

        private IEnumerator DoShowItem(GameObject aItem, float aDuration, float aDelay)
        {
            yield return 0;

            var theCanvasGroup = aItem.GetComponent<CanvasGroup>();
            if (theCanvasGroup != null)
            {
                var theStartAlpha = 0f;
                var theEndAlpha = 1f;
                var theDuration = aDuration;
                var theTime = 0f;

                theCanvasGroup.alpha = theStartAlpha;

                // Both loops also end as soon as _Item points elsewhere, leaving the alpha where
                // it stopped. The hide that was started when this item was replaced then fades
                // from that value.
                while (theTime < aDelay && _Item == aItem)
                {
                    yield return 0;
                    theTime += Time.deltaTime;
                }

                theTime = 0f;
                while (theTime < theDuration && _Item == aItem)
                {
                    theCanvasGroup.alpha = Mathf.SmoothStep(theStartAlpha, theEndAlpha, Mathf.Clamp01(theTime / theDuration));
                    yield return 0;
                    theTime += Time.deltaTime;
                }

                // Skips the final snap to 1 when the item was replaced mid-fade.
                if (_Item != aItem)
                {
                    yield break;
                }

                theCanvasGroup.alpha = Mathf.SmoothStep(theStartAlpha, theEndAlpha, 1);
            }
        }

        /// <summary>
        /// Fades from the present alpha of the item to 0 over aDuration, without checking for later
        /// changes to _Item.
        /// </summary>
        private IEnumerator DoHideItem(GameObject aItem, float aDuration)
        {
            var theCanvasGroup = aItem.GetComponent<CanvasGroup>();
            if (theCanvasGroup != null)
            {
                var theStartAlpha = theCanvasGroup.alpha;
                var theEndAlpha = 0.0f;
                var theDuration = aDuration;
                var theTime = 0f;

                while (theTime < theDuration)
                {
                    theCanvasGroup.alpha = Mathf.SmoothStep(
                        theStartAlpha,
                        theEndAlpha,
                        Mathf.Clamp01(theTime / theDuration));
                    yield return 0;
                    theTime += Time.deltaTime;
                }
                theCanvasGroup.alpha = Mathf.SmoothStep(theStartAlpha, theEndAlpha, 1);
            }
            // Items prebuilt by CreateItems are kept at alpha 0 for reuse; every other item is
            // destroyed.
            if (_CachedTemplates.ContainsKey(aItem.name))
            {
                aItem.GetComponent<CanvasGroup>().alpha = 0f;
            }
            else
            {
                Destroy(aItem);
            }
        }

        /// <summary>
        /// Prebuilt items keyed by feature Id, filled by CreateItems.
        /// </summary>
        private Dictionary<string, GameObject> _CachedTemplates = new Dictionary<string, GameObject>();

        /// <summary>
        /// For a non-empty id already in the cache, returns that item reset to alpha 0, without
        /// applying the given template or texts. Otherwise it instantiates aTemplate under this
        /// transform and fills its Title and Description children. Returns null when there is no
        /// template or instantiation fails.
        /// </summary>
        private GameObject CreateItem(GameObject aTemplate, string aTitle, string aDescription, string id = "", bool aVerticalAlign = false)
        {
            GameObject g;

            if (id != "" && _CachedTemplates.ContainsKey(id))
            {
                g = _CachedTemplates[id];
                g.GetComponent<CanvasGroup>().alpha = 0f;
                return g;
            }

            if (aTemplate == null)
            {
                Debug.LogWarning("No item template specified");
                return null;
            }

            var theInstance = Instantiate(aTemplate);
            g = theInstance;
            if (g == null)
            {
                Debug.LogWarning("Could not instantiate a game object from the specified template.");
                Destroy(theInstance);
                return null;
            }

            // Passing false for worldPositionStays keeps the template's local layout values under
            // the overlay.
            g.transform.SetParent(transform, false);
            var theTitle = GetTextComponent(g, "Title");
            if (theTitle != null)
            {
                theTitle.text = aTitle ?? "";
            }

            var theDescription = GetTextComponent(g, "Description");
            if (theDescription != null)
            {
                theDescription.text = aDescription ?? "";
            }

            // The "Colour" item centres its title when there is no description, and right-aligns
            // it beside a shown description.
            if (id == "Colour")
            {
                if (string.IsNullOrEmpty(aDescription))
                {
                    theDescription.gameObject.SetActive(false);
                    theTitle.alignment = TextAnchor.MiddleCenter;
                }
                else
                {
                    theDescription.gameObject.SetActive(true);
                    theTitle.alignment = TextAnchor.MiddleRight;
                }
            }

            // Starts invisible so that DoShowItem can fade it in from 0.
            g.GetComponent<CanvasGroup>().alpha = 0;

            // Shifts the item vertically by half the height difference of the two texts: a title
            // of 40 and a description of 20 give an anchored y of -10, replacing any y set on the
            // template.
            if (aVerticalAlign && theTitle && theDescription)
            {
                var theOffset = -(theTitle.preferredHeight - theDescription.preferredHeight) / 2;
                var theRect = g.transform as RectTransform;
                theRect.anchoredPosition = new Vector2(theRect.anchoredPosition.x, theOffset);
            }

            return g;
        }

        private Text GetTextComponent(GameObject aGameObject, string aChildName)
        {
            // Transform.Find with a plain name searches only direct children, so Title and
            // Description must sit directly under the template root.
            var theTransform = aGameObject.transform.Find(aChildName);

            return theTransform != null ? theTransform.GetComponent<Text>() : null;
        }

        /// <summary>
        /// Argument for Fade; Callback is optional and runs only if the fade finishes.
        /// </summary>
        private struct FadeParams
        {
            public float Duration;
            public System.Action Callback;
        }
    }
}
