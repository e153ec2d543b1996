/*
 * Handles an AR failure by tracking ARFailed, hiding the AR activity indicator, then tracking
 * ARError, each event tagged with the current variant name.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using Lorneren.Bikes.Model.Proxies.Analytics;

namespace Lorneren.Bikes.Controller.Commands.AR
{
	/// <summary>
	/// AR failed command.
	/// </summary>
	public class ARFailedCommand : SimpleCommand
	{
		public override void Execute (INotification aNotification)
		{
			AnalyticsProxy.TrackEvent("Configurator", "ARFailed", AnalyticsProxy.GetVariantName());
			
			// Hide the loading popup
			SendNotification("HideActivityIndicator", "AR");
			
			AnalyticsProxy.TrackEvent("Configurator", "ARError", AnalyticsProxy.GetVariantName());
		}
	}
}
