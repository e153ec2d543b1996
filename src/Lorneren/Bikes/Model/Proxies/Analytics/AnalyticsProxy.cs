/*
 * Wraps Firebase Analytics as a proxy registered under NAME, along with string constants for
 * event, category and screen names. OnRegister checks Firebase dependencies asynchronously. Once
 * they are available, it enables collection, stores the default app and replays the events queued
 * in the meantime. Until firebaseApp is set, LogEvent queues events in _CachedEvents, while
 * LogPage drops page views. Static helpers fetch the registered proxy from the application facade
 * and pass calls on to it, doing nothing when it is not registered; GetScreenName turns the
 * application state into a screen name.
 */
using System;
using System.Collections.Generic;
using Firebase;
using Firebase.Analytics;
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.Model.VO;
using Alsanex.UnityLib.Utilities.Logging;
using UnityEngine;

namespace Lorneren.Bikes.Model.Proxies.Analytics
{
	public class AnalyticsProxy : BaseProxy
	{
		public const string NAME = "AnalyticsProxy";
		/// <summary>
		/// An event queued while Firebase is not ready; each instance carries either a text value
		/// or a number, depending on which constructor built it.
		/// </summary>
		protected class EventData
		{
			public string EventName;
			public string Property;

			public string Value;
			/// <summary>
			/// Left at zero by the text constructor; the replay treats any non-zero number as a
			/// numeric event and everything else as text.
			/// </summary>
			public double ValueNumber;

			public EventData(string aEvent, string aProp, string aValue)
			{
				EventName = aEvent;
				Property = aProp;
				Value = aValue;
			}
			public EventData(string aEvent, string aProp, double aValue)
			{
				EventName = aEvent;
				Property = aProp;
				ValueNumber = aValue;
			}
		}

		/// <summary>
		/// Stays null until the dependency check succeeds; LogEvent and LogPage read null as
		/// meaning Firebase is not ready.
		/// </summary>
		public FirebaseApp firebaseApp;

		/// <summary>
		/// Filled in call order while Firebase is not ready, and emptied after the replay.
		/// </summary>
		protected List<EventData> _CachedEvents = new List<EventData>();

		public const string CAT_APPLOGS 			= "AppLogs";
		public const string CAT_APPSTATS 			= "AppStats";

		public const string CAT_CONFIGURATOR 		= "Configurator";

		public const string CAT_TEST_RIDE 			= "TestRide";

		public const string CAT_DEALER_LINK 		= "FindDealer";

		public const string CAT_RANGE 				= "Range";

		public const string CAT_ACCESSORY_CATALOG 	= "AccessoryCatalogue";

		public const string CAT_VIDEOS 				= "Videos";

		public const string CAT_ONBOARDING	 		= "OnBoarding";

		/// <summary>
		/// These aliases hold the same value as CAT_CONFIGURATOR, so events sent under either name
		/// land in the same category.
		/// </summary>
		public const string CATEGORY_CONFIGURATOR 	= CAT_CONFIGURATOR;
		public const string CategoryConfigurator 	= CAT_CONFIGURATOR;
		public const string CategoryRange 			= CAT_RANGE;
		public const string CategoryFindDealer 		= CAT_DEALER_LINK;

		/// <summary>
		/// A const may refer to ACTION_MENU even though it is declared further down; both resolve
		/// to the same value.
		/// </summary>
		public const string LabelMenu 				= ACTION_MENU;
		public const string LabelOpenSettings 		= "OpenSettings";
		public const string LabelCloseSettings 		= "CloseSettings";
		public const string LabelLanguage 			= "Language";
		public const string LabelTerms 				= "Terms";
		public const string LabelBikeVideos 		= "BikeVideos";

		public const string ACTION_SHARE_PHOTO 			= "Share";
		public const string ACTION_ENTRY 				= "Entry";
		public const string ACTION_SHOPLIST 			= "ShopList";
		public const string ACTION_CONFIGURE 			= "Configure";
		public const string ACTION_CONFIGURE_ADD 		= "AddPart";
		public const string ACTION_CONFIGURE_REMOVE 	= "RemovePart";
		public const string ACTION_CONFIGURE_COLOUR 	= "SelectColour";
		public const string ACTION_CONFIGURE_VARIANT 	= "SelectVariant";
		public const string ACTION_USP 					= "SelectUSP";

