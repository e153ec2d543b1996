/*
 * Shows a grid of bike cards that slides in from the right edge of the screen, switches between a
 * single-bike and a multi-bike card template, and opens an options popup for each bike. Populate
 * builds one card per MenuItems entry and names each card and its buttons after the bike ID, so
 * HandleButtonClick can recover the ID from the clicked button's name. Tapping a downloaded bike
 * reports SELECT through OnBikeSelect, while tapping a bike that is not downloaded opens its
 * popup; the popup's buttons are reported as BikeOption values for the remembered _selectedBikeId.
 * Show and Hide run the DoSlide coroutine, which reports itself through OnBusy and ends a
 * slide-out by calling Hide with zero duration. One download indicator exists at a time and is
 * destroyed when its state returns to NotLoaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Alsanex.UnityLib.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Lorneren.Bikes.View.Components
{
    public class BikeSelectView : BaseButtonBehavior
    {
        /// <summary>
        /// Source data for the cards; its count also decides whether the layout buttons can switch
        /// anything, since fewer than two items keep the single template.
        /// </summary>
        public List<BikeSelectItem> MenuItems = new List<BikeSelectItem>();

        public GridView GridView;
        /// <summary>
        /// Card template for single mode, or for any list of at most one item; MultiBikeItem is
        /// used otherwise. Both templates need children named MainButton, MoreButton, Bike, Title,
        /// SubTitle and New, because Populate finds them by name.
        /// </summary>
        public GridViewItem SingleBikeItem;
        public GridViewItem MultiBikeItem;
        public GameObject Header;
        public Text HeaderText;
        public Text CategoryText;
        public Button MultiGridButton;
        public Button SingleGridButton;
        public BikeSelectPopupView Popup;
        /// <summary>
        /// Cloned once by ShowDownloadIndicator; the clone is reused until UpdateDownloadState
        /// destroys it.
        /// </summary>
        public BikeSelectDownloadIndicator DownloadIndicatorTemplate;

        /// <summary>
        /// Plain data for one card; ID becomes the card's GameObject name and the suffix of its
        /// button names.
        /// </summary>
        public class BikeSelectItem
        {
            public string ID;
            public string Label;
            public string Sublabel;
            public string ImageUrl;
            public string VideoUrl;
            public string DownloadSize;
            public bool IsNew;
            public bool IsDownloaded;
            public bool HasVideo;
            public Sprite Icon;
        }

        /// <summary>
        /// Action passed to OnBikeSelect; SELECT is sent both by a card tap and by the popup's
        /// download button.
        /// </summary>
        public enum BikeOption
        {
            SELECT,
            VIDEO,
            REMOVE
        }

        /// <summary>
        /// Bundles both slide settings into one object, because DoSlide is started by name and so
        /// receives a single argument.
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

        public delegate void OnBikeOptionSelected(string aBikeId, BikeOption aOption);

        /// <summary>
        /// Receives the bike ID and the chosen action from card taps and popup buttons.
        /// </summary>
        public OnBikeOptionSelected OnBikeSelect;
        public delegate void OnBusyState(bool aBusy);

        /// <summary>
        /// Called with true when a slide starts and with false when it ends.
        /// </summary>
        public OnBusyState OnBusy;

        protected float _originalItemPos = 0f;
        protected bool _isAnimating = false;
        /// <summary>
        /// Current layout; only SetGridState changes it, and only when there are at least two
        /// items.
        /// </summary>
        protected bool _isMultiGrid = false;
        /// <summary>
        /// ID of the bike last tapped or whose popup was opened; popup actions are reported against
        /// it.
        /// </summary>
        protected string _selectedBikeId;
        protected BikeSelectDownloadIndicator _downloadIndicator;
        protected List<GridViewItem> _items = new List<GridViewItem>();

        /// <summary>
        /// Instantiates a new card for every MenuItems entry on each call and hands the list to
        /// GridView.Populate.
        /// </summary>
        public void Populate()
        {
            if (MenuItems == null || GridView == null)
            {
                return;
            }

            List<GridViewItem> theItems = new List<GridViewItem>();

            // Multi template only when multi mode is on and there are at least two items; for
            // example, multi mode with one item still uses SingleBikeItem.
            GridView.gridViewItem = (_isMultiGrid && MenuItems.Count > 1) ? MultiBikeItem : SingleBikeItem;

            foreach (BikeSelectItem theVO in MenuItems)
            {
                GameObject theItem = GameObject.Instantiate(GridView.gridViewItem.gameObject, GridView.transform);
                theItem.name = theVO.ID;
                // The prefixes let the handlers recover the ID: HandleButtonClick strips the 7
                // characters of SELECT- and OnBikeMoreClicked strips the 5 characters of MORE-.
                theItem.transform.Find("MainButton").gameObject.name = "SELECT-" + theVO.ID;
                theItem.transform.Find("MoreButton").gameObject.name = "MORE-" + theVO.ID;

                theItem.transform.Find("Bike").GetComponent<Image>().sprite = theVO.Icon;
                // Label must not be null, because ToUpper is called on it.
                theItem.transform.Find("Title").GetComponent<Text>().text = theVO.Label.ToUpper();
                theItem.transform.Find("SubTitle").GetComponent<Text>().text = theVO.Sublabel;
                theItem.transform.Find("New").gameObject.SetActive(theVO.IsNew);

                GridViewItem theItemComponent = theItem.GetComponent<GridViewItem>();
                // Cards are created hidden; Show and SetGridState call GridView.Show afterwards.
                theItemComponent.Hide();
                theItems.Add(theItemComponent);
            }

            GridView.autoResizeGrid = true;
            GridView.Populate(theItems);
        }

        /// <summary>
        /// Each argument must be non-null whenever its matching Text field is assigned, because
        /// both are upper-cased.
        /// </summary>
        public void SetTitles(string aHeader, string aCategory)
        {
            if (HeaderText != null)
            {
                HeaderText.text = aHeader.ToUpper();
            }

            if (CategoryText != null)
            {
                CategoryText.text = aCategory.ToUpper();
            }
        }

        /// <summary>
        /// Releases the grid and the popup, then deactivates the view and clears _IsVisible, so
        /// UpdateSize stops refreshing the grid.
        /// </summary>
        public void Dispose()
        {
            GridView.Dispose();
            Popup.Dispose();
            _items.Clear();
            gameObject.SetActive(false);
            _IsVisible = false;
        }

        /// <summary>
        /// The base fade is turned off because the view enters by sliding. The grid appears 0.3 s
        /// after the view, and the slide animates only when the duration is positive.
        /// </summary>
        public override void Show(float aDuration = 0.3f, float aStartDelay = 0)
        {
            _FadeEnabled = false;
            base.Show(aDuration, aStartDelay);
            GridView.Show(aDuration, aStartDelay + 0.3f);
            InitButtons();
            // Passing the current mode only recolours the layout buttons, because SetGridState
            // rebuilds the grid only when the mode changes.
            SetGridState(_isMultiGrid);
            StartSlide(true, aDuration > 0f);
        }

        /// <summary>
        /// An inactive view returns at once. With a positive duration only the slide-out starts,
        /// and DoSlide's final Hide(0) takes the else branch to hide the grid and the base view.
        /// </summary>
        public override void Hide(float aDuration = 0.3f, float aEndDelay = 0)
        {
            _FadeEnabled = false;
            if (!isActiveAndEnabled)
            {
                return;
            }

            if (aDuration > 0)
            {
                StartSlide(false, true);
            }
            else
            {
                GridView.Hide(aDuration, aEndDelay);
                base.Hide(aDuration, aEndDelay);
            }
        }

        /// <summary>
        /// Linear search for the entry whose ID equals _selectedBikeId; returns null when nothing
        /// matches or nothing has been selected yet.
        /// </summary>
        public BikeSelectItem GetSelectedItem()
        {
            foreach (BikeSelectItem theVO in MenuItems)
            {
                if (theVO.ID == _selectedBikeId)
                {
                    return theVO;
                }
            }

            return null;
        }

        #region Download UI

        /// <summary>
        /// Does nothing if no card has the name aId. An indicator that already exists keeps its
        /// original parent card and only has its state and progress reset.
        /// </summary>
        public void ShowDownloadIndicator(string aId)
        {
            GridViewItem theGridItem = GridView.GetItemByName(aId);
            if (theGridItem == null)
            {
                return;
            }

            // Only create indicator once
            if (_downloadIndicator == null)
            {
                _downloadIndicator = Instantiate(DownloadIndicatorTemplate, theGridItem.transform);
            }

            _downloadIndicator.State = Model.Enums.ModelState.NotLoaded;
            _downloadIndicator.LoadPercentage = 0;
        }

        /// <summary>
        /// Forwards progress and state to the current indicator, and does nothing when there is
        /// none.
        /// </summary>
        public void UpdateDownloadState(float aPercentage, Model.Enums.ModelState aState)
        {

            if (_downloadIndicator == null)
            {
                return;
            }

            _downloadIndicator.LoadPercentage = aPercentage;
            _downloadIndicator.State = aState;

            if (aState == Model.Enums.ModelState.NotLoaded)
            {
                // Delete download indicator
                DestroyImmediate(_downloadIndicator.gameObject);
                // Clearing the reference lets the next ShowDownloadIndicator create a new
                // indicator under the requested card.
                _downloadIndicator = null;
            }
        }

        #endregion

        public void HidePopup()
        {
            if (Popup == null)
            {
                return;
            }

            Popup.Hide(0.2f);
        }

        /// <summary>
        /// Stopping the running slide first means a hide during a slide-in takes over, instead of
        /// two coroutines writing the position.
        /// </summary>
        protected void StartSlide(bool aSlideIn, bool aAnimate)
        {
            StopCoroutine("DoSlide");
            StartCoroutine("DoSlide", new SlideOptions(aSlideIn, aAnimate));
        }

        /// <summary>
        /// Colours the layout buttons and switches the layout. The active mode's button gets the
        /// darker grey (153/255, about 0.6) and the other keeps 0.88. With fewer than two items
        /// both buttons use 0.88, so neither looks active, and the layout never changes.
        /// </summary>
        private void SetGridState(bool aMultiGrid)
        {
            bool theIsSingleBike = MenuItems.Count < 2;
            Color deactiveColor = new Color(0.88f, 0.88f, 0.88f);
            Color disabledColor = theIsSingleBike ? deactiveColor : new Color(153 / 255f, 153 / 255f, 153 / 255f);

            if (MultiGridButton != null)
            {
                MultiGridButton.gameObject.GetComponent<Image>().color = (aMultiGrid) ? disabledColor : deactiveColor;
            }

            if (SingleGridButton != null)
            {
                SingleGridButton.gameObject.GetComponent<Image>().color = (aMultiGrid) ? deactiveColor : disabledColor;
            }

            if (_isMultiGrid != aMultiGrid && !theIsSingleBike)
            {
                // Change grid view
                _isMultiGrid = aMultiGrid;
                // Rebuild the cards with the other template, close any open popup, show the grid,
                // then wire the buttons again for the new cards, in the same order as Show.
                Populate();
                HidePopup();
                GridView.Show(0.3f);
                InitButtons();
            }
        }

        /// <summary>
        /// Routes clicks by button name: the layout buttons switch mode, BackToCategoryButton goes
        /// to the base handler, and card buttons are recognised by their SELECT- or MORE- prefix.
        /// </summary>
        protected override void HandleButtonClick(string aName)
        {
            switch (aName)
            {
                case "MultiGridButton":
                    SetGridState(true);
                    break;
                case "SingleGridButton":
                    SetGridState(false);
                    break;
                case "BackToCategoryButton":
                    base.HandleButtonClick(aName);
                    break;
                default:
                    if (aName.IndexOf("SELECT-") != -1)
                    {
                        // Drops the SELECT- prefix; for example, SELECT-abc gives abc.
                        OnBikeClicked(aName.Substring(7));
                    }

                    if (aName.IndexOf("MORE-") != -1)
                    {
                        // The full name is passed on because OnBikeMoreClicked looks the button up
                        // by that name before stripping MORE-.
                        OnBikeMoreClicked(aName);
                    }
                    break;

            }
        }

        /// <summary>
        /// A bike that is not downloaded opens its popup instead of being selected. A bike missing
        /// from MenuItems is selected as if it were downloaded.
        /// </summary>
        protected void OnBikeClicked(string aName)
        {

            _selectedBikeId = aName;

            BikeSelectItem theItem = GetSelectedItem();
            if (theItem != null && !theItem.IsDownloaded)
            {
                OnBikeMoreClicked("MORE-" + aName);
                return;
            }

            if (OnBikeSelect != null)
            {
                OnBikeSelect(aName, BikeOption.SELECT);
            }

        }

        /// <summary>
        /// Places the popup beside the card and sets it up for the bike: Watch Video is enabled
        /// only when HasVideo is set, Remove is shown for downloaded bikes, and Download, labelled
        /// with DownloadSize, is shown otherwise.
        /// </summary>
        protected void OnBikeMoreClicked(string aName)
        {
            Button theButton = getButtonByName(aName);
            // The ID is recorded even when no button with that name is found.
            _selectedBikeId = aName.Substring(5);

            if (theButton != null)
            {
                RectTransform theButtonRect = theButton.transform.parent as RectTransform;
                RectTransform thePopupRect = Popup.Popup.transform as RectTransform;
                RectTransform theGridRect = GridView.transform as RectTransform;
                float theX = theButtonRect.anchoredPosition.x + 10;
                // The popup is positioned from the card, which is the button's parent: 10 units
                // right of the card's x, and vertically at the card's y plus the grid offset, one
                // card height lower, raised by 55. For example, card y -400, height 300 and grid y
                // 100 give -545.
                float theY = theButtonRect.anchoredPosition.y + theGridRect.anchoredPosition.y - theButtonRect.rect.height + 55;
                Vector2 thePos = new Vector2(theX, theY);
                thePopupRect.anchoredPosition = thePos;
                
                BikeSelectItem theItem = GetSelectedItem();
                if (theItem != null)
                {
                    SetButtonInteractive(Popup.WatchVideoButton, theItem.HasVideo);
                    Popup.RemoveBikeButton.gameObject.SetActive(theItem.IsDownloaded);
                    Popup.DownloadBikeButton.gameObject.SetActive(!theItem.IsDownloaded);

                    if (!theItem.IsDownloaded)
                    {
                        Popup.DownloadBikeButton.transform.Find("Text").GetComponent<Text>().text = theItem.DownloadSize;
                    }
                }

                // Assigning the handler on every open keeps exactly one handler bound.
                Popup.OnClick = OnPopupButtonClicked;
                Popup.Show(0.2f);
            }
        }

        /// <summary>
        /// Enables the button with black Text and Icon children, or disables it with both greyed to
        /// 0.9; both children must exist.
        /// </summary>
        protected void SetButtonInteractive(Button aButton, bool aIsInteractive)
        {
            aButton.interactable = aIsInteractive;
            Color theTextColour = aIsInteractive ? new Color(0.0f, 0.0f, 0.0f, 1.0f) : new Color(0.9f, 0.9f, 0.9f, 1.0f);
            aButton.transform.Find("Text").GetComponent<Text>().color = theTextColour;
            aButton.transform.Find("Icon").GetComponent<Image>().color = theTextColour;
        }

        /// <summary>
        /// Reports the popup action for the remembered bike. With no listener the popup stays open;
        /// an unknown name reports nothing but still closes it.
        /// </summary>
        protected void OnPopupButtonClicked(string aName)
        {
            if (OnBikeSelect == null)
            {
                return;
            }

            switch (aName)
            {
                case "VideoButton":
                    OnBikeSelect(_selectedBikeId, BikeOption.VIDEO);
                    break;
                case "RemoveButton":
                    OnBikeSelect(_selectedBikeId, BikeOption.REMOVE);
                    break;
                case "DownloadButton":
                    OnBikeSelect(_selectedBikeId, BikeOption.SELECT);
                    break;
            }

            HidePopup();
        }

        protected void SetBusy(bool aBusy)
        {
            if (OnBusy != null)
            {
                OnBusy(aBusy);
            }
        }

        /// <summary>
        /// Refreshes the grid layout only while the view is marked visible; Dispose clears that
        /// flag.
        /// </summary>
        public void UpdateSize()
        {
            if (_IsVisible)
            {
                GridView.UpdateGrid();
            }
        }

        #region Coroutines

        /// <summary>
        /// Moves the view horizontally between 0, which is on screen, and the screen width in
        /// canvas units, which is off to the right. When animating, it snaps to the start, waits
        /// 0.1 s, then eases over 0.3 s. The end position is always set at the end, so the view
        /// lands exactly even if the last frame falls short.
        /// </summary>
        protected IEnumerator DoSlide(SlideOptions aOptions)
        {
            _isAnimating = true;
            SetBusy(_isAnimating);

            RectTransform rt = transform as RectTransform;
            float theUIScale = UICanvasScaler.GetUIScale();
            // Screen.width is in pixels; dividing by the UI scale gives anchored-position units.
            // For example, 1125 px at scale 1.5 gives 750.
            float theScreenWidth = Screen.width / theUIScale;

            if (aOptions.Animate)
            {
                float theDuration = 0.3f;
                float theStartValue = aOptions.SlideIn ? 1.0f : 0f;
                float theTarget = aOptions.SlideIn ? 0f : 1f;
                float theTime = 0;

                rt.anchoredPosition = new Vector2(aOptions.SlideIn ? theScreenWidth : 0, rt.anchoredPosition.y);

                yield return new WaitForSeconds(0.1f);

                while (theTime < theDuration)
                {
                    // quadOut eases the time fraction, and SmoothStep maps the result from start
                    // to target, so a slide-in runs from 1 to 0 times the width.
                    float theValue = Mathf.SmoothStep(theStartValue, theTarget, Alsanex.UnityLib.Animation.Easing.quadOut(theTime / theDuration));
                    rt.anchoredPosition = new Vector2(theScreenWidth * theValue, rt.anchoredPosition.y);
                    yield return null;
                    theTime += Time.deltaTime;
                }
            }

            rt.anchoredPosition = new Vector2(aOptions.SlideIn ? 0 : theScreenWidth, rt.anchoredPosition.y);

            _isAnimating = false;
            SetBusy(_isAnimating);

            // After a slide-out, the zero-duration Hide takes the branch that hides the grid and
            // base view rather than starting another slide.
            if (!aOptions.SlideIn)
            {
                Hide(0.0f);
            }
        }

        #endregion Coroutines

    }
}
