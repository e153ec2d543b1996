/*
 * Drives one expandable row of the configure list. The row shows an item's title, price and
 * description and switches between a 90-unit collapsed height and an expanded height sized to the
 * measured description. It reports clicks to the owning list through two delegates. Expanding runs
 * ExpandItem to resize and then FadeDetails to fade in; collapsing fades out first and then
 * shrinks, while RotateIcon turns the plus icon by -45 degrees. _IsAnimating is set when a
 * transition starts and cleared when ExpandItem finishes, and SetExpanded drops requests while it
 * is set. Coroutines are started by name so they can be stopped by the same string.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Lorneren.Bikes.Model;
using Alsanex.UnityLib.Animation;

namespace Lorneren.Bikes.View.Components.Configure
{
    public class ConfigureListViewItem : UIBehaviour
    {
        public Text Label;
        public Text Description;
        public Text Price;
        public Button AddButton;
        public Image PlusIcon;

        public GameObject DetailsContainer;

        public delegate void HandleExpandState(bool aIsExpanded, string aID);
        public HandleExpandState OnHandleExpandState;

        public delegate void HandleAddToCart(string aID, bool aAdd);
        public HandleAddToCart OnHandleAddToCart;

        public string ID { get { return _Data.ID; } }

        protected ConfigureItem _Data;

        protected LayoutElement _Layout;

        /// <summary>
        /// A value of 0 means the description has not been measured yet. Populate resets it, so the
        /// next expansion measures the new text.
        /// </summary>
        protected float _DescriptionHeight = 0f;
        /// <summary>
        /// The collapsed row is 90 units tall. An expanded row is 90 plus the description height
        /// plus the 140 margin in _DetailsMargin.
        /// </summary>
        protected float _CollapsedSize = 90f;
        protected float _MaxExpandSize = 250f;
        protected float _DetailsMargin = 140f;

        protected bool _IsExpanded = false;
        protected bool _IsAnimating = false;
        protected bool _IsOption = false;

        protected string _AddLabel;
        protected string _RemoveLabel;

        public void Populate(ConfigureItem aData)
        {
            _Data = aData;

            Label.text = _Data.Title;
            Description.text = _Data.Description;
            Price.text = _Data.Price;

            _DescriptionHeight = 0f;

            var aCanvasGroup = transform.GetComponent<CanvasGroup>();
            // The row starts fully transparent. This requires a CanvasGroup on the same object.
            aCanvasGroup.alpha = 0f;

            _Layout = GetComponent<LayoutElement>();
            // preferredHeight sets the row's size in the parent layout, and ExpandItem later
            // animates it from this collapsed value.
            if(_Layout)
                _Layout.preferredHeight = _CollapsedSize;

            _AddLabel = LanguageUtilities.GetText("APP_CONFIGURATION_ADD", "N/A");
            _RemoveLabel = LanguageUtilities.GetText("APP_CONFIGURATION_REMOVE", "N/A");

            DetailsContainer.SetActive(false);

            var aButton = GetComponent<Button>();
            // Clearing listeners before adding keeps a re-populated row from stacking handlers.
            // The row's own Button toggles expansion, and AddButton raises the add/remove event.
            aButton.onClick.RemoveAllListeners();
            aButton.onClick.AddListener(() =>
            {
                ToggleExpand();
            });

            AddButton.onClick.RemoveAllListeners();
            AddButton.onClick.AddListener(() =>
            {
                HandleAddToCartClick();
            });

            // Forcing applies colours and button text even when IsOption equals the starting
            // _IsOption of false.
            SetOption(_Data.IsOption, true);
        }

        public void SetExpanded(bool aExpanded)
        {
            // Requests that match the current state or arrive mid-transition are dropped.
            // ToggleExpand still reports _IsExpanded afterward, so the list sees the state that
            // actually holds.
            if(aExpanded != _IsExpanded && !_IsAnimating)
            {
                _IsExpanded = aExpanded;

                _IsAnimating = true;

                SetIconState(aExpanded);

                if(!_IsExpanded)
                {
                    DoFadeDetails(false);
                }
                else
                {
                    DoExpand(true);
                }
            }
        }

        public void IsLastItem(bool aIsLastItem)
        {
            if(!aIsLastItem)
                return;

            // Only the last row gets here. It finds the child named Line and hides it.
            var aLine = transform.Find("Line");
            aLine.gameObject.SetActive(!aIsLastItem);
        }

        public void Dispose()
        {
            StopCoroutine("ExpandItem");
            StopCoroutine("FadeDetails");
        }

        #region Helpers

        public void SetOption(bool aIsOption, bool aForce = false)
        {
            if(_IsOption != aIsOption || aForce)
            {
                _IsOption = aIsOption;

                // An option is drawn at half alpha, with a fixed dark RGB on the label and the
                // icon's own RGB kept. Its button text shows the remove label, and non-options
                // show the add label.
                Label.color = new Color(23f/255f, 20f/255f, 20f/255f, _IsOption ? 0.5f : 1f);
                PlusIcon.color = new Color(PlusIcon.color.r, PlusIcon.color.g, PlusIcon.color.b, aIsOption ? 0.5f : 1f);

                var aButtonText = AddButton.transform.GetComponentInChildren<Text>(true);
                if(aButtonText)
                {
                    aButtonText.text = _IsOption ? _RemoveLabel.ToUpper() : _AddLabel.ToUpper(); 
                }
               
            }
        }

        #endregion

        protected void ToggleExpand()
        {
            // The state is flipped first and then reported. The reported value stays unchanged if
            // an animation was still running.
            SetExpanded(!_IsExpanded);

            if(OnHandleExpandState != null)
                OnHandleExpandState(_IsExpanded, ID);
        }

        protected void HandleAddToCartClick()
        {
            // Passes true to add when the item is not an option yet, and false to remove it.
            if(OnHandleAddToCart != null)
                OnHandleAddToCart(ID, !_IsOption);
        }

        #region Coroutines

        protected void SetIconState(bool aExpanded)
        {
            StopCoroutine("RotateIcon");
            StartCoroutine("RotateIcon", aExpanded);
        }

        protected void SetDetailsState(bool aExpanded)
        {
            // Expanding starts the fade-in and activates the container. Collapsing only
            // deactivates it, because FadeDetails has already faded it out.
            if(aExpanded)
                DoFadeDetails(aExpanded);

            DetailsContainer.SetActive(aExpanded);
        }

        protected void DoExpand(bool aExpanded)
        {
            StopCoroutine("ExpandItem");
            StartCoroutine("ExpandItem", aExpanded);
        }

        protected void DoFadeDetails(bool aExpanded)
        {
            StopCoroutine("FadeDetails");
            StartCoroutine("FadeDetails", aExpanded);
        }

        protected IEnumerator RotateIcon(bool aExpand)
        {
            var aDuration = 0.2f;
            var aTime = 0f;

            var aStart = aExpand ? 0f : 1f;
            var aTarget = aExpand ? 1f : 0f;

            var aIconContainer = PlusIcon.gameObject.transform;
            var aRotationAngle = -45f;

            // Collapsing waits 0.2 s, the length of the details fade-out, before rotating back.
            // Expanding rotates at once.
            yield return new WaitForSeconds(aExpand ? 0f : 0.2f);

            while(aTime < aDuration)
            {
                float t = aTime / aDuration;
                // The quadOut-eased fraction is smoothed between 0 and 1 and scaled to a 0 to -45
                // degree world Z rotation. The final angle is pinned after the loop.
                float T = Mathf.SmoothStep(aStart, aTarget, Alsanex.UnityLib.Animation.Easing.quadOut(t)) * aRotationAngle;

                aIconContainer.rotation = Quaternion.Euler(0, 0, T);

                yield return 0;
                aTime += Time.deltaTime;
            }

            aIconContainer.rotation = Quaternion.Euler(0, 0, aTarget * aRotationAngle);
        }

        /// <summary>
        /// Perform 'fade in'/'fade out' of this item's details
        /// </summary>
        /// <returns>The details.</returns>
        /// <param name="aExpand">If set to <c>true</c> a expand.</param>
        protected IEnumerator FadeDetails(bool aExpand)
        {
            var aDuration = 0.2f;
            var aTime = 0f;

            var aStart = aExpand ? 0f : 1f;
            var aTarget = aExpand ? 1f : 0f;

            var aCanvasGroup = DetailsContainer.GetComponent<CanvasGroup>();
            // The alpha snaps to the start value, so a fade that restarts after StopCoroutine
            // begins cleanly from 0 or 1.
            aCanvasGroup.alpha = aStart; 

            while(aTime < aDuration)
            {
                float t = aTime / aDuration;
                float T = Mathf.SmoothStep(aStart, aTarget, Alsanex.UnityLib.Animation.Easing.quadOut(t));

                aCanvasGroup.alpha = T;

                yield return 0;
                aTime += Time.deltaTime;
            }

            aCanvasGroup.alpha = aTarget;

            yield return new WaitForEndOfFrame();

            // After fading out, the container is deactivated and the row shrinks. After fading in,
            // the expand sequence is done.
            if(!aExpand)
            {
                SetDetailsState(false);
                DoExpand(false);
            }
            else
            {
                _IsAnimating = false;
            }
        }

        /// <summary>
        /// Expand the size of details container element within a configure list view item.
        /// </summary>
        /// <returns>The size.</returns>
        /// <param name="aExpand">If set to <c>true</c> a expand.</param>
        protected IEnumerator ExpandItem(bool aExpand)
        {
            // The first expansion after Populate activates the details invisibly and waits for the
            // end of the frame, so layout gives the Description its real height, rounded up. Later
            // expansions reuse the cached value.
            if(aExpand && _DescriptionHeight == 0)
            {
                var aCanvasGroup = DetailsContainer.GetComponent<CanvasGroup>();
                aCanvasGroup.alpha = 0f;
                DetailsContainer.SetActive(true);

                yield return new WaitForEndOfFrame();

                var aRect = Description.rectTransform.rect.height;
                _DescriptionHeight = Mathf.Ceil(aRect);

            }

            // For example, a description 57.3 tall becomes 58, giving 58 + 140 = 198. The row's
            // preferredHeight then heads from 90 toward 288, and back toward 90 on collapse.
            var aTargetContainerHeight = _DescriptionHeight + _DetailsMargin;

            var aDuration = 0.2f;
            var aTime = 0f;

            var aStart = aExpand ? 0f : 1f;
            var aTarget = aExpand ? 1f : 0f;

            while(aTime < aDuration)
            {
                float t = aTime / aDuration;
                float T = Mathf.SmoothStep(aStart, aTarget, Alsanex.UnityLib.Animation.Easing.quadOut(t));

                var aLayoutHeight = _CollapsedSize + (T * aTargetContainerHeight); 
                _Layout.preferredHeight = aLayoutHeight;

                yield return 0;
                aTime += Time.deltaTime;
            }

            if(aExpand)
            {
                var aRectTransform = DetailsContainer.transform as RectTransform;
                // The DetailsContainer height is set to the same extra height that the row grew
                // by.
                aRectTransform.sizeDelta = new Vector2(aRectTransform.sizeDelta.x, aTargetContainerHeight);
            }

            yield return new WaitForEndOfFrame();

            _IsAnimating = false;

            if(aExpand)
                SetDetailsState(aExpand);
            else
                _IsAnimating = false;
        }

        #endregion
    }
}