		public const string ACTION_MENU 				= "Menu";

        public const string ACTION_SAVE 				= "Save";

		public const string ACTION_START 				= "Start";

		public const string ACTION_CONFIGURE_MENU = "Share";
		public const string ACTION_CHANGE_COUNTRY = "ChangeCountry";

        public const string ACTION_STARTUP_LOAD_TIME = "StartupLoadTime";
        public const string ACTION_CONTENT_LOAD_TIME = "ContentLoadTime";
		public const string ACTION_BIKE_DOWNLOAD_TIME = "BikeDownloadTime";
        public const string ACTION_BIKE_LOAD_TIME = "BikeLoadTime";
		public const string ACTION_FPS = "FPS";
        public const string ACTION_AR_START = "ARStart";
        public const string ACTION_AR_ERROR = "ARError";
		public const string ACTION_AR_STOP = "ARStop";
		public const string ACTION_AR_TIME = "ARTime";
        public const string ACTION_DELETE_BIKE = "DeleteBike";
        public const string ACTION_DOWNLOAD_BIKE = "DownloadBike";

        public const string ACTION_AC_FILTER = "ACFilter";
        public const string ACTION_AC_VIEW_ITEMS = "ACViewItems";
        public const string ACTION_AC_CLEAR_ALL = "ACClearAll";
        public const string ACTION_AC_SELECT = "ACSelect";

        public const string ACTION_VIDEO_SELECT = "VideoSelect";

        public const string ACTION_ONBOARDING_WATCHED	= "OnBoardingWatched";
        public const string ACTION_ONBOARDING_SKIP		= "OnBoardingSkip";

        public const string SCREEN_MENU 		= "MENU";
        public const string SCREEN_SHARE 		= "SCREEN_SHARE";
		public const string SCREEN_SETTINGS 	= "SETTINGS";
		public const string SCREEN_EXPLORE 		= "EXPLORE";
		public const string SCREEN_AR 			= "AR";

        public const string SCREEN_CONFIG 			= "CONFIG";
        public const string SCREEN_CONFIG_PACKS 	= "PACKS";
        public const string SCREEN_CONFIG_COMFORT 	= "COMFORT";
        public const string SCREEN_CONFIG_COLOR 	= "COLOUR";
        public const string SCREEN_CONFIG_LUGGAGE 	= "LUGGAGE";
        public const string SCREEN_CONFIG_PROTECTION 	= "PROTECTION";
        public const string SCREEN_CONFIG_DECORATION 	= "DECORATION";
        /// <summary>
        /// These screen names are private static fields rather than constants, and are only reached
        /// through GetScreenName.
        /// </summary>
        private static string SCREEN_CONFIG_OTHER 	= "CONFIG_OTHER";

        private static string SCREEN_CATEGORIES 	= "CATEGORIES";
        private static string SCREEN_ACCESSORY_CATALOGUE 	= "ACCESSORY_CATALOGUE";
        private static string SCREEN_MODELS 		= "MODELS";
        private static string SCREEN_RANGE 		= "RANGE";
        private static string SCREEN_ENTRY 		= "ENTRY";
        public const string SCREEN_SHOPLIST 	= "ITEMS";
        public const string SCREEN_TERMS 		= "TERMS";
        public const string SCREEN_VIDEOS 		= "VIDEO_GALLERY";
        private static string SCREEN_ONBOARDING 	= "ONBOARDING";

        public const string SCREEN_CONFIGURE_DETAILS 	= "CONFIG_ACCESSORY";

        public AnalyticsProxy() : base(NAME)
		{
			
		}

