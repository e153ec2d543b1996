/*
 * Base class for the bike app's PureMVC proxies. It gives typed access to the other proxies
 * registered with the facade. Each accessor looks its proxy up by name on every call, so nothing
 * is cached, and the result follows whatever is registered at that moment.
 */
using Lorneren.Bikes.Configuration;
using PureMVC.Patterns;

using Lorneren.Bikes.Model.VO;
using Lorneren.Bikes.Model.Enums;
using RSG;
using Lorneren.Core.Model;
using Lorneren.Core.Model.Proxies.Loading;
using Lorneren.Core.Model.Proxies;
using Lorneren.Core.Configuration;
using Lorneren.Core.Model.VO;
using Lorneren.Bikes.Model.Proxies.ProductData;
using Lorneren.Bikes.Model.Proxies.Analytics;

namespace Lorneren.Bikes.Model.Proxies
{
    public class BaseProxy : Proxy
    {
        /// <summary>
        /// Accessors using "as" return null when the proxy is missing or of another type. Those
        /// using a direct cast also return null when it is missing, but throw when the registered
        /// proxy has a different type.
        /// </summary>
        protected Core.Model.Proxies.Loading.JSONProxy TheJSONProxy { get { return (Core.Model.Proxies.Loading.JSONProxy)Facade.RetrieveProxy("JSONProxy"); } }
        protected LocalizationProxy TheLocalizationProxy { get { return (LocalizationProxy)Facade.RetrieveProxy("LocalizationProxy"); } }
        protected ApplicationProxy TheApplicationProxy { get { return Facade.RetrieveProxy(ApplicationProxy.NAME) as ApplicationProxy; } }
        protected AssetBundlesProxy TheAssetBundlesProxy { get { return Facade.RetrieveProxy("LoadAssetBundlesProxy") as AssetBundlesProxy; } }
        protected ProductDataProxy TheProductDataProxy { get { return Facade.RetrieveProxy("ProductDataProxy") as ProductDataProxy; } }
        protected BikeProxy TheBikeProxy { get { return Facade.RetrieveProxy(BikeProxy.NAME) as BikeProxy; } }
        protected PricingProxy ThePricingProxy { get { return Facade.RetrieveProxy("PricingProxy") as PricingProxy; } }
		protected AnalyticsProxy TheAnalyticsProxy { get { return (AnalyticsProxy)Facade.RetrieveProxy("AnalyticsProxy"); } }
        protected USPCameraProxy TheUSPCameraProxy { get { return (USPCameraProxy)Facade.RetrieveProxy("USPCameraProxy"); } }
        protected ConfigureProxy TheConfigureProxy { get { return (ConfigureProxy)Facade.RetrieveProxy("ConfigureProxy"); } }
        protected AssetMappingProxy TheAssetMappingProxy { get { return (AssetMappingProxy)Facade.RetrieveProxy(AssetMappingProxy.NAME); } }
         protected OnBoardingProxy TheOnBoardingProxy { get { return (OnBoardingProxy)Facade.RetrieveProxy("OnBoardingProxy"); } }

        public BaseProxy(string NAME) : base(NAME) { }
        /// <summary>
        /// The second argument becomes the proxy's Data object, which subclasses such as
        /// ApplicationProxy and BikeProxy cast back to their own type.
        /// </summary>
        public BaseProxy(string NAME, object aApplicationBehaviour) : base(NAME, aApplicationBehaviour) { }
    }
}
