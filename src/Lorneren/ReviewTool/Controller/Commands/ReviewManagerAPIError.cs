/*
 * Shows the API error message from the notification body in a dialog with a single OK button.
 */
using UnityEngine;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using Lorneren.ReviewTool.Model.VO;

namespace Lorneren.ReviewTool.Controller.Commands
{
	class ReviewManagerAPIError : SimpleCommand
	{
		public override void Execute (INotification aNotification)
		{
			Debug.LogWarning("ReviewManagerAPIStatus -> " + aNotification.Name);
			
			base.Execute(aNotification);
			
			// Any other notification name routed here is only logged.
			switch (aNotification.Name)
			{
				case "ReviewTool.ReviewManagerAPIError":
					HandlerAPIError((string)aNotification.Body);
					break;
			}
		}
		
		public void HandlerAPIError(string aMessage)
		{
			// Forcibly hides the activity indicator first so it does not stay over the error
			// dialog.
			SendNotification("HideActivityIndicatorForced");
			
			this.SendNotification( "ReviewTool.ShowDialog",
				 new DialogVO(){ Title = "ERROR",
								 Body = aMessage,
								 Btn1Active = true,
								 Btn1Label = "OK"});
		}
	}
}