        public override void OnRegister()
        {
            // The check completes asynchronously, so events logged before the continuation runs
            // are queued rather than sent.
            FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith (task => {
				
				var dependencyStatus = task.Result;
				if (dependencyStatus == DependencyStatus.Available) 
				{
					// Create and hold a reference to your FirebaseApp, i.e.
					FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
					// Set before the replay loop, so the LogEvent calls inside it send directly.
					// Otherwise they would queue again into the list being enumerated, which would
					// throw.
					firebaseApp = FirebaseApp.DefaultInstance;
					if(firebaseApp != null)
					{
						DebugLogger.LogWarning("Starting FirebaseApp: " + firebaseApp.Name + " - ProjectId: " + firebaseApp.Options.ProjectId);

						// Check if we need to send any cached events first.
						foreach(var cachedEvent in _CachedEvents)
						{
							// Example: an event queued with 2.5 is replayed through the numeric
							// overload, and one queued with a text value goes through the text
							// overload.
							if(cachedEvent.ValueNumber != 0)
								LogEvent(cachedEvent.EventName, cachedEvent.Property, cachedEvent.ValueNumber);
							else
								LogEvent(cachedEvent.EventName, cachedEvent.Property, cachedEvent.Value);
						}
						_CachedEvents.Clear();
					}
				} 
				else 
				{
					DebugLogger.LogWarning(System.String.Format(
						"Could not resolve all Firebase dependencies: {0}", dependencyStatus));
					// Firebase Unity SDK is not safe to use here.
				}
			});
        }

        public void LogPage(string aScreenTitle, string aScreenClass = null)
        {
            // Page views are not queued, so screens shown before Firebase is ready are not
            // recorded.
            if(firebaseApp == null)
			{
				DebugLogger.LogWarning("firebaseApp is NULL");
                return;
			}

			DebugLogger.LogWarning("Firebase.SetCurrentScreen: " + aScreenTitle + " - " + aScreenClass);
			FirebaseAnalytics.SetCurrentScreen (aScreenTitle, aScreenClass);
		}

		public void LogEventCountry(string aCategory)
		{
			// The country event sends the market code upper-cased, while the language event below
			// sends it unchanged.
			LogEvent (aCategory, "CountrySelected", TheLocalizationProxy.Market.ToUpper());
		}
		public void LogEventLanguage(string aCategory)
		{
			LogEvent (aCategory, "LanguageSelected", TheLocalizationProxy.Market);
		}
        public void LogEvent(string aEvent, string aProperty, string aValue = null)
		{
			// Example: an event logged at start-up, before the dependency check finishes, is
			// stored here and sent later from OnRegister's continuation.
			if (firebaseApp == null) 
			{
				_CachedEvents.Add( new EventData(aEvent, aProperty, aValue) );
				return;
			}

			DebugLogger.LogWarning("LogEvent: " + aEvent + " - " + aProperty + " - " + aValue);
			FirebaseAnalytics.LogEvent (aEvent, aProperty, aValue);
		}
		public void LogEvent(string aEvent, string aProperty, double aValue = 0)
		{
			if (firebaseApp == null) 
			{
				_CachedEvents.Add( new EventData(aEvent, aProperty, aValue) );
				return;
			}

			DebugLogger.LogWarning("LogEvent: " + aEvent + " - " + aProperty + " - " + aValue);
            FirebaseAnalytics.LogEvent(aEvent, aProperty, aValue);
        }
		public static string GetVariantName(string aFallback = null)
		{
			BikeProxy _BikeProxy = ApplicationFacade.GetInstance().RetrieveProxy("BikeProxy") as BikeProxy;
			// The default result is the fallback, or an empty string when no fallback is given.
			string variantName = aFallback != null ? aFallback : "";
			try
			{
				// A missing bike or variant keeps the fallback. Any exception, such as a missing
				// BikeProxy, is logged and also returns the fallback.
				variantName = _BikeProxy.Bike != null && _BikeProxy.Bike.Variant != null ? _BikeProxy.Bike.Variant.ID : variantName;
			}
			catch(Exception e)
			{
				Debug.LogWarning(e.Message);
			}
			return variantName;
		}

