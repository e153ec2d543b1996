using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.Model.Proxies.Analytics;
using Lorneren.Bikes.Model.Proxies.ProductData;
using Lorneren.Core.Model.Proxies.Loading;
using PureMVC.Patterns;

namespace Lorneren.Bikes.View.Mediators
{
	/// <summary>
	/// Base mediator giving subclasses typed access to the shared proxies by registered name.
	/// </summary>
	public class BaseMediator : Mediator
	{
		/// <summary>
		/// Each property looks the proxy up again on every access. The "as" forms yield null when
		/// the proxy is missing or has another type.
		/// </summary>
		protected TexturesProxy TheTexturesProxy => Facade.RetrieveProxy("TexturesProxy") as TexturesProxy;
		protected LinksProxy TheLinksProxy => Facade.RetrieveProxy("LinksProxy") as LinksProxy;
		protected AssetMappingProxy TheAssetMappingProxy => Facade.RetrieveProxy("AssetMappingProxy") as AssetMappingProxy;
		/// <summary>
		/// This proxy is registered under "LoadAssetBundlesProxy", which does not match its type
		/// name.
		/// </summary>
		protected AssetBundlesProxy TheAssetBundlesProxy =>  Facade.RetrieveProxy("LoadAssetBundlesProxy") as AssetBundlesProxy;
		protected ApplicationProxy TheApplicationProxy => Facade.RetrieveProxy("ApplicationProxy") as ApplicationProxy;
		protected ProductDataProxy TheProductDataProxy => Facade.RetrieveProxy("ProductDataProxy") as ProductDataProxy;
		protected BikeProxy TheBikeProxy => Facade.RetrieveProxy("BikeProxy") as BikeProxy;
		protected PricingProxy ThePricingProxy => Facade.RetrieveProxy("PricingProxy") as PricingProxy;
		/// <summary>
		/// These use direct casts, so a proxy of the wrong type throws instead of giving null.
		/// </summary>
		protected AnalyticsProxy TheAnalyticsProxy => (AnalyticsProxy)Facade.RetrieveProxy("AnalyticsProxy");
		protected LocalizationProxy TheLocalizationProxy => (LocalizationProxy)Facade.RetrieveProxy("LocalizationProxy");
		protected ConfigureProxy TheConfigureProxy => (ConfigureProxy)Facade.RetrieveProxy("ConfigureProxy");
		protected MediaProxy TheMediaProxy => Facade.RetrieveProxy("MediaProxy") as MediaProxy;
		protected AccessoryCatalogueProxy TheCatalogueProxy => Facade.RetrieveProxy("AccessoryCatalogueProxy") as AccessoryCatalogueProxy;
		protected OnBoardingProxy TheOnBoardingProxy => Facade.RetrieveProxy("OnBoardingProxy") as OnBoardingProxy;
		protected ARProxy TheARProxy => Facade.RetrieveProxy("ARProxy") as ARProxy;
		
		public BaseMediator(string aName) : base(aName)
		{
		}

		public BaseMediator(string aName, object aViewComponent) : base(aName, aViewComponent)
		{
		}
	}
}
