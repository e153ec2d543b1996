/*
 * Registers the model proxies with the facade at startup. ApplicationProxy receives the
 * ApplicationBehaviour from the notification body, and BikeProxy and ColorsProxy receive
 * configuration components found in the scene. Other commands retrieve these proxies by name, so
 * this has to run before they execute.
 */
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Core.Model.Proxies.Loading;
using PureMVC.Interfaces;
using PureMVC.Patterns;

namespace Lorneren.Bikes.Controller.Commands.Prepare
{
    public class PrepareModelCommand : SimpleCommand
    {
        public override void Execute(INotification aNote)
        {
        	Facade.RegisterProxy(new Lorneren.Bikes.Model.Proxies.Analytics.AnalyticsProxy());
			Facade.RegisterProxy(new ApplicationProxy((ApplicationBehaviour)aNote.Body));
			
			var JSONProxy = new JSONProxy();
			// Event logging is switched on before the JSON proxy is registered.
			JSONProxy.SetEventLogging(true);
			Facade.RegisterProxy(JSONProxy);
			Facade.RegisterProxy(new AssetBundlesProxy());
			Facade.RegisterProxy(new TexturesProxy());

			Facade.RegisterProxy(new LocalizationProxy());
			Facade.RegisterProxy(new Lorneren.Bikes.Model.Proxies.ProductData.ProductDataProxy());
			Facade.RegisterProxy(new CameraProxy());
			// FindObjectOfType returns the first active component of that type in the scene, or
			// null when none exists.
			Facade.RegisterProxy(new BikeProxy(UnityEngine.Object.FindObjectOfType<Lorneren.Bikes.Configuration.BikeConfiguration>()));
			Facade.RegisterProxy(new ColorsProxy(UnityEngine.Object.FindObjectOfType<Lorneren.Bikes.Configuration.ColorConfiguration>()));
			
			Facade.RegisterProxy(new AssetMappingProxy());
			Facade.RegisterProxy(new MediaProxy());
			Facade.RegisterProxy(new AccessoryCatalogueProxy());
			Facade.RegisterProxy(new ARProxy());
			Facade.RegisterProxy(new ConfigureProxy());
			Facade.RegisterProxy(new PricingProxy());
			Facade.RegisterProxy(new ShareProxy());
			Facade.RegisterProxy(new LinksProxy());
			Facade.RegisterProxy(new USPCameraProxy());
			Facade.RegisterProxy(new OnBoardingProxy());
		}
    }
}
