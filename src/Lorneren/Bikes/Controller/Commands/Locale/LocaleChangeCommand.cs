/*
 * Routes localization notifications. Region loads, language updates and locale updates all reload
 * the localization proxy with the body string, and locale updates also log a country event. A
 * finished language load requests product data for the current market, refreshes the registered
 * text elements and logs a language analytics event.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using Lorneren.Bikes.Model.Proxies;

namespace Lorneren.Bikes.Controller.Commands.Locale
{
	public class LocaleChangeCommand : SimpleCommand
	{
		public override void Execute (INotification notification)
		{
			base.Execute (notification);
			
			LocalizationProxy TheLocalizationProxy = (LocalizationProxy)Facade.RetrieveProxy("LocalizationProxy");
			Lorneren.Bikes.Model.Proxies.ProductData.ProductDataProxy TheProductDataProxy = (Lorneren.Bikes.Model.Proxies.ProductData.ProductDataProxy)Facade.RetrieveProxy("ProductDataProxy");
			Model.Proxies.Analytics.AnalyticsProxy TheAnalyticsProxy = (Model.Proxies.Analytics.AnalyticsProxy)Facade.RetrieveProxy("AnalyticsProxy");
			
			string NotificationName = notification.Name;
			switch (NotificationName)
			{
				case "RegionsLoaded" :
				case "LanguageUpdate" :
				{
					TheLocalizationProxy.Load ((string) notification.Body);
					break;
				}
				case "LanguageLoaded" :
				{
                    // Product data is requested for the market that the localization proxy holds
                    // after the load.
                    TheProductDataProxy.LoadData(TheLocalizationProxy.Market);
                    TheLocalizationProxy.UpdateChildren ();
					TheAnalyticsProxy.LogEventLanguage ("Configurator");
					break;
				}
				case "LocaleUpdate":
				{
					TheLocalizationProxy.Load ((string) notification.Body);
					TheAnalyticsProxy.LogEventCountry ("Configurator");
					break;
				}
			}
		}
	}
}
