/*
 * Begins AR by tracking the request, showing the AR activity indicator, and asking for camera
 * access through a RequestCamera notification that names OnCameraRequested as its callback. An
 * answer note named "yes" starts the AR proxy; any other answer logs a warning and sends ARFailed.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using Lorneren.Bikes.Model.Requests;
using Lorneren.Bikes.Model.Proxies.Analytics;
using Lorneren.Bikes.Model.Proxies;
using UnityEngine;

namespace Lorneren.Bikes.Controller.Commands.AR
{
	/// <summary>
	/// Starts the Vuforia AR.
	/// </summary>
	public class StartARCommand : SimpleCommand
	{
		public override void Execute (INotification aNotification)
		{
			AnalyticsProxy.TrackEvent("Configurator", "AR", AnalyticsProxy.GetVariantName());
			
			SendNotification("ShowActivityIndicator", "AR");


			SendNotification("RequestCamera", new UseCameraRequest("OnCameraRequested", this));
		}
		
		public void OnCameraRequested(INotification aNote)
		{
			if(aNote.Name == "yes")
			{
				// Get the AR Proxy
				ARProxy theARProxy = (ARProxy)Facade.RetrieveProxy(ARProxy.NAME);

				// Start the AR Proxy
				ApplicationProxy theAppProx = (ApplicationProxy)Facade.RetrieveProxy(ApplicationProxy.NAME);

				// StartAR is an enumerator, so it is run as a coroutine on the ApplicationProxy
				// rather than called directly.
				theAppProx.StartCoroutine( theARProxy.StartAR() );
			}
			else
			{
				UnityEngine.Debug.LogWarning( "No camera access." );

				SendNotification("ARFailed");
			}
		}
	}
}
