/*
 * Drives the user menu. On registration it sets kiosk mode, the click callback and the starting
 * state, hides the menu, and registers its two call-to-action labels for text. State and bike
 * changes decide through OnStateChange whether the menu may show, and store that in ShouldShow.
 * CheckShowState then combines ShouldShow with landscape orientation and product configurability
 * before showing or hiding. Button clicks are tracked for analytics and turned into state changes
 * or external links.
 */
using System.Collections.Generic;
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.Model.Proxies.Analytics;
using Lorneren.Bikes.Model.VO;
using Lorneren.Bikes.Configuration;
using Lorneren.Bikes.Model;
using Lorneren.Bikes.View.Components.UserMenu;
using Alsanex.UnityLib.UI;
using PureMVC.Interfaces;
using UnityEngine;

namespace Lorneren.Bikes.View.Mediators
{
    public class UserMenuMediator : BaseMediator
    {
        public new const string NAME = "UserMenuMediator";

        /// <summary>
        /// Written by OnStateChange and read by CheckShowState; orientation changes reuse the last
        /// value without recomputing it.
        /// </summary>
        protected bool ShouldShow = false;

        public UserMenuView UserMenu { get { return ViewComponent as UserMenuView; } }

        public override IEnumerable<string> ListNotificationInterests
        {
            get
            {
                return new List<string>()
                {
                    ApplicationNotifications.ApplicationStateChanged,
                    ApplicationNotifications.BikeChanged,
                    ApplicationNotifications.ScreenOrientationChanged
                };
            }
        }

        public UserMenuMediator(UserMenuView aViewComponent) : base(NAME, aViewComponent) { }

        #region Overrides

        public override void OnRegister()
        {
            if (UserMenu == null)
            {
                Debug.LogWarning("No UserMenuView assigned.");
                // Without a view, registration stops here, so no click handler, state or text
                // labels are set up.
                return;
            }

            LocalizationProxy tLocProxy = Facade.RetrieveProxy(LocalizationProxy.NAME) as LocalizationProxy;
            UserMenu.SetKioskMode(tLocProxy.KioskMode);

            UserMenu.OnClick = HandleButtonClick;

            ApplicationProxy tAppProxy = (ApplicationProxy)Facade.RetrieveProxy(ApplicationProxy.NAME);
            UserMenu.SetApplicationState(tAppProxy.State);

            // Starts hidden with a zero duration and becomes visible only after a state or bike
            // notification sets ShouldShow.
            UserMenu.Hide(0);
            // Registers the two button labels under the APP_CTA_DEALER and APP_CTA_TESTRIDE keys
            // so that the RegisterText handler can fill in their text.
            SendNotification(NotificationKeys.RegisterText, new TextVO("APP_CTA_DEALER", UserMenu.CTADealerButtonLabel, true));
            SendNotification(NotificationKeys.RegisterText, new TextVO("APP_CTA_TESTRIDE", UserMenu.CTARideButtonLabel, true));
        }

        public override void HandleNotification(INotification aNotification)
        {
            switch (aNotification.Name)
            {
                case ApplicationNotifications.BikeChanged:
                    // A bike change updates the added-item counter and then re-runs the state
                    // check against the current state.
                    UserMenu.UpdateItemCounters(TheConfigureProxy.GetAddedCount(), false);
                    OnStateChange(TheApplicationProxy.State);
                    break;

                case ApplicationNotifications.ApplicationStateChanged:
                    OnStateChange(TheApplicationProxy.State);
                    break;

                case ApplicationNotifications.ScreenOrientationChanged:
                    // Orientation only affects the landscape test, so visibility is rechecked with
                    // the existing ShouldShow.
                    CheckShowState();
                    break;
            }
        }
        #endregion

        protected void HandleApplicationState(ApplicationState aState, bool aAnimate = true)
        {
            CheckShowState();
        }

        private void CheckShowState()
        {
            // The menu shows only when all of these hold: ShouldShow is set, the orientation is
            // landscape, and either the model or the variant colour is configurable. Any failed
            // test hides it with the same 0.3 duration.
            if (ShouldShow && TheApplicationProxy.IsLandscapeOrientation())
            {
                if (TheProductDataProxy.IsModelConfigurable() || TheProductDataProxy.IsVariantColorConfigurable())
                {
                    UserMenu.Show(0.3F, 0f);
                    // The menu's state is refreshed only when it is shown, so a hidden menu keeps
                    // the last state it received.
                    UserMenu.SetApplicationState(TheApplicationProxy.State);
                }
                else
                {
                    UserMenu.Hide(0.3F, 0f);
                }
            }
            else
            {
                UserMenu.Hide(0.3F, 0f);
            }
        }

        private void OnStateChange(ApplicationState state)
        {
            switch (state)
            {
                // The configure states, CountrySelect and Explore allow the menu; AR, Models and
                // every other state hide it.
                case ApplicationState.Configure:
                case ApplicationState.ConfigureColor:
                case ApplicationState.ConfigureDetails:
                case ApplicationState.ConfigurePacksDetail:
                case ApplicationState.ConfigurePacksList:
                case ApplicationState.ConfigureCategoryList:
                case ApplicationState.CountrySelect:
                    ShouldShow = true;
                    break;

                case ApplicationState.Explore:
                    ShouldShow = true;

                    break;

                case ApplicationState.AR:
                case ApplicationState.Models:

                default:
                    ShouldShow = false;
                    break;
            }

            CheckShowState();
        }

        private void HandleButtonClick(string aName)
        {
            switch (aName)
            {
                // Each button sends an analytics event tagged with the current variant name before
                // acting. The two configurator buttons change the application state, and the
                // dealer and test-ride buttons open links from the links proxy. Unknown names are
                // ignored.
                case "ShopListButton":
                    AnalyticsProxy.TrackEvent("Configurator", "AddToBasket", AnalyticsProxy.GetVariantName());
                    SendNotification(NotificationKeys.SetApplicationState, ApplicationState.ShopList);
                    break;
                case "ConfigureButton":
                    AnalyticsProxy.TrackEvent("Configurator", "Configure", AnalyticsProxy.GetVariantName());
                    SendNotification(NotificationKeys.SetApplicationState, ApplicationState.Configure);
                    break;
                case "DealerButton":
                    AnalyticsProxy.TrackEvent("FindDealer", "ShopList", AnalyticsProxy.GetVariantName());
                    SendNotification(NotificationKeys.OpenExternalLink, TheLinksProxy.GetFindDealerLink(true));
                    break;
                case "TestRideButton":
                    AnalyticsProxy.TrackEvent("TestRide", "ShopList", AnalyticsProxy.GetVariantName());
                    SendNotification(NotificationKeys.OpenExternalLink, TheLinksProxy.GetBookLink());
                    break;
            }
        }
    }
}
