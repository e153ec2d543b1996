using PureMVC.Interfaces;
using PureMVC.Patterns;
using Lorneren.Bikes.Model.Proxies.Analytics;

namespace Lorneren.Bikes.Controller.Commands.AR
{
	/// <summary>
	/// AR stopped command.
	/// </summary>
	public class ARStoppedCommand : SimpleCommand
	{
		public override void Execute (INotification aNotification)
		{
			// Hide the loading popup
			SendNotification("HideActivityIndicator", "AR");
			
			// stop timer
			AnalyticsProxy.TrackEvent("Configurator", "ARTime", (double)aNotification.Body);
			AnalyticsProxy.TrackEvent("Configurator", "ARStop", AnalyticsProxy.GetVariantName());
		}
	}
}