		public static string GetScreenName()
		{
			ApplicationProxy appProxy = ApplicationFacade.GetInstance().RetrieveProxy("ApplicationProxy") as ApplicationProxy;
			var appState = appProxy.State;
			// Several states share a name: CountrySelect and SettingsMenu both give SETTINGS, and
			// both pack states give PACKS.
			switch(appState)
			{
				case ApplicationState.CountrySelect					: return AnalyticsProxy.SCREEN_SETTINGS;
				case ApplicationState.Models 						: return AnalyticsProxy.SCREEN_MODELS;
				case ApplicationState.Categories 					: return AnalyticsProxy.SCREEN_CATEGORIES;
                case ApplicationState.Explore 						: return AnalyticsProxy.SCREEN_EXPLORE;
                case ApplicationState.AR 							: return AnalyticsProxy.SCREEN_AR;
				case ApplicationState.Configure 					: return AnalyticsProxy.SCREEN_CONFIG;
				case ApplicationState.ConfigurePacksDetail			:
				case ApplicationState.ConfigurePacksList 			: return AnalyticsProxy.SCREEN_CONFIG_PACKS;
				case ApplicationState.ConfigureColor 				: return AnalyticsProxy.SCREEN_CONFIG_COLOR;
				case ApplicationState.ConfigureCategoryList 		:   ConfigureProxy configureProxy = 
                        ApplicationFacade.GetInstance().RetrieveProxy("ConfigureProxy") as ConfigureProxy;
					// The category list screen is named after the current accessory category,
					// upper-cased; for example, "luggage" gives "LUGGAGE". With no category
					// selected it gives CONFIG_OTHER.
					if (configureProxy.CurrentAccessoryCategoryID == null)
						return AnalyticsProxy.SCREEN_CONFIG_OTHER;
					return configureProxy.CurrentAccessoryCategoryID.ToUpper();
				case ApplicationState.ShopList 						: return AnalyticsProxy.SCREEN_SHOPLIST;
				case ApplicationState.ConfigureDetails				: return AnalyticsProxy.SCREEN_CONFIGURE_DETAILS;
				case ApplicationState.RangeMenu						: return AnalyticsProxy.SCREEN_ENTRY;
				case ApplicationState.RangeSelect					: return AnalyticsProxy.SCREEN_RANGE;
				case ApplicationState.BikeVideos					: return AnalyticsProxy.SCREEN_VIDEOS;
				case ApplicationState.AccessoriesCatalogue			: return AnalyticsProxy.SCREEN_ACCESSORY_CATALOGUE;
				case ApplicationState.OnBoarding					: return AnalyticsProxy.SCREEN_ONBOARDING;
            	case ApplicationState.SettingsMenu					: return AnalyticsProxy.SCREEN_SETTINGS;
            }
			// States not listed above fall through to a warning and an empty screen name.
			Debug.LogWarning("No screen name defined for state: " + appProxy.State);
			return "";
		}

        public static void TrackEvent(string aEvent, string aProperty, string aValue = null)
        {
            // These static entry points let callers log without holding the proxy. They do nothing
            // when the proxy is not registered, and otherwise share LogEvent's queuing.
            AnalyticsProxy proxy = ApplicationFacade.GetInstance().RetrieveProxy (NAME) as AnalyticsProxy;
            if(proxy == null)
                return;
            
            proxy.LogEvent(aEvent, aProperty, aValue);
        }
		
        public static void TrackEvent(string aEvent, string aProperty, double aValue = 0.0)
        {
            AnalyticsProxy proxy = ApplicationFacade.GetInstance().RetrieveProxy (NAME) as AnalyticsProxy;
            if(proxy == null)
                return;

            proxy.LogEvent(aEvent, aProperty, aValue);
        }

        public static void TrackPage(string aScreenTitle)
        {
            AnalyticsProxy proxy = ApplicationFacade.GetInstance().RetrieveProxy (NAME) as AnalyticsProxy;
            if(proxy == null)
                return;
            
            // No screen class is passed, so only the title reaches LogPage.
            proxy.LogPage(aScreenTitle);
        }
    }
}
