/*
 * Builds a list of filter buttons in a GridView from MenuItems, keeps track of which values are
 * toggled on, and reports each click through OnFilterSelect. Populate creates one button per item,
 * fills the grid, and then re-applies the items marked Selected, because selection is found by
 * item name among the grid's items. A click toggles the value first and then notifies, so the
 * callback sees SelectedItems already updated. Showing and hiding use the same horizontal slide as
 * the accessory details panel, with an animated slide-out that ends in Hide(0f, 0f).
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using Alsanex.UnityLib.UI;
using Alsanex.UnityLib.Animation;

namespace Lorneren.Bikes.View.Components
{
    public class AccessoryCatalogueFilterListView : BaseFadeTransitionBehavior
    {
        public GridView GridView;
        public Text HeaderText;
        public Button BackButton;

        public GridViewItem FilterCategoryTemplate;
        public GridViewItem FilterBikeItemTemplate;
        public GridViewItem FilterCategoryItemTemplate;

        public delegate void OnFilterSelected(string aValue, string aType);
        public OnFilterSelected OnFilterSelect;

        /// <summary>
        /// Must be filled by the caller before Populate; a null list makes Populate do nothing.
        /// </summary>
        public List<FilterItem> MenuItems = new List<FilterItem>();
        /// <summary>
        /// Values now toggled on; reset by every Populate, so selection survives only through
        /// FilterItem.Selected.
        /// </summary>
        public List<string> SelectedItems = new List<string>();

        protected bool _isAnimating;
        /// <summary>
        /// Populate overwrites this for each item, so it ends as the Type of the last item in
        /// MenuItems.
        /// </summary>
        public string FilterType;

        public void Dispose()
        {
            GridView.Dispose();
            gameObject.SetActive(false);
            _IsVisible = false;
        }

        public void Populate()
        {
            if (MenuItems == null || GridView == null)
            {
                return;
            }

            List<GridViewItem> theItems = new List<GridViewItem>();
            SelectedItems = new List<string>();

            // Preselected values are collected and applied only after GridView.Populate, since
            // ValidateSelectedItem looks items up through GridView.GetItems.
            List<string> theOldItems = new List<string>();

            foreach (FilterItem theFilterItem in MenuItems)
            {
                // Items without their own Template fall back to FilterBikeItemTemplate.
                GameObject theItemObject = GameObject.Instantiate((theFilterItem.Template != null ? theFilterItem.Template : FilterBikeItemTemplate).gameObject, GridView.transform);
                //Apply correct names
                theItemObject.name = theFilterItem.Value;
                //Get and set callback
                Button theButton = theItemObject.GetComponent<Button>();
                if (theButton)
                {
                    // Any runtime listeners are cleared first, so one click calls HandleClick
                    // once.
                    theButton.onClick.RemoveAllListeners();
                    // The lambda captures this item, so each button reports its own Value and
                    // Type.
                    theButton.onClick.AddListener( delegate { HandleClick(theFilterItem.Value, theFilterItem.Type); } );
                }
                if (theFilterItem.Selected)
                {
                    theOldItems.Add(theFilterItem.Value);
                }
                // Each template must have a direct child named "Text" with a Text component;
                // labels are shown in upper case.
                theItemObject.transform.Find("Text").GetComponent<Text>().text = theFilterItem.Label.ToUpper();
                GridViewItem theViewItem = theItemObject.GetComponent<GridViewItem>();
                // The name was set to Value above, and that name is what ValidateSelectedItem
                // matches against.
                theViewItem.Hide(0, 0);
                theItems.Add(theViewItem);

                FilterType = theFilterItem.Type;
            }
            GridView.autoResizeGrid = true;
            GridView.Populate(theItems);

            foreach (string theAttribute in theOldItems)
            {
                // SelectedItems was just emptied, so each call adds the value and turns its Select
                // marker on; a value listed twice would be toggled back off.
                ValidateSelectedItem(theAttribute);
            }
        }

        public override void Show(float aDuration = 0.2f, float aStartDelay = 0)
        {
            _FadeEnabled = false;
            base.Show(aDuration, aStartDelay);
            // A zero duration still goes through DoSlide, but without animation, and puts the
            // panel straight at x = 0.
            if (aDuration > 0)
            {
                StartSlide(true);
            }
            else
            {
                StartSlide(true, false);
            }

        }

        public override void Hide(float aDuration = 0.2f, float aEndDelay = 0)
        {
            // Unlike the details panel, this checks _IsVisible rather than whether the object is
            // active.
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
                base.Hide(aDuration, aEndDelay);
            }
        }

        protected void HandleClick(string aValue, string aType)
        {
            // The toggle comes before the callback, so listeners see the new selection state.
            ValidateSelectedItem(aValue);
            if (OnFilterSelect != null)
            {
                OnFilterSelect(aValue, aType);
            }
        }

        protected void StartSlide(bool aSlideIn, bool aAnimate = true)
        {
            StopCoroutine("DoSlide");
            StartCoroutine("DoSlide", new SlideOptions(aSlideIn, aAnimate));
        }

        /// <summary>
        /// Works as a toggle: with SelectedItems empty, "A" is added and its Select child turned
        /// on; a second call with "A" removes it and turns the child off. Every grid item named
        /// aVal is updated.
        /// </summary>
        protected void ValidateSelectedItem(string aVal)
        {
            bool theHasValue = false;
             if (!SelectedItems.Contains(aVal))
            {
                SelectedItems.Add(aVal);
                theHasValue = true;
           }
            else
            {
                SelectedItems.Remove(aVal);
            }

            foreach (GridViewItem theItem in GridView.GetItems())
            {
                if (theItem.name == aVal)
                {
                    Transform theSelect = theItem.gameObject.transform.Find("Select");
                    // The Select child is optional; items without one only change SelectedItems.
                    if (theSelect) theSelect.gameObject.SetActive(theHasValue);
                }
            }

        }

        /// <summary>
        /// The same slide as the details panel: a 0.1 s wait, then 0.3 s of eased motion between 0
        /// and one screen width in canvas units.
        /// </summary>
        protected IEnumerator DoSlide(SlideOptions aOptions)
        {
            _isAnimating = true;
            RectTransform rt = transform as RectTransform;
            float theScale = UICanvasScaler.GetUIScale();
            float theScreenWidth = (float)Screen.width / theScale;
            if (aOptions.Animate)
            {
                float theDuration = 0.3f;
                float theStartValue = aOptions.SlideIn ? 1f : 0f;
                float theTarget = aOptions.SlideIn ? 0f : 1f;

                float theTime = 0;

                rt.anchoredPosition = new Vector2(aOptions.SlideIn ? theScreenWidth : 0f, rt.anchoredPosition.y);

                yield return new WaitForSeconds(0.1f);

                while (theTime < theDuration)
                {
                    float percent = Mathf.SmoothStep(theStartValue, theTarget, Easing.quadOut(theTime / theDuration));
                    rt.anchoredPosition = new Vector2(theScreenWidth * percent, rt.anchoredPosition.y);

                    yield return 0;

                    theTime += Time.deltaTime;
                }
            }
            rt.anchoredPosition = new Vector2(aOptions.SlideIn ? 0f : theScreenWidth, rt.anchoredPosition.y);
            _isAnimating = false;
            if (!aOptions.SlideIn)
            {
                // Once the slide-out is over, the zero-duration Hide reaches base.Hide.
                Hide(0f, 0f);
            }
        }
        
        /// <summary>
        /// Value is both the button's name and the value that is reported; Label is displayed;
        /// Selected preselects the item on Populate; a null Template means the bike item template.
        /// </summary>
        public class FilterItem
        {
            public string Value;
            public string Label;
            public string Type;
            public bool Selected;

            public GridViewItem Template;
        }

        /// <summary>
        /// Carries both flags through the single argument that the string form of StartCoroutine
        /// allows.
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
