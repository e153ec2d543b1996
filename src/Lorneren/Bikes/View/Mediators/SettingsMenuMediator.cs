/*
 * Shows the settings menu in the SettingsMenu state and hides it in every other state, disposing
 * the view once hiding finishes. Showing activates and populates the view, registers its
 * localizable texts, then shows at once, since no image is loaded first. On registration the app
 * version string is written into the optional version label. Each button is tracked in analytics
 * and either returns to the range menu or sends a language-settings or terms notification.
 */
using System;
using System.Collections.Generic;
using Lorneren.Bikes.View.Components;
using PureMVC.Interfaces;
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.Model.Enums;
using RSG;
using UnityEngine;
using UnityEngine.UI;
using Lorneren.Core.Configuration;
using Lorneren.Bikes.Model.VO;
using Lorneren.Bikes.Model.Proxies.Analytics;

namespace Lorneren.Bikes.View.Mediators
{
	public class SettingsMenuMediator : BaseMediator
	{

		#region Constants
		public const string NAME = "SettingsMenuMediator";

		#endregion


		#region variables

		/// <summary>
		/// Null when the view component is not a SettingsMenuView. The guards in OnRegister and
		/// HandleApplicationState depend on that.
		/// </summary>
		public SettingsMenuView Menu
		{
			get { return ViewComponent as SettingsMenuView; }
		}

        public override IEnumerable<string> ListNotificationInterests
        {
            get
            {
                return new List<string>()
                    {
					ApplicationStateChangeNotification
                    };
            }
        }

		#endregion


		#region Constructors

		public SettingsMenuMediator(SettingsMenuView aMenu) : base(NAME, aMenu)
		{
		}


		#endregion


		#region IMediator Interface
		public override void OnRegister()
		{
			if(Menu == null)
			{
				Debug.LogWarning("No menu assigned.");
				return;
			}

			// The menu is wired, then hidden instantly so it stays hidden until SettingsMenu is
			// entered. With no menu, none of this runs.
			Menu.OnClick = HandleButtonClick;
			Menu.Hidden += HandleHidden;
			Menu.Hide(0.0f, 0.0f);

			// The version label is optional in the view.
			if(Menu.versionText != null) {
				Menu.versionText.text = Config.APPVersionString;
			}
		}

        public override void HandleNotification(INotification aNotification)
        {
            string aName = aNotification.Name;

            switch (aName)
            {
				case ApplicationStateChangeNotification:
					HandleApplicationState((ApplicationState)aNotification.Body);
                    break;
            }
        }

		#endregion


		#region variables

		/// <summary>
		/// Texts are registered after Populate so the registered Text objects are the ones the
		/// populated view shows.
		/// </summary>
		protected void PopulateView()
		{
			Menu.gameObject.SetActive(true);
			Menu.Populate();

			Dictionary<string,Text> textDict = Menu.GetLocalizableText();
			foreach (KeyValuePair<string,Text> kvp in textDict) 
			{
				SendNotification (RegisterTextNotification, new TextVO (kvp.Key, kvp.Value, true));
			}
			Menu.Show(0.3f, 0.0f);
		}

        /// <summary>
        /// HandleNotification always uses the animated path, where entering repopulates and leaving
        /// hides over 0.2.
        /// </summary>
        protected void HandleApplicationState(ApplicationState aState, bool aAnimate = true)
        {
            bool isSettingsMenuState = aState == ApplicationState.SettingsMenu;

            if (Menu != null)
            {
                if (aAnimate)
                {
                    if (isSettingsMenuState)
                    {
                        PopulateView();
                    }
                    else
                    {
						Menu.Hide(0.2f, 0.0f);
                    }
                }
                else
                {
                    if (isSettingsMenuState)
                    {
                        Menu.Show();
                    }
                    else
                    {
                        Menu.Hide();
                    }
                }
            }
        }		

		/// <summary>
		/// Disposal after each hide means every entry rebuilds the view through PopulateView.
		/// </summary>
		private void HandleHidden(System.Object aSender, System.EventArgs aEventArgs)
        {
			if (Menu == null)
            {
				return;
			}

			Menu.Dispose();
		}

		/// <summary>
		/// Unlisted names are ignored. CloseSettings leads back to RangeMenu, which the range menu
		/// mediator handles by repopulating itself.
		/// </summary>
		private void HandleButtonClick(string aName)
		{
			LinksProxy theLinksProxy = (LinksProxy)Facade.RetrieveProxy(LinksProxy.NAME);

			switch (aName)
			{
				case "CloseSettings":
					AnalyticsProxy.TrackEvent (AnalyticsProxy.CategoryRange, AnalyticsProxy.LabelCloseSettings, AnalyticsProxy.GetVariantName (null));
					SendNotification (SetApplicationStateNotification, ApplicationState.RangeMenu);
					break;

				case "LANGUAGE":
					AnalyticsProxy.TrackEvent (AnalyticsProxy.CategoryConfigurator, AnalyticsProxy.LabelLanguage, AnalyticsProxy.GetVariantName (null));
					SendNotification (ShowSettingsNotification);
					break;
				case "TERMS":
					AnalyticsProxy.TrackEvent (AnalyticsProxy.CategoryConfigurator, AnalyticsProxy.LabelTerms, AnalyticsProxy.GetVariantName (null));
					SendNotification (ShowTermsNotification);
					break;
			}
		}


		#endregion
	}
}
