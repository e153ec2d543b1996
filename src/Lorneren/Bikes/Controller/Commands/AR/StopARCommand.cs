using PureMVC.Interfaces;
using PureMVC.Patterns;
using Lorneren.Bikes.Model.Proxies;

namespace Lorneren.Bikes.Controller.Commands.AR
{
	/// <summary>
	/// Stops the Vuforia AR.
	/// </summary>
	public class StopARCommand : SimpleCommand
	{
		public override void Execute(INotification aNotification)
		{
			// Get the AR Proxy
			ARProxy theARProxy = (ARProxy)Facade.RetrieveProxy(ARProxy.NAME);

			// Stop the AR Proxy
			theARProxy.StopAR();
		}
	}
}
