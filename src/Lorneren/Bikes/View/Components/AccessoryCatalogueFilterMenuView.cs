/*
 * Turns a list of filter items into option chips grouped by type, shows a result count, and passes
 * button clicks outward through public delegates. Start connects the FilterButtons and
 * FilterOptions click callbacks and the Close and Clear buttons to protected handlers. Each
 * handler invokes its matching delegate only when one is assigned. PopulateFilterOptions orders
 * the items by type, hands them to FilterOptions, and then moves FilterButtons to the height that
 * FilterOptions reports. The results text is built from both SetResultsLabel and SetResultCount.
 * Set the label first, because only a change in the count redraws the text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Alsanex.UnityLib.UI;

namespace Lorneren.Bikes.View.Components
{
	public class AccessoryCatalogueFilterMenuView:BaseFadeTransitionBehavior
	{
		public delegate void OnFilterSelected( string aFilter );

		public delegate void OnFilterDeleted( string aValue );

		public delegate void OnClearAllSelected();

		public delegate void OnClose();
		//=====================================//
		//  PUBLIC VARIABLES & ACCESSORS
		//=====================================//

		public AccessoryCatalogueFilterButtonsView FilterButtons;

		public AccessoryCatalogueFilterOptionsView FilterOptions;

		public Button CloseButton;

		public Button ClearButton;

		public Text HeaderText;

		public Text ResultsText;

		public Text ClearAllText;


		public OnFilterSelected OnFilterSelect;

		public OnFilterDeleted OnFilterDelete;

		public OnClearAllSelected OnClearAll;

		public OnClose OnCloseClick;

		//=====================================//
		//  PROTECTED VARIABLES & ACCESSORS
		//=====================================//

		protected int _resultCount = -1;

		protected string _resultLabel;

		protected List<FilterOptionItem> _filterOptions = new List<FilterOptionItem>();
		//=====================================//
		//  PUBLIC METHODS
		//=====================================//

		protected override void Start()
		{
			base.Start();

			FilterButtons.OnClick = OnFilterSelectClick;
			FilterOptions.OnClick = OnFilterDeleteOptionClick;

			// Clearing runtime listeners first leaves each button with exactly one handler from
			// this view.
			CloseButton.onClick.RemoveAllListeners();
			ClearButton.onClick.RemoveAllListeners();

			CloseButton.onClick.AddListener(OnCloseButtonClick);
			ClearButton.onClick.AddListener(OnClearAllButtonClick);

			// Hidden until PopulateFilterOptions decides whether there are enough options to show
			// it.
			ClearButton.gameObject.SetActive(false);
		}

		public void PopulateFilterOptions(List<FilterOptionItem> aOptions)
		{
			_filterOptions = aOptions;
			// Clear-all appears only with two or more active options. For example, 2 items shows
			// it, while 0 or 1 keeps it hidden.
			ClearButton.gameObject.SetActive(_filterOptions.Count > 1);

			List<AccessoryCatalogueFilterOptionsView.FilterOption> theOptions = new List<AccessoryCatalogueFilterOptionsView.FilterOption>();
			// Each call scans the whole list for one type, so the order of these four calls sets
			// the display order. Items of the same type keep their list order.
			AddFilterValues(aOptions, theOptions, FilterOptionType.MODEL);
			AddFilterValues(aOptions, theOptions, FilterOptionType.CATEGORY);
			AddFilterValues(aOptions, theOptions, FilterOptionType.PRICE_MIN);
			AddFilterValues(aOptions, theOptions, FilterOptionType.PRICE_MAX);

			FilterOptions.Populate(theOptions);

			RectTransform rt = FilterButtons.transform as RectTransform;
			// OffsetHeight is computed by FilterOptions.Populate and is zero or negative, so the
			// buttons move down below the chips.
			rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, FilterOptions.OffsetHeight);
		}

		public void SetResultCount(int aCount)
		{
			// An unchanged count skips the redraw, so a label changed on its own does not appear
			// until the count changes.
			if (aCount != _resultCount)
			{
				_resultCount = aCount;
				UpdateResultCount();
			}
		}

		public void SetResultsLabel(string aResultsLabel)
		{
			_resultLabel = aResultsLabel;
		}

		/// <summary>
		/// Destroys the option chips and hides at once, with no fade, resetting the visibility flag
		/// directly.
		/// </summary>
		public void Dispose()
		{
			FilterOptions.Dispose();

			gameObject.SetActive(false);
			_IsVisible = false;
		}

		public override void Show(float aDuration = 0.2f, float aStartDelay = 0)
		{
			base.Show(aDuration, aStartDelay);
		}

		public override void Hide(float aDuration = 0.2f, float aEndDelay = 0)
		{
			base.Hide(aDuration, aEndDelay);
		}
		//=====================================//
		//  PROTECTED METHODS
		//=====================================//

		protected void AddFilterValues(List<FilterOptionItem> aOptions, List<AccessoryCatalogueFilterOptionsView.FilterOption> aValues, FilterOptionType aType)
		{
			foreach (FilterOptionItem theItem in aOptions)
			{
				if (theItem.Type == aType)
				{
					AccessoryCatalogueFilterOptionsView.FilterOption theOption = new AccessoryCatalogueFilterOptionsView.FilterOption();
					theOption.Value = theItem.Value;
					theOption.Label = theItem.Label;

					aValues.Add(theOption);
				}
			}
		}

		protected void UpdateResultCount()
		{
			// Unity's bool conversion is false when the Text is unassigned or destroyed.
			if (ResultsText)
			{
				// For example, a count of 12 with the label "ITEMS" gives "12 ITEMS".
				ResultsText.text = _resultCount + " " + _resultLabel;
			}
		}
		protected void OnFilterSelectClick(string aName)
		{
			if (OnFilterSelect != null)
			{
				OnFilterSelect(aName);
			}
		}

		/// <summary>
		/// The name is the option's Value, which FilterOptions sends when its chip's Border button
		/// is clicked.
		/// </summary>
		protected void OnFilterDeleteOptionClick(string aName)
		{
			if (OnFilterDelete != null)
			{
				OnFilterDelete(aName);
			}
		}

		protected void OnClearAllButtonClick()
		{
			if (OnClearAll != null)
			{
				OnClearAll();
			}
		}

		protected void OnCloseButtonClick()
		{
			if (OnCloseClick != null)
			{
				OnCloseClick();
			}
		}

		//=====================================//
		//  PUBLIC CLASSES
		//=====================================//

		public enum FilterOptionType { MODEL = 0, CATEGORY = 1, PRICE_MIN = 2, PRICE_MAX = 3 }
		/// <summary>
		/// Type picks the group and its place in the chip order, Value is what a delete click sends
		/// back, and Label is the text shown.
		/// </summary>
		public class FilterOptionItem
		{
			public FilterOptionType Type;

			public string Value;

			public string Label;
		}
	}
}
