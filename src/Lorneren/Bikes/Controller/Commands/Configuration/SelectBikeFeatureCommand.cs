/*
 * Stores the notification body as BikeProxy's current feature; a body that is not a string stores
 * null.
 */
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.Model.VO;
using PureMVC.Interfaces;
using PureMVC.Patterns;

namespace Lorneren.Bikes.Controller.Commands.Configuration
{
	public class SelectBikeFeatureCommand : SimpleCommand
	{
		public override void Execute (INotification aNote)
		{
			BikeProxy TheBikeProxy = (BikeProxy)Facade.RetrieveProxy("BikeProxy");
			TheBikeProxy.BikeFeature = aNote.Body as string;
		}
	}
}
