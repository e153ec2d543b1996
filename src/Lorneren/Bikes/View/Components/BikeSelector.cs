/*
 * Builds a vertical list of variant rows, one for each active BikeSelectionVO, and reports taps by
 * variant name through OnClick. CreateVariants clones Template for each active entry and registers
 * each clone with the attached ListTween, which fades the rows in Show and out in Hide. It also
 * turns on the bottom line of the last row. UpdateData compares new data with the list stored by
 * IsVariantsChanged, then either rebuilds the rows or only refreshes labels and prices. Finishing
 * a hide destroys the rows and forgets the stored data, so the next UpdateData with any variants
 * rebuilds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Alsanex.UnityLib.Input;
using Alsanex.UnityLib.UI;
using UnityEngine;
using UnityEngine.UI;
using Lorneren.Bikes.Model;
using Lorneren.Bikes.View.Components.Animation;

namespace Lorneren.Bikes.View.Components
{
    /// <summary>
    /// Data for one row; Name identifies the row and is the value OnClick receives, and inactive
    /// entries get no row.
    /// </summary>
    public class BikeSelectionVO
    {
        public string Name;
        public string Label;
        public string Price;
        public bool IsActive;

        public BikeSelectionVO(string aName, string aLabel, string aPrice, bool aIsActive)
        {
            Name = aName;
            Label = aLabel;
            Price = aPrice;
            IsActive = aIsActive;
        }
    }

    public class BikeSelector : BaseFadeTransitionBehavior
    {
        /// <summary>
        /// Rows currently built; each row's GameObject name is its variant Name.
        /// </summary>
        public List<BikeSelectorViewItem> Items = new List<BikeSelectorViewItem>();

        public BikeSelectorViewItem Template;
        public OnButtonClickType OnClick;

        /// <summary>
        /// Last list passed to IsVariantsChanged; it is the baseline for spotting added, removed or
        /// toggled variants.
        /// </summary>
        private List<BikeSelectionVO> _CurrentData = new List<BikeSelectionVO>();

        private string _ActiveButton;
        /// <summary>
        /// Setting it re-applies the selection to existing rows only; rows built later stay
        /// unselected until it is set again.
        /// </summary>
        public string ActiveButton
        {
            get
            {
                return _ActiveButton;
            }
            set
            {
                _ActiveButton = value;
                UpdateSelected();
            }
        }

        // Required for non button interaction eg right hand side main menu press
        public bool IsVisible
        {
            get
            {
                return _IsVisible;
            }
        }

        /// <summary>
        /// Does nothing when already visible. Otherwise it activates the object, moves it clear of
        /// any notch, and fades the rows in after aStartDelay.
        /// </summary>
        public override void Show(float aDuration = 0.3f, float aStartDelay = 0)
        {
            if (!_IsVisible)
            {
                _IsVisible = true;
                gameObject.SetActive(true);
                CheckScreenNotch();
                StopCoroutine(AnimateIn(aStartDelay));
                StartCoroutine(AnimateIn(aStartDelay));
            }
        }

        // Move the options when a device notch exists eg iPhone X
        private void CheckScreenNotch()
        {
            // Left offset is 40 units normally and 75 on devices with a screen notch.
            float xOffset = 40.0f;

            if (DeviceUtilities.HasScreenNotch())
            {
                xOffset = 75.0f;
            }

            RectTransform theRect = transform as RectTransform;
            theRect.anchoredPosition = new Vector2(xOffset, theRect.anchoredPosition.y);
        }

        /// <summary>
        /// Checking visibility after the wait skips the fade-in if Hide ran during the delay.
        /// </summary>
        private IEnumerator AnimateIn(float delay)
        {
            yield return new WaitForSeconds(delay);

            ListTween theDelayTween = GetComponent<ListTween>();
            if (theDelayTween != null && _IsVisible)
            {
                theDelayTween.FadeIn(false);
            }
        }

        /// <summary>
        /// Only acts while visible. It fades the rows out when a ListTween is attached and
        /// otherwise finishes at once; both paths end in OnHideComplete.
        /// </summary>
        public override void Hide(float aDuration = 0.3f, float aEndDelay = 0)
        {
            if (_IsVisible)
            {
                _IsVisible = false;

                StopCoroutine(AnimateIn(aEndDelay));

                ListTween theDelayTween = GetComponent<ListTween>();
                if (theDelayTween != null)
                {
                    theDelayTween.FadeOut(() =>
                    {
                        OnHideComplete();
                    }, false);
                }
                else
                {
                    OnHideComplete();
                }
            }
        }

        /// <summary>
        /// Exactly the row whose name equals _ActiveButton is shown selected; a null or unknown
        /// name deselects every row.
        /// </summary>
        protected void UpdateSelected()
        {
            foreach (BikeSelectorViewItem item in Items)
            {
                item.SetSelectState((item.name == _ActiveButton) ? true : false);
            }
        }

        /// <summary>
        /// Removes listeners from every row, disposes and destroys it, and empties the ListTween's
        /// list so that list no longer holds the rows. A ListTween component must be attached.
        /// </summary>
        public void Dispose()
        {
            ListTween theDelayTween = GetComponent<ListTween>();

            foreach (BikeSelectorViewItem theItem in Items)
            {
                theItem.Button.onClick.RemoveAllListeners();
                theItem.Dispose();
                DestroyImmediate(theItem.gameObject);
            };

            Items.Clear();
            theDelayTween._List.Clear();
        }

        /// <summary>
        /// A null list leaves the rows untouched, while an empty list only clears them. Each active
        /// entry becomes a row named after it, shown at once, and added to both the ListTween and
        /// Items.
        /// </summary>
        public void CreateVariants(List<BikeSelectionVO> aVariantData)
        {
            if (aVariantData == null)
            {
                return;
            }

            Dispose();
            ListTween theDelayTween = GetComponent<ListTween>();

            if (aVariantData.Count < 1)
            {
                return;
            }

            foreach (BikeSelectionVO theVO in aVariantData)
            {
                if (theVO.IsActive)
                {
                    BikeSelectorViewItem theTemplate = Instantiate(Template, transform);

                    // Setup name
                    theTemplate.name = theVO.Name;

                    // Show immediately. Do not use show call
                    theTemplate.gameObject.SetActive(true);

                    // Hide bottom line
                    theTemplate.BottomLine.SetActive(false);

                    // A C# foreach gives each iteration its own theVO, so each row's listener
                    // reports its own name.
                    theTemplate.Button.onClick.AddListener(() =>
                    {
                        HandleButtonClick(theVO.Name);
                    });

                    theTemplate.Populate(theVO.Label, theVO.Price);

                    theDelayTween._List.Add(theTemplate.gameObject);
                    Items.Add(theTemplate);
                }
            }

            //bottom line
            if (Items.Count > 0)
            {
                // Only the last row shows its bottom line; every row had it switched off when
                // created.
                Items[Items.Count - 1].BottomLine.SetActive(true);
            }

        }

        public void UpdateData(List<BikeSelectionVO> aVariantData)
        {
            if (aVariantData == null)
            {
                return;
            }

            // Rows are rebuilt only when a variant is new, removed or its active flag changed;
            // otherwise label and price are updated in place.
            if (IsVariantsChanged(aVariantData))
            {
                CreateVariants(aVariantData);
            }
            else
            {
                foreach (BikeSelectionVO theVO in aVariantData)
                {
                    foreach (BikeSelectorViewItem theItem in Items)
                    {
                        // Rows are matched by GameObject name, which CreateVariants set from Name.
                        if (theVO.Name == theItem.name)
                        {
                            theItem.Populate(theVO.Label, theVO.Price);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true if any incoming variant is absent from the stored list by name and active
        /// flag, or if the number of variants differs, and stores the incoming list for next time.
        /// </summary>
        protected bool IsVariantsChanged(List<BikeSelectionVO> aVariantData)
        {
            bool theResult = false;
            List<BikeSelectionVO> theCurrentData = new List<BikeSelectionVO>();

            foreach (BikeSelectionVO theNewData in aVariantData)
            {
                bool theVariantFound = false;

                foreach (BikeSelectionVO theCurrent in _CurrentData)
                {
                    // A variant counts as found only if both name and active flag match; for
                    // example, toggling IsActive on an existing name forces a rebuild.
                    if (theNewData.Name == theCurrent.Name &&
                        theNewData.IsActive == theCurrent.IsActive)
                    {
                        theVariantFound = true;
                    }
                }

                if (!theVariantFound)
                {
                    theResult = true;
                }

                theCurrentData.Add(theNewData);
            }

            // Catches removals, which the loop above cannot see; for example, old [a,b,c] and new
            // [a,b] finds both entries but the counts differ.
            if (theCurrentData.Count != _CurrentData.Count)
            {
                theResult = true;
            }

            // The incoming list becomes the baseline, so each result compares only with the
            // previous call.
            _CurrentData = theCurrentData;

            return theResult;
        }

        /// <summary>
        /// Called from each row's listener with that row's variant name.
        /// </summary>
        protected void HandleButtonClick(string aName)
        {
            InputController.Instance.SetMouseUsedByUnityGUI();
            if (OnClick != null)
            {
                OnClick(aName);
            }
        }

        /// <summary>
        /// After the fade-out, the rows are destroyed and the stored data is cleared, so a later
        /// UpdateData always rebuilds.
        /// </summary>
        protected override void OnHideComplete()
        {
            base.OnHideComplete();
            Dispose();
            _CurrentData.Clear();
        }
    }
}
