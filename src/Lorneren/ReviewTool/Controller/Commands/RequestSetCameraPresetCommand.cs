/*
 * Looks up a camera preset by the string id in the body and, when one is found, sends it out to
 * set the camera transform; unknown ids do nothing.
 */
using Lorneren.Bikes.View.Components.Cameras;
using Lorneren.Core.Model.Proxies;
using PureMVC.Interfaces;
using PureMVC.Patterns;

namespace Lorneren.ReviewTool.Controller.Commands
{
	public class RequestSetCameraPresetCommand : SimpleCommand
	{
		public override void Execute( INotification notification )
		{
			base.Execute( notification );
			
			CameraTransform ct = ((CameraDataProxy)Facade.RetrieveProxy( "CameraDataProxy" )).GetCamera((string)notification.Body);

			if (ct != null)
			{
				SendNotification("ReviewTool.SetCameraTransform", ct);
			}
		}
	}
}
