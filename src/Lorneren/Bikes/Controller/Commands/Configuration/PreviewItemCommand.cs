/*
 * Previews the current bike with one item added: it adds the SKU from the notification body to a
 * clone of BikeProxy's bike and sends the clone as PreviewBike.
 */
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.Model.VO;
using PureMVC.Interfaces;
using PureMVC.Patterns;

namespace Lorneren.Bikes.Controller.Commands.Configuration
{
	public class PreviewItemCommand : SimpleCommand
	{
		public override void Execute (INotification aNotification)
		{
			BikeProxy TheBikeProxy = (BikeProxy)Facade.RetrieveProxy("BikeProxy");
			
			if (TheBikeProxy != null && TheBikeProxy.Bike != null) {
				// Working on a clone leaves the bike stored in the proxy untouched.
				AccessoriesModel TheModel = new AccessoriesModel (TheBikeProxy.Bike.Clone ());
				
				if (TheModel != null) {
					TheModel.TryAddItem ((string)aNotification.Body);
					
					SendNotification ("PreviewBike", TheModel.Bike);
				}
			}
		}
	}
}
