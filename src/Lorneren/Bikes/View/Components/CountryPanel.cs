/*
 * Scrolling country picker that fades and swipes in and out. It passes the string data of a
 * clicked list item to CountrySelected. "en" stands for "no current item", so SetItems only
 * restores the old selection when it was something other than "en".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Lorneren.Bikes.Controller.Commands;
using Lorneren.Bikes.View.Components.Settings;
using System.Linq;


namespace Lorneren.Bikes.View.Components
{
	
	public class CountryPanel: Alsanex.UnityLib.UI.BaseFadeTransitionBehavior
	{
		public Text SelectCountryText;
		public ScrollList CountryList;
		/// <summary>
		/// Looked up in Awake from the same GameObject; Show and Hide drive it alongside the base
		/// fade.
		/// </summary>
		SwipeTransition _Swipe;
		public Action<string> CountrySelected;
		
		/// <summary>
		/// Reads the current country before replacing the list, then scrolls back to it. A previous
		/// "en" is left alone, since that is also the value given when nothing was selected.
		/// </summary>
		public void SetItems(IEnumerable<ListItem<string>> aItems)
		{
			string theCurrentCountry = this.GetCurrentCountry();
			this.CountryList.SetItems(from item in aItems select item);
			if (theCurrentCountry != "en" )
			{
				this.SetCurrentCountry(theCurrentCountry);
			}
		}    
		
		/// <summary>
		/// Returns "en" when there is no current item or it is not a ListItem&lt;string&gt;.
		/// </summary>
		public string GetCurrentCountry() {
			var item = CountryList.CurrentItem as ListItem<string>;
			return item == null ? "en" : item.Data;
		}
		
		public void SetCurrentCountry(string aCountry) {
			// Matches on the item's Data string; FindIndex gives -1 when no item matches, and that
			// case only logs a warning.
			var index = CountryList.Items.FindIndex(aItem => ((ListItem<string>)aItem).Data == aCountry);
			if (index >= 0) {
				CountryList.SetScrollPosition(index, 0f);
			}
			else {
				Debug.LogWarning("No matching item found for country: " + aCountry);
			}
		}
		
		protected override void Awake()
		{
			base.Awake();
			_Swipe = GetComponent<SwipeTransition>();
			if (this.CountryList == null) 
			{				
				Debug.LogError("CountryPanel needs a List component");
				return;				
			}
			// Subscription happens once here; clicks on the centred item are forwarded by
			// HandleCurrentItemClicked.
			this.CountryList.CurrentItemClicked += new Action<ListItem>(this.HandleCurrentItemClicked);						
		}

		void HandleCurrentItemClicked (ListItem aItem)
		{			
			if (CountrySelected != null)
			{
				this.CountrySelected(((ListItem<string>)aItem).Data);
			}
		}
		
		public override void Show(float aDuration = 0.3f, float aStartDelay = 0f)
		{
			base.Show(aDuration, aStartDelay);
			_Swipe.Show(1f);
		}

		public override void Hide(float aDuration = 0.3f, float aStartDelay = 0)
		{
			base.Hide(aDuration, aStartDelay);
			_Swipe.Hide(0.3f, 0f);
		}
	}	
}
