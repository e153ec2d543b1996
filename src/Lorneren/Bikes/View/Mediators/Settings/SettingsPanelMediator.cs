/*
 * Mediator for the settings panel with its country picker. A picked country is only staged in
 * _SelectedMarket while the panel is open and takes effect in Hide: if it differs from the current
 * market, an analytics event is logged, all saved bikes are cleared and Market is set. The first
 * change away from the current market asks for confirmation through the notification panel if a
 * saved bike exists; once it is accepted, no more prompts appear until the next Show. The close
 * button sends HideSettings, which comes back into Hide, so closing is where the change is
 * committed.
 */
using System.Collections.Generic;
using Lorneren.Bikes.View.Components;
using PureMVC.Interfaces;
using UnityEngine;
using Lorneren.Bikes.Model;
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Core.Model.VO;
using Lorneren.Bikes.Model.Proxies.Analytics;
using Lorneren.Bikes.Model.Enums;

namespace Lorneren.Bikes.View.Mediators.Settings
{
	public class SettingsPanelMediator : BaseSettingsPanelMediator
	{
		public const string NAME = "SettingsPanelMediator";
		/// <summary>
		/// Reset on each Show; set once the user accepts losing saved bikes, so later picks in the
		/// same session don't prompt again.
		/// </summary>
		bool _AllowClearMyBike;

		public SettingsPanelView SettingsPanel {get { return ViewComponent as SettingsPanelView; } }

		public override System.Collections.Generic.IEnumerable<string> ListNotificationInterests { get { return new System.Collections.Generic.List<string> { "ShowSettings", "HideSettings", "LanguageLoaded", "LanguageSubsetLoaded" }; } }

		public SettingsPanelMediator(SettingsPanelView aSettingsPanel) : base(NAME, aSettingsPanel)
		{
		}

		#region PureMVC 

		public override void OnRegister()
		{
			base.OnRegister();

			if (SettingsPanel == null)
			{
				Debug.LogWarning("No SettingsPanel assigned.");
				return;
			}
			
			SettingsPanel.Close = HandleClose;
			SettingsPanel.CountryChanged = HandleCountryChanged;

			SettingsPanel.Hide(0);

			// The panel's three texts are registered under their localization keys.
			SendNotification(Bikes.Controller.Notifications.RegisterText, new Model.VO.TextVO("APP_MENU_SETTINGS", SettingsPanel.headerText));
			SendNotification(Bikes.Controller.Notifications.RegisterText, new Model.VO.TextVO("APP_SETTINGS_SETTINGS", SettingsPanel.settingsText));
			SendNotification(Bikes.Controller.Notifications.RegisterText, new Model.VO.TextVO("APP_COUNTRY_SELECT", SettingsPanel.countryTitleText));
		}

		public override void HandleNotification(PureMVC.Interfaces.INotification aNotification)
		{
			switch (aNotification.Name)
			{
				case Bikes.Controller.Notifications.ShowSettings: 
					Show();
					break;

				case Bikes.Controller.Notifications.HideSettings: 
					Hide();
					break;

				case Bikes.Controller.Notifications.LanguageLoaded:
					// Only a visible panel has its displayed country refreshed.
					if (SettingsPanel != null && SettingsPanel.Visible) 
					{
						SettingsPanel.SetCurrentCountry (TheLocalizationProxy.Market);
					}
					break;
			}

			
		}

		#endregion
		
		#region Settings

		void Show()
		{
			// The page is logged even when no panel is assigned.
			TheAnalyticsProxy.LogPage("SETTINGS");
			if (SettingsPanel != null)
			{
				this._AllowClearMyBike = false;

				// Staging starts at the current market, so closing without a change commits
				// nothing.
				_SelectedMarket = TheLocalizationProxy.Market;

				UpdateListItems();
				
				SettingsPanel.SetCurrentCountry(_SelectedMarket);
				SettingsPanel.Show();
			}
		}

		void Hide()
		{
			if (SettingsPanel != null && SettingsPanel.Visible)
			{
				// Commit step: saved bikes are cleared before the new market is set.
				if (TheLocalizationProxy.Market != _SelectedMarket)
				{
					TheAnalyticsProxy.LogEvent(
						AnalyticsProxy.CATEGORY_CONFIGURATOR, 
						 "ChangeCountry", 
						 AnalyticsProxy.GetVariantName(null)
					);

					TheBikeProxy.ClearAllMyBikes();
					TheLocalizationProxy.Market = _SelectedMarket;
				}
				SettingsPanel.Hide();
			}
		}
		
		void UpdateListItems()
		{
			var countryListItems = GetCountryListItems();
			SettingsPanel.SetCountries(countryListItems);
		}

		void HandleCountryChanged(string aLocale)
		{
			Debug.LogWarning("HandleCountryChanged: " + aLocale);

			// Example: Market and staged value are "A" and a saved bike exists; picking "B" opens
			// the dialog. "Yes" stages "B" and sets the flag, so picking "C" later stages it
			// without asking; "No" moves the picker back to "A" over 0.3 s.
			if (_SelectedMarket != aLocale) 
			{
				// Going back to the current market never prompts, because it doesn't clear any
				// bikes.
				if (!_AllowClearMyBike && TheBikeProxy.HasMyBike() && TheLocalizationProxy.Market != aLocale) 
				{
					ShowCountryChangeNotification (delegate(bool yesNo) 
					{
						if (yesNo) 
						{
							_AllowClearMyBike = true;
							_SelectedMarket = aLocale;
						} 
						else
						{
							SettingsPanel.SetCurrentCountry(_SelectedMarket, 0.3f);
						}
					});
					// The staged value stays as it was until the dialog's answer arrives.
					return;
				}

				_SelectedMarket = aLocale;
			}
		}


		void HandleClose()
		{
			// Closing goes through the HideSettings notification, so the commit in Hide runs on
			// this path too.
			SendNotification(Bikes.Controller.Notifications.HideSettings);
		}
		#endregion

		#region Country Change

		void ShowCountryChangeNotification(NotificationResponseHandler aResponseHandler)
		{
			// All four texts are looked up with the staged market, not with the final choice.
			var notificationVO = new NotificationVO ()
			{
				Title = TheLocalizationProxy.GetText("APP_NOTIFICATIONS_CHANGE_COUNTRY_SETTINGS", _SelectedMarket),
				Body = TheLocalizationProxy.GetText("APP_NOTIFICATIONS_CHANGE_COUNTRY_SETTINGS_DETAILS", _SelectedMarket),
				YesText = TheLocalizationProxy.GetText("APP_NOTIFICATIONS_YES", _SelectedMarket),
				NoText = TheLocalizationProxy.GetText("APP_NOTIFICATIONS_NO", _SelectedMarket),
				ResponseHandler = aResponseHandler
			};

			SendNotification (Controller.Notifications.ShowNotificationPanel, notificationVO);
		}

		#endregion
	}
}
