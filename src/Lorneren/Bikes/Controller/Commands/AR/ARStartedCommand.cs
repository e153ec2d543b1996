using PureMVC.Interfaces;
using PureMVC.Patterns;
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.Model.Proxies.Analytics;

namespace Lorneren.Bikes.Controller.Commands.AR
{
	/// <summary>
	/// AR started command.
	/// </summary>
	public class ARStartedCommand : SimpleCommand
	{
		public override void Execute (INotification aNotification)
		{
			// Update the application state
			SendNotification("SetApplicationState", ApplicationState.AR);

			// Hide the loading popup
			SendNotification("HideActivityIndicator", "AR");
			
			AnalyticsProxy.TrackEvent("Configurator", "ARStart", AnalyticsProxy.GetVariantName());
		}
	}
}
