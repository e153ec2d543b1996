/*
 * Settings panel with a scrolling country list. Callers fill the list with SetCountries, read or
 * move the selection through each item's string Data, and receive user picks through
 * CountryChanged and the close button through Close. Awake connects the list's ItemSelected to
 * HandleCountrySelected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorneren.Bikes.View.Components.Settings;
using Alsanex.UnityLib.Animation;
using Alsanex.UnityLib.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Lorneren.Bikes.View.Components
{
	public class SettingsPanelView : BaseButtonBehavior
	{
	    public Text     headerText;
	    public Text     countryTitleText;
	    public Text     settingsText;
        public Button   BackButton;

		public ScrollList CountryList;
		
		[NonSerialized]
		public Action Close;

	    [NonSerialized]
		public Action<string> CountryChanged;

		public void SetCountries(IEnumerable<ListItem<string>> aItems)
		{
			// The selection is read before SetItems replaces the list so that it can be restored
			// afterwards. With nothing selected GetCurrentCountry returns "en", so the list then
			// moves to "en" if that item exists.
			var theCurrentCountry = GetCurrentCountry();

			CountryList.SetItems(aItems.Cast<ListItem>());
			
			// Reset to previous country, if previously set.
			if (theCurrentCountry != null)
				SetCurrentCountry(theCurrentCountry);
		}

        public string GetCurrentCountry() {
            var currentItem = CountryList.CurrentItem as ListItem<string>;
            if (currentItem == null) {
                return "en";
            }
            return currentItem.Data;
        }

        public void SetCurrentCountry(string aCountry, float aDuration = 0f) {

            // Every item is cast to ListItem<string>, so an item of any other type throws
            // InvalidCastException.
            var index = CountryList.Items.FindIndex(aItem => ((ListItem<string>) aItem).Data == aCountry);
            if (index >= 0) {
                // The found index is used as the scroll position; the default duration of 0 jumps
                // there at once.
                CountryList.SetScrollPosition(index, aDuration);
                return;
            }
            
            // An unmatched country leaves the scroll position unchanged.
            Debug.LogWarning("No matching item found for country: " + aCountry);
        }

		protected override void Awake()
		{
		    base.Awake();
            
			if (CountryList == null)
			{
				Debug.LogError("No country list panel assigned.");
				// Without a list, ItemSelected is never connected, and CountryChanged is never
				// raised.
				return;
			}

			CountryList.ItemSelected = HandleCountrySelected;
		}

	    protected override void HandleButtonClick(string aName)
		{
			// The base handler runs for every button name before the close action is checked.
			base.HandleButtonClick(aName);

			switch (aName)
			{
				case "CloseSettings":
					if (Close != null)
					{
						Close();
					}
					break;
			}
		}
		
		private void HandleCountrySelected(ListItem aItem)
	    {
	        if (CountryChanged != null)
	        {
	            // Passes the selected item's Data, the same string that SetCurrentCountry matches
	            // on.
	            CountryChanged(((ListItem<string>) aItem).Data);
	        }
		}
		
		public override void Show(float aDuration = 0.3f, float aStartDelay = 0f)
		{
	        base.Show(aDuration, aStartDelay);
		}

		public override void Hide(float aDuration = 0.3f, float aStartDelay = 0f)
		{
            base.Hide(aDuration, aStartDelay);
        }
    }
}
