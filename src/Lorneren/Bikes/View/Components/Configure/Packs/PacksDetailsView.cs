/*
 * Shows one pack: its price, its accessories as clickable rows built from a template, and a button
 * that adds or removes the whole pack. Showing and hiding also fade the vertical line, the price
 * and the button through FadeDetails coroutines, and when showing each of them has its own start
 * delay. UpdateData rebuilds the rows and the button state, and scrolling is turned on only when
 * the rows overflow the viewport.
 */
using System.Collections;
using System.Collections.Generic;
using Lorneren.Bikes.Model;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Lorneren.Bikes.View.Components.Configure.Packs
{
    public class PacksDetailsView : ConfigureSceneView
    {
        /// <summary>
        /// The pack last passed to UpdateData; until then it is null and the add button does
        /// nothing.
        /// </summary>
        private ConfigureItem _Pack;

        public Button AddButton;
        public GameObject Button;
        public GameObject VerticalLine;
        public GameObject Price;

        public GameObject Template;
        public Transform ParentTransform;
        public ScrollRect scroll;
        public GameObject Content;

        public System.Action<string> AddItem;
        public System.Action<string> RemoveItem;

        /// <summary>
        /// Seconds before each element starts its 0.4 second fade-in; ignored when the show is
        /// immediate.
        /// </summary>
        public float DelayLine = 1f;
        public float DelayPrice = 1f;
        public float DelayButton = 1f;
                
        public override GameObject GetContent()
        {
            return Content;
        }

        public override void Show(float aDuration = 0.3f, float aStartDelay = 0)
        {
            // Unlike the base class, the content position is reset only when the view was hidden.
            if (!_Visible)
            {
                base.Show(aDuration, aStartDelay);

                // Stopping by name ends every running FadeDetails, so a fade-out that is still
                // running cannot fight the new fade-in.
                StopCoroutine("FadeDetails");

                bool theImmediately = Mathf.Approximately(aDuration, 0);
                StartCoroutine("FadeDetails", new FadeParams() { Item = VerticalLine, Duration = theImmediately ? 0 : 0.4f, StartDelay = theImmediately ? 0 : DelayLine, Ease = Alsanex.UnityLib.Animation.EaseUtils.GetEaseByString("quadIn"), EndAlpha = 1 });
                StartCoroutine("FadeDetails", new FadeParams() { Item = Price, Duration = theImmediately ? 0 : 0.4f, StartDelay = theImmediately ? 0 : DelayPrice, Ease = Alsanex.UnityLib.Animation.EaseUtils.GetEaseByString("quadIn"), EndAlpha = 1 });
                StartCoroutine("FadeDetails", new FadeParams() { Item = Button, Duration = theImmediately ? 0 : 0.4f, StartDelay = theImmediately ? 0 : DelayButton, Ease = Alsanex.UnityLib.Animation.EaseUtils.GetEaseByString("quadIn"), EndAlpha = 1 });

                StartCoroutine(EnableScrolling());
            }
        }

        public override void Hide(float aDuration = 0.3f, float aEndDelay = 0)
        {
            if (_Visible)
            {
                StopCoroutine("FadeDetails");
                // Fade-outs take 0.4 seconds with no start delay, or zero for an immediate hide.
                float theTime = Mathf.Approximately(aDuration, 0) ? 0 : 0.4f;
                StartCoroutine("FadeDetails", new FadeParams() { Item = VerticalLine, Duration = theTime, Ease = Alsanex.UnityLib.Animation.EaseUtils.GetEaseByString("quadOut"), EndAlpha = 0 });
                StartCoroutine("FadeDetails", new FadeParams() { Item = Price, Duration = theTime, Ease = Alsanex.UnityLib.Animation.EaseUtils.GetEaseByString("quadOut"), EndAlpha = 0 });
                StartCoroutine("FadeDetails", new FadeParams() { Item = Button, Duration = theTime, Ease = Alsanex.UnityLib.Animation.EaseUtils.GetEaseByString("quadOut"), EndAlpha = 0 });
                
                base.Hide(aDuration, aEndDelay);
            }
        }

        public void UpdateData(ConfigureItem aPack, List<ConfigureItem> aChildren)
        {
            _Pack = aPack;

            // On later calls the previous rows are destroyed; the first call only creates the
            // list.
            if (_List != null)
            {
                Destroy();
            }
            else
            {
                _List = new List<GameObject>();
            }

            aChildren.ForEach(CreateItem);

            UpdateTweenList();

            Price.GetComponent<Text>().text = _Pack.Price;

            // When IsOption is true, the first Image found is enabled and used as the button's
            // target, otherwise the second; the button needs at least two Images among itself and
            // its children.
            var theImages = AddButton.gameObject.GetComponentsInChildren<Image>(true);
            AddButton.targetGraphic = theImages[_Pack.IsOption ? 0 : 1];
            theImages[1].enabled = !_Pack.IsOption;
            theImages[0].enabled = _Pack.IsOption;

            // The label uses the remove text for a pack with IsOption set and the add text
            // otherwise, in upper case.
            var theTitle = _Pack.IsOption
                ? LanguageUtilities.GetText("APP_CONFIGURATION_REMOVE", "N/A")
                : LanguageUtilities.GetText("APP_CONFIGURATION_ADD", "N/A");
            AddButton.gameObject.GetComponentInChildren<Text>(true).text = theTitle.ToUpper();

            // A coroutine can only start on an active object, so a hidden view gets its scroll
            // check when Show runs.
            if (isActiveAndEnabled)
            {
                StartCoroutine(EnableScrolling());
            }
        }

        protected override void Start()
        {
            base.Start();
            AddButton.onClick.AddListener(HandleAddButtonClick);
        }

        private void CreateItem(ConfigureItem aItem)
        {
            var theGameObject = Instantiate(Template, Vector3.zero, default(Quaternion));
            theGameObject.transform.SetParent(ParentTransform);
            theGameObject.SetActive(true);
            theGameObject.transform.localScale = Vector2.one;
            theGameObject.transform.Find("Title").gameObject.GetComponent<Text>().text = aItem.Title;

            // Each row passes its accessory ID through HandleItemClick to OnItemClick.
            theGameObject.GetComponentInChildren<Button>(true).onClick.AddListener(() => HandleItemClick(aItem.ID));
            // Rows added while the view is hidden start transparent, matching the hidden state.
            theGameObject.GetComponent<CanvasGroup>().alpha = _Visible ? 1 : 0;
            _List.Add(theGameObject);
        }

        private struct FadeParams
        {
            public GameObject Item;
            public float Duration;
            public float EndAlpha;
            public float StartDelay;
            public System.Func<float, float> Ease;
        }

        /// <summary>
        /// Fades one element's CanvasGroup from its current alpha to EndAlpha. A timed fade first
        /// waits one frame and then StartDelay seconds, and each frame it applies SmoothStep to the
        /// eased ratio; for example, 0.2 seconds into a 0.4 second fade, 0.5 is passed to Ease. The
        /// alpha is set to EndAlpha at the end, so a zero duration jumps straight there.
        /// </summary>
        private IEnumerator FadeDetails(FadeParams aParams)
        {
            CanvasGroup theCanvasGroup = aParams.Item.GetComponent<CanvasGroup>();

            float theStartAlpha = theCanvasGroup != null ? theCanvasGroup.alpha : 0;
            float theEndAlpha = aParams.EndAlpha;
            float theDuration = aParams.Duration;

            if (theDuration > 0)
            {
                yield return null;
            }

            if (aParams.StartDelay > 0)
            {
                yield return new WaitForSeconds(aParams.StartDelay);
            }

            for (float theTime = 0; theTime < theDuration; theTime += Time.deltaTime)
            {
                if (theCanvasGroup != null)
                {
                    theCanvasGroup.alpha = Mathf.SmoothStep(theStartAlpha, theEndAlpha, aParams.Ease(theTime / theDuration));
                }

                yield return null;
            }

            if (theCanvasGroup != null)
            {
                theCanvasGroup.alpha = theEndAlpha;
            }
        }

        /// <summary>
        /// The heights are compared on the next frame, after the layout pass has sized the new
        /// rows; scrolling is enabled only when the content is taller than the viewport.
        /// </summary>
        private IEnumerator EnableScrolling()
        {
            yield return null;
            scroll.enabled = scroll.viewport.rect.height < scroll.content.rect.height;
        }

        /// <summary>
        /// A pack with IsOption set raises RemoveItem, and any other pack raises AddItem, both with
        /// the pack ID.
        /// </summary>
        private void HandleAddButtonClick()
        {
            if (_Pack != null)
            {
                if (_Pack.IsOption)
                {
                    if (RemoveItem != null)
                    {
                        RemoveItem(_Pack.ID);
                    }
                }
                else if (AddItem != null)
                {
                    AddItem(_Pack.ID);
                }
            }
        }
    }
}
