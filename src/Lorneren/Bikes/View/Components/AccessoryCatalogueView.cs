/*
 * Shows accessories in a grid, with a filter popup and a details panel. Start binds the back,
 * filter and dealer buttons to HandleButtonClick, which routes by name, and disposes the popup so
 * it starts hidden. Populate builds one grid cell per AccessoryItem in MenuItems and writes the
 * cell and its image back onto the item. A cell click passes the part number to OnPartClicked,
 * which finds the item, shows the details and raises OnPartSelect. Finishing a hide runs
 * OnHideComplete, which disposes the grid, popup and details. Setting Search raises OnUpdateFilter
 * once on the next Update.
 */
using System;
using System.Collections.Generic;
using Lorneren.Bikes.Model;
using Lorneren.Bikes.Model.Proxies.Analytics;
using Lorneren.Bikes.View.Components;
using Alsanex.UnityLib;
using Alsanex.UnityLib.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Lorneren.Bikes.View.Components
{
	public class AccessoryCatalogueView:BaseFadeTransitionBehavior
	{
		//=====================================//
		//  PUBLIC VARIABLES & ACCESSORS
		//=====================================//

		public GridView GridView;

		public Text HeaderText;

		public Text CategoryText;
        
		public Text NoItemsText;

		public Button FilterButton;

		public Button BackButton;

        public AccessoryCataloguePopupView Popup;

        public AccessoryCatalogueDetailsView Details;

		public OnAccessorySelected OnPartSelect;

		public OnFilterUpdated OnUpdateFilter;

		public OnFilterOpen OnOpenFilter;

		public OnButtonClickType OnClick;

		public Vector2 PriceRange;

		/// <summary>
		/// A one-shot trigger. The next Update clears it and raises OnUpdateFilter once.
		/// </summary>
		public bool Search;

		//=====================================//
		//  PROTECTED VARIABLES & ACCESSORS
		//=====================================//

		protected bool _isAnimating = false;

        /// <summary>
        /// The part number of the last clicked cell, looked up by GetSelectedItem.
        /// </summary>
        protected string _selectedPart;

        protected BikeSelectDownloadIndicator _downloadIndicator;

		//=====================================//
		//  OVERRIDE METHODS
		//=====================================//

		protected override void Start()
		{
			base.Start();
			
			BackButton.onClick.RemoveAllListeners();
			FilterButton.onClick.RemoveAllListeners();
            Details.FindDealerButton.onClick.RemoveAllListeners();

            BackButton.onClick.AddListener(() => {
				this.HandleButtonClick("Close");
			});
			FilterButton.onClick.AddListener(() => {
				this.HandleButtonClick("Filter");
			});
            Details.FindDealerButton.onClick.AddListener(() => {
                this.HandleButtonClick("Dealer");
            });

            // Deactivates the popup so it stays hidden until the filter is opened.
            Popup.Dispose();
		}

		void Update()
		{
			if (Search) {
				Search = false;

				if (this.OnUpdateFilter != null)
				{
					OnUpdateFilter();
				}
			}
		}
			
		public void Populate(bool aAnimate = true)
		{
			// Does nothing when the item list or the grid is missing.
			if (MenuItems == null || this.GridView == null)
			{
				return;
			}

            List<GridViewItem> theItems = new List<GridViewItem>();

            GridViewItem theItem;

            foreach (AccessoryItem theMenuItem in MenuItems)
            {
				GameObject theGO = Instantiate<GameObject>(GridView.gridViewItem.gameObject, GridView.transform);
				// The cell is named by part number so its click handler can send that number.
				theGO.name = theMenuItem.PartNumber;

				// The item keeps a reference to its cell's icon Image.
				theMenuItem.Image = theGO.transform.Find("Thumb/Icon").GetComponent<Image>();

				// The label is uppercased and passed to GetTextLimit with a limit of 36 and a
				// "..." suffix.
				theGO.transform.Find("Title").GetComponent<Text>().text = LanguageUtilities.GetTextLimit(theMenuItem.Label.ToUpper(), 36, "...");

                theGO.transform.Find("Title/SubTitle").GetComponent<Text>().text = theMenuItem.PartNumber;
				theGO.transform.Find("Price").GetComponent<Text>().text = theMenuItem.Price;
    
				theItem = theGO.GetComponent<GridViewItem>();
                theMenuItem.RefItem = theItem;

                theGO.GetComponent<Button>().onClick.AddListener(() => {
                    OnPartClicked(theGO.name);
                });

				// Each cell starts hidden at once, and GridView.Show reveals it later.
				theItem.Hide(0, 0);

                theItems.Add(theItem);
            }

            GridView.autoResizeGrid = true;

            GridView.Populate(theItems);
			// The empty-list message appears only when MenuItems produced no cells.
			NoItemsText.gameObject.SetActive(theItems.Count == 0);

            if (Visible)
            {
				// Shows the grid only while the view is visible. aAnimate false gives a duration
				// of 0, with a 0.1 s delay either way.
				GridView.Show(aAnimate == true ? 0.3f : 0, 0.1f);
            }
		}

		public void SetItemCount(int aCount, string aLabel)
		{
			// The label is set before the count because SetResultCount redraws only when the count
			// changes. A label set afterwards would not appear.
			Popup.FilterMenu.SetResultsLabel(aLabel);
			Popup.FilterMenu.SetResultCount(aCount);
		}

		public void SetTitles(string aHeader, string aCategory)
		{
            if (this.HeaderText != null)
            {
				this.HeaderText.text = aHeader.ToUpper();
            }

			if (this.CategoryText != null)
            {
				this.CategoryText.text = aCategory.ToUpper();
            }
		}

		public void Dispose()
		{
			// Button listeners come off each cell before the grid disposes its items.
			foreach (GridViewItem theItem in this.GridView.GetItems())
			{
				theItem.gameObject.GetComponent<Button>().onClick.RemoveAllListeners();
			}

			this.GridView.Dispose();

			this.Popup.Dispose();
            Details.Dispose();
            
			gameObject.SetActive(false);

			_IsVisible = false;
		}

		public override void Show(float aDuration = 0.3f, float aStartDelay = 0)
		{
			// Show hides the empty message. Populate turns it back on when there are no items.
			this.NoItemsText.gameObject.SetActive(false);
			base.Show(aDuration, aStartDelay);
			// The grid starts 0.1 s after the panel's own delay.
			this.GridView.Show(aDuration, aStartDelay + 0.1f);
		}

		public override void Hide(float aDuration = 0.3f, float aEndDelay = 0)
		{
			// An inactive or disabled view skips hiding entirely.
			if (!this.isActiveAndEnabled)
			{
				return;
			}

			this.GridView.HideFast(aDuration, 0);


			base.Hide(aDuration, aEndDelay);
		}	
		
		public AccessoryItem GetSelectedItem()
		{
			// Linear search that returns the first item whose part number matches. It returns null
			// when none match or nothing has been selected.
			foreach (AccessoryItem theItem in MenuItems)
			{
				if (theItem.PartNumber == _selectedPart)
				{
					return theItem;
				}
			}
			
			return null;
		}
        
		//=====================================//
		//  PROTECTED METHODS
		//=====================================//

		protected override void OnHideComplete()
		{
			base.OnHideComplete();

			// The view tears itself down after each hide, so Populate must run again before the
			// next show.
			this.Dispose();
		}

		protected void StartSlide(bool aSlideIn, bool aAnimate)
		{
			this.StopCoroutine("DoSlide");
			StartCoroutine("DoSlide", new SlideOptions(aSlideIn, aAnimate));
		}
		
		protected void HandleButtonClick(string aName)
		{
			switch (aName)
			{
				case "Filter":
					this.OpenFilter();
					break;
				
                case "Close":
					this.OnClose();
					break;

                case "Dealer":
					OnClick("Dealer");
					break;

				default:
					// Any name other than the three button names is treated as a part number.
					this.OnPartClicked(aName);
					break;
			}
		}

		protected void OnClose()
        {
            // A first close only hides the details panel when it is open. A second close sends
            // "Close" through OnClick.
            if (Details.Visible)
            {
                Details.Hide(0.3f, 0);
                return;
            }

            OnClick("Close");
		}
		
		protected void OpenFilter()
		{
			Popup.Show();

			if (OnOpenFilter != null)
			{
				OnOpenFilter();
			}
		}

		protected void OnPartClicked(string aName)
		{
			this._selectedPart = aName;
			AccessoryItem theItem = GetSelectedItem();

			if (theItem != null)
			{
				// Tracking and the details panel happen only for a known part. OnPartSelect is
				// raised either way.
				AnalyticsProxy.TrackEvent("AccessoryCatalogue", "ACSelect", theItem.PartNumber);
				Details.Populate(theItem);
				Details.Show(0.3f, 0);
			}

			if (OnPartSelect != null)
			{
				OnPartSelect(aName);
			}
		}

		public void UpdateSize()
		{
			// The grid is laid out again only while the view is visible.
			if (_IsVisible) 
				GridView.UpdateGrid();
		}

		//=====================================//
		//  PUBLIC CLASSES
		//=====================================//

		public List<AccessoryItem> MenuItems = new List<AccessoryItem>();

		public List<string> BikeModels = new List<string>();

		public List<string> Categories = new List<string>();
		
		public delegate void OnAccessorySelected(string aPartNumber);
		
		public delegate void OnFilterOpen();
		
		public delegate void OnFilterUpdated();
		
		public delegate void OnButtonClickType(string id);
		
		/// <summary>
		/// One catalogue entry. Populate fills Image and RefItem with the entry's grid cell and
		/// icon.
		/// </summary>
		public class AccessoryItem
		{
			public string PartNumber;

			public string Label;

			public string Description;

			public string Price;

			public string ImageUrl;

            public bool ThumbLoaded = false;

            public Image Image;

			public GridViewItem RefItem;
		}

		/// <summary>
		/// Holds the slide direction and the animate flag for a single slide request.
		/// </summary>
		protected class SlideOptions
		{
			public bool SlideIn;
			public bool Animate;

			public SlideOptions(bool aSlideIn, bool aAnimate)
			{
				this.SlideIn = aSlideIn;
				this.Animate = aAnimate;
			}
		}
		
	}
}
