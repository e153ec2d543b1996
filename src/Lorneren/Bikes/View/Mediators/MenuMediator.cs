/*
 * Shows and hides the side menu in answer to MenuStateChanged, and turns its button clicks into
 * external links, analytics events or notifications. OnRegister binds the click handler, hides the
 * menu at once and registers each title label for localisation. Links are read from LinksProxy,
 * which is looked up on every click.
 */
using System.Collections.Generic;
using Lorneren.Bikes.Model;
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.Model.Proxies.Analytics;
using Lorneren.Bikes.View.Components;
using Alsanex.UnityLib.UI;
using PureMVC.Interfaces;
using UnityEngine;

namespace Lorneren.Bikes.View.Mediators
{
	public class MenuMediator : BaseMediator
	{
		public new const string NAME = "MenuMediator";

		public MenuView Menu { get { return ViewComponent as MenuView; } }

		public override IEnumerable<string> ListNotificationInterests { get { return new List<string> { "ApplicationStateChanged", "MenuStateChanged" }; } }

		//------------------------------------
		//______________________________
		public MenuMediator(MenuView aMenu) : base(NAME, aMenu) { }

		//------------------------------------
		//______________________________
		public override void OnRegister()
		{
			if(Menu == null)
			{
				Debug.LogWarning("No menu assigned.");
				return;
			}

			Menu.OnClick = HandleButtonClick;
			// Zero duration makes the menu start hidden with no visible animation.
			Menu.Hide(0, 0);
			SendNotification("RegisterText", new Lorneren.Bikes.Model.VO.TextVO("APP_MENU_MENU", Menu.Title, true));
			SendNotification("RegisterText", new Lorneren.Bikes.Model.VO.TextVO("APP_MENU_VIDEO_GALLERY", Menu.VideoTitle, true));
			SendNotification("RegisterText", new Lorneren.Bikes.Model.VO.TextVO("APP_MENU_CONTACT_A_DEALER", Menu.ContactTitle, true));
			SendNotification("RegisterText", new Lorneren.Bikes.Model.VO.TextVO("APP_MENU_BOOK_A_TEST_RIDE", Menu.BookTitle, true));
			SendNotification("RegisterText", new Lorneren.Bikes.Model.VO.TextVO("APP_MENU_SETTINGS", Menu.SettingsTitle, true));
			SendNotification("RegisterText", new Lorneren.Bikes.Model.VO.TextVO("APP_T&C'S_T&C'S", Menu.TermsTitle, true));

			// The version label is optional and is filled only when it is present.
			if (Menu.VersionTitle != null)
			{
				Menu.VersionTitle.text = Lorneren.Core.Configuration.Config.APPVersionString;
			}
		}

		//------------------------------------
		//______________________________
		public override void HandleNotification(INotification aNotification)
		{
			switch(aNotification.Name)
			{
				case "MenuStateChanged":
					// The body has to be a MenuState. The call uses the default, so menus opened
					// through notifications take the animated path.
					HandleMenuState((MenuState) aNotification.Body);
					break;
			}
		}

		//------------------------------------
		//______________________________
		void HandleMenuState(MenuState aMenu, bool aAnimated = true)
		{
            var openState = (aMenu == MenuState.Open);
            if (openState)
            {
                // Opening the menu logs the MENU page view whether or not a view is assigned.
                TheAnalyticsProxy.LogPage("MENU", null);
            }

			if (Menu != null)
			{
				if (aAnimated)
				{
                   
					if (openState)
					{
						Menu.Show();
					}
					else
					{
						Menu.Hide();
					}
				}
				else
				{
					// Passing zero arguments makes the change instant instead of animated.
					if (openState)
					{
						Menu.Show(0, 0);
					}
					else
					{
						Menu.Hide(0, 0);
					}
				}
			}
		}

		//------------------------------------
		//______________________________
		void HandleButtonClick(string aName)
		{
			LinksProxy linksProxy = Facade.RetrieveProxy("LinksProxy") as LinksProxy;
			switch (aName)
			{
				case "VideoGallery":
					Lorneren.Bikes.Model.Proxies.Analytics.AnalyticsProxy.TrackEvent("Configurator", "Video Gallery", Lorneren.Bikes.Model.Proxies.Analytics.AnalyticsProxy.GetVariantName(null));
					var youtubeLink = linksProxy.GetVideoGalleryLink();
					// The video gallery opens only when a link is set, while the dealer and
					// test-ride links go to Application.OpenURL unchecked.
					if (!string.IsNullOrEmpty(youtubeLink))
					{
						LinkManager.DoOpenYoutubeAppWrapper(youtubeLink, youtubeLink);
					}
					break;

				case "ContactDealer":
					Lorneren.Bikes.Model.Proxies.Analytics.AnalyticsProxy.TrackEvent("FindDealer", "Menu", AnalyticsProxy.GetVariantName(null));
					Application.OpenURL(linksProxy.GetFindDealerLink(true));
					break;

				case "BookTest":
					Lorneren.Bikes.Model.Proxies.Analytics.AnalyticsProxy.TrackEvent("TestRide", "Menu", AnalyticsProxy.GetVariantName(null));
					Application.OpenURL(linksProxy.GetBookLink());
					break;

				case "Settings":
					Lorneren.Bikes.Model.Proxies.Analytics.AnalyticsProxy.TrackEvent("Configurator", "Settings", Lorneren.Bikes.Model.Proxies.Analytics.AnalyticsProxy.GetVariantName(null));
					SendNotification("ShowSettings");
					break;

				case "Terms":
					Lorneren.Bikes.Model.Proxies.Analytics.AnalyticsProxy.TrackEvent("Configurator", "Terms", Lorneren.Bikes.Model.Proxies.Analytics.AnalyticsProxy.GetVariantName(null));
					SendNotification("ShowTerms");
					break;

				case "Close":
                    // Closing logs the current screen as a page view, then requests the close via
                    // SetMenuState. The view itself is hidden only in HandleMenuState, when
                    // MenuStateChanged arrives.
                    TheAnalyticsProxy.LogPage(AnalyticsProxy.GetScreenName(), null);
					SendNotification("SetMenuState", MenuState.Close);
					break;
			}
		}
	}
}
