/*
 * Drives the range menu view from application-state notifications. Entering the RangeMenu state
 * activates and populates the view, registers its localizable texts, loads a background image and
 * then shows the view. Any other state hides it. The image comes from the last stored bike model,
 * or from a random model when there is none. Button names from the view map to an analytics call
 * plus either a state change or an external-link notification. Once the view reports it has
 * finished hiding, it is disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Lorneren.Bikes.View.Components;
using PureMVC.Interfaces;
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.Model.Enums;
using RSG;
using UnityEngine;
using UnityEngine.UI;
using Lorneren.Core.Configuration;
using Lorneren.Bikes.Configuration;
using Lorneren.Bikes.Model.VO;
using Lorneren.Bikes.Model.Proxies.Analytics;

namespace Lorneren.Bikes.View.Mediators
{
	public class RangeMenuMediator : BaseMediator
	{

		#region Constants
		public const string NAME = "RangeMenuMediator";

		#endregion


		#region variables

		/// <summary>
		/// Null when the view component is not a RangeMenuView. OnRegister and
		/// HandleApplicationState check for that, so the mediator then does nothing.
		/// </summary>
		public RangeMenuView Menu
        {
			get { return ViewComponent as RangeMenuView; }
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

		public RangeMenuMediator(RangeMenuView aMenu) : base(NAME, aMenu)
		{
		}


		#endregion


		#region IMediator Interface
		/// <summary>
		/// Wires the click callback and Hidden event, then hides at once with zero timings so the
		/// menu stays hidden until a RangeMenu state arrives. With no view, nothing is wired.
		/// </summary>
		public override void OnRegister()
		{
			if(Menu == null)
			{
				Debug.LogWarning("No menu assigned.");
				return;
			}

			Menu.OnClick = HandleButtonClick;
			Menu.Hidden += HandleHidden;
			Menu.Hide(0.0f, 0.0f);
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
		/// The game object is activated and populated before the texture request. Showing waits
		/// until the request settles, so the view appears once whether the image loads or not.
		/// </summary>
		protected void PopulateView()
		{
			Menu.gameObject.SetActive(true);
			Menu.Populate ();

			Dictionary<string,Text> textDict = Menu.GetLocalizableText ();
			foreach (KeyValuePair<string,Text> kvp in textDict) 
			{
				// Each key/Text pair from the view is registered separately. The key identifies
				// the string and the Text receives it.
				SendNotification (RegisterTextNotification, new TextVO (kvp.Key, kvp.Value, true));
			}

			string theImageUrl = null;

			// The stored bike name is matched against Models by Name. An empty name or no match
			// leaves theImageUrl null.
			string theLastStoredModel = TheBikeProxy.GetLastStoredBike ();
			if (!string.IsNullOrEmpty (theLastStoredModel)) {
				BikeConfiguration.Model theBikeModel = TheBikeProxy.Models.Find (m => m.Name == theLastStoredModel );
				if (theBikeModel != null) {
					theImageUrl = theBikeModel.backgroundUrl;
				}
			}

			// Fallback picks any model at random. For example, with 4 models Next(4) returns 0 to
			// 3, and that model's backgroundUrl is used.
			if (theImageUrl == null) {
				System.Random theRandom = new System.Random ();
				int theRandomIndex = theRandom.Next (TheBikeProxy.Models.Count);
				theImageUrl = TheBikeProxy.Models.ElementAt (theRandomIndex).backgroundUrl;
			}

			// Progress reports are ignored; only completion or failure matters here.
			TheTexturesProxy.GetTexture (theImageUrl, TextureType.Category, false, (float progress) => {
			})
            .Then(delegate (Texture2D texture) {
				Menu.SetImage(texture);
				ShowView();
			})
            .Catch(delegate (Exception e) {
				// The view is still shown on failure, just without a new image, so the menu does
				// not stay hidden.
				ShowView();
                Debug.LogWarning("No media loaded for: " + theImageUrl + " - " + e.Message);
			}
				);
		}

        protected void ShowView()
        {
            Menu.Show(0.3f, 0.3f);
        }

        /// <summary>
        /// Only the default animated path is reached from HandleNotification. The non-animated
        /// branch shows or hides without populating.
        /// </summary>
        protected void HandleApplicationState(ApplicationState aState, bool aAnimate = true)
        {
            bool isRangeMenuState = aState == ApplicationState.RangeMenu;

            if (Menu != null)
            {
                if (aAnimate)
                {
                    if (isRangeMenuState)
                    {
                        PopulateView();
                    }
                    else
                    {
                        Menu.Hide(0.3f, 0.05f);
                    }
                }
                else
                {
                    if (isRangeMenuState)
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
		/// Disposes the view after every completed hide, so PopulateView rebuilds it on the next
		/// entry.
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
		/// Names not listed are ignored. The links proxy is fetched on each click but read only for
		/// DEALER, whose link is sent for opening outside the app. ACCESSORIES logs a page view
		/// rather than tracking an event.
		/// </summary>
		private void HandleButtonClick(string aName)
		{
			LinksProxy theLinksProxy = (LinksProxy)Facade.RetrieveProxy(LinksProxy.NAME);

			switch (aName)
            {
			case "OpenSettings":
				AnalyticsProxy.TrackEvent (AnalyticsProxy.CategoryRange, AnalyticsProxy.LabelOpenSettings, AnalyticsProxy.GetVariantName (null));
				SendNotification (SetApplicationStateNotification, ApplicationState.SettingsMenu);
				break;

			case "RANGE":
				AnalyticsProxy.TrackEvent (AnalyticsProxy.CategoryRange, AnalyticsProxy.LabelMenu, AnalyticsProxy.GetVariantName (null));
				SendNotification (SetApplicationStateNotification, ApplicationState.RangeSelect);
				break;

			case "ACCESSORIES":
				TheAnalyticsProxy.LogPage (AnalyticsProxy.GetScreenName (), null);
				SendNotification (SetApplicationStateNotification, ApplicationState.AccessoriesCatalogue);
				break;

			case "VIDEOS":
				AnalyticsProxy.TrackEvent (AnalyticsProxy.CategoryRange, AnalyticsProxy.LabelBikeVideos, AnalyticsProxy.GetVariantName (null));
				SendNotification (SetApplicationStateNotification, ApplicationState.BikeVideos);
				break;

			case "DEALER":
				AnalyticsProxy.TrackEvent (AnalyticsProxy.CategoryFindDealer, AnalyticsProxy.LabelMenu, AnalyticsProxy.GetVariantName (null));
				SendNotification (OpenExternalLinkNotification, theLinksProxy.GetFindDealerLink (true));
				break;
			}
		}


		#endregion
	}
}
