/*
 * Base class for the app's mediators. It re-exposes the notification names from LornerenBikesNotes
 * as protected constants and gives properties that fetch each proxy from the facade by its
 * registered name. Lookups run on every property access and are not cached, so a proxy registered
 * after the mediator is still found. A name here must match the name the proxy was registered
 * under, or the property returns null.
 */
using Lorneren.Bikes.Controller.Notes;
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.Model.Proxies.Analytics;
using Lorneren.Bikes.Model.Proxies.ProductData;
using Lorneren.Core.Model.Proxies.Loading;
using PureMVC.Patterns;

namespace Lorneren.Bikes.View.Mediators
{
	public class BaseMediator : Mediator
	{
		protected const string ApplicationStateChangeNotification = LornerenBikesNotes.APPLICATION_STATE_CHANGED;
		protected const string SetApplicationStateNotification = LornerenBikesNotes.SET_APPLICATION_STATE;
		protected const string ScreenOrientationChangedNotification = LornerenBikesNotes.SCREEN_ORIENTATION_CHANGED;
		protected const string ShareNotification = LornerenBikesNotes.SHARE;
		protected const string ARStoppingNotification = LornerenBikesNotes.AR_STOPPING;
		protected const string ARStoppedNotification = LornerenBikesNotes.AR_STOPPED;
		protected const string BikeChangedNotification = LornerenBikesNotes.BIKE_CHANGED;
		protected const string BikeFeatureChangedNotification = LornerenBikesNotes.BIKE_FEATURE_CHANGED;
		protected const string SceneTextureChangedNotification = LornerenBikesNotes.SCENE_TEXTURE_CHANGED;
		protected const string BackgroundImageChangedNotification = LornerenBikesNotes.BACKGROUND_IMAGE_CHANGED;
		protected const string RegisterTextNotification = LornerenBikesNotes.REGISTER_TEXT;
		protected const string OpenExternalLinkNotification = LornerenBikesNotes.OPEN_EXTERNAL_LINK;
		protected const string RangeCategorySelectedNotification = LornerenBikesNotes.RANGE_CATEGORY_SELECTED;
		protected const string RangeCategoryClosedNotification = LornerenBikesNotes.RANGE_CATEGORY_CLOSED;
		protected const string ShowActivityIndicatorNotification = LornerenBikesNotes.SHOW_ACTIVITY_INDICATOR;
		protected const string HideActivityIndicatorNotification = LornerenBikesNotes.HIDE_ACTIVITY_INDICATOR;
		protected const string ShowSettingsNotification = LornerenBikesNotes.SHOW_SETTINGS;
		protected const string ShowTermsNotification = LornerenBikesNotes.SHOW_TERMS;

		/// <summary>
		/// The "as" casts return null when the proxy is missing or of another type.
		/// </summary>
		protected TexturesProxy TheTexturesProxy => Facade.RetrieveProxy("TexturesProxy") as TexturesProxy;
		protected LinksProxy TheLinksProxy => Facade.RetrieveProxy("LinksProxy") as LinksProxy;
		protected AssetMappingProxy TheAssetMappingProxy => Facade.RetrieveProxy("AssetMappingProxy") as AssetMappingProxy;
		/// <summary>
		/// Looked up under "LoadAssetBundlesProxy", not under the type's own name.
		/// </summary>
		protected AssetBundlesProxy TheAssetBundlesProxy =>  Facade.RetrieveProxy("LoadAssetBundlesProxy") as AssetBundlesProxy;
		protected ApplicationProxy TheApplicationProxy => Facade.RetrieveProxy("ApplicationProxy") as ApplicationProxy;
		protected ProductDataProxy TheProductDataProxy => Facade.RetrieveProxy("ProductDataProxy") as ProductDataProxy;
		protected BikeProxy TheBikeProxy => Facade.RetrieveProxy("BikeProxy") as BikeProxy;
		protected PricingProxy ThePricingProxy => Facade.RetrieveProxy("PricingProxy") as PricingProxy;
		/// <summary>
		/// The direct casts return null for a missing proxy but throw InvalidCastException if the
		/// name holds another type.
		/// </summary>
		protected AnalyticsProxy TheAnalyticsProxy => (AnalyticsProxy)Facade.RetrieveProxy("AnalyticsProxy");
		protected LocalizationProxy TheLocalizationProxy => (LocalizationProxy)Facade.RetrieveProxy("LocalizationProxy");
		protected ConfigureProxy TheConfigureProxy => (ConfigureProxy)Facade.RetrieveProxy("ConfigureProxy");
		protected MediaProxy TheMediaProxy => Facade.RetrieveProxy("MediaProxy") as MediaProxy;
		protected AccessoryCatalogueProxy TheCatalogueProxy => Facade.RetrieveProxy("AccessoryCatalogueProxy") as AccessoryCatalogueProxy;
		protected OnBoardingProxy TheOnBoardingProxy => Facade.RetrieveProxy("OnBoardingProxy") as OnBoardingProxy;
		protected ARProxy TheARProxy => Facade.RetrieveProxy("ARProxy") as ARProxy;
		
		/// <summary>
		/// Used by mediators that have no view component.
		/// </summary>
		public BaseMediator(string aName) : base(aName)
		{
		}

		public BaseMediator(string aName, object aViewComponent) : base(aName, aViewComponent)
		{
		}
	}
}
