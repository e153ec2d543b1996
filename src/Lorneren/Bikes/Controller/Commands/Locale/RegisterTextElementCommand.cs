/*
 * Adds the TextVO in the notification body to LocalizationProxy's registered children; a body of
 * any other type makes the cast throw.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.Model.VO;

namespace Lorneren.Bikes.Controller.Commands.Locale
{
	public class RegisterTextElementCommand : SimpleCommand
	{
		public override void Execute (INotification notification)
		{
			base.Execute (notification);
			
			TextVO TheTextVO = (TextVO)notification.Body;
			
			LocalizationProxy TheLocalizationProxy =
				(LocalizationProxy)Facade.RetrieveProxy("LocalizationProxy");
			TheLocalizationProxy.RegisterChild (TheTextVO);
		}
	}
}
