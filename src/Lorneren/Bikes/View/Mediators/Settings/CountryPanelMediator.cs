/*
 * Mediator for the country selection panel. It fills the country list when registered and again
 * after each LanguageLoaded, and shows the panel only in the CountrySelect state, marking the
 * current market. A pick is written straight to TheLocalizationProxy.Market, with no confirmation
 * and no staging.
 */
using System.Collections.Generic;
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.View.Components;
using Lorneren.Bikes.View.Components.Settings;
using UnityEngine;
using PureMVC.Interfaces;

namespace Lorneren.Bikes.View.Mediators.Settings
{
	public class CountryPanelMediator : BaseSettingsPanelMediator
	{
		public new const string NAME = "CountryPanelMediator";

		public CountryPanel CountryPanel { get { return ViewComponent as CountryPanel; } }
		
		public override System.Collections.Generic.IEnumerable<string> ListNotificationInterests { get { return new System.Collections.Generic.List<string> { "ApplicationStateChanged", "LanguageLoaded" }; } }

		public CountryPanelMediator(CountryPanel aCountryPanel) : base(NAME, aCountryPanel)
		{
		}

		#region PureMVC 


		public override void OnRegister()
		{
			// The base registration runs even when no panel is assigned.
			base.OnRegister();

			if (CountryPanel == null)
			{
				Debug.LogWarning("No CountryPanel assigned.");
				return;
			}
			
			// The list is filled before the panel is first shown; a null list from
			// GetCountryListItems leaves the panel's items as they are.
			UpdateCountriesList();

			CountryPanel.CountrySelected = HandleCountrySelected;
			// Starts inactive; it appears only when the state becomes CountrySelect.
			CountryPanel.gameObject.SetActive(false);
			
			SendNotification(Bikes.Controller.Notifications.RegisterText, new Model.VO.TextVO("APP_COUNTRY_SELECT", CountryPanel.SelectCountryText));
		}

		public override void HandleNotification(PureMVC.Interfaces.INotification aNotification)
		{
			switch (aNotification.Name)
			{
				case Bikes.Controller.Notifications.ApplicationStateChanged:
					HandleApplicationState((Model.Enums.ApplicationState) aNotification.Body);
					break;

				case Bikes.Controller.Notifications.LanguageLoaded:
					// The list is rebuilt first and then the current market is marked in it.
					UpdateCountriesList();
					UpdateCurrentCountry ();
					break;
			}
		}

		#endregion

		#region Settings

		/// <summary>
		/// Every caller here uses the default, so leaving CountrySelect always hides over 0.3 s.
		/// </summary>
		void HandleApplicationState(ApplicationState aState, bool fade = true)
		{
			if (aState == ApplicationState.CountrySelect) 
			{
				CountryPanel.Show(0.3f);
				UpdateCurrentCountry ();
			}
			else
				CountryPanel.Hide(fade ? 0.3f : 0);
		}

		void HandleCountrySelected (string aCountry)
		{
			// The change applies at once, unlike the settings panel, which waits until the panel
			// is closed.
			TheLocalizationProxy.Market = aCountry;
		}

		void UpdateCountriesList()
		{
			var countryListItems = GetCountryListItems();
			if (countryListItems != null)
 			{
				CountryPanel.SetItems(countryListItems);
			}
		}

		void UpdateCurrentCountry ()
		{
			var currentCountry = TheLocalizationProxy.Market;
			CountryPanel.SetCurrentCountry (currentCountry);
		}
		#endregion
	}
}
