/*
 * Handles both ends of saving a session item status. A save request is handed to the review
 * management proxy to create, and a SessionItemStatusCreated notification is converted into an
 * annotation, stored in the annotations proxy and announced.
 */
using Lorneren.ReviewTool.Model.Proxies;
using Lorneren.ReviewTool.Model.VO;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace Lorneren.ReviewTool.Controller.Commands
{
	public class SaveSessionItemStatusCommand : SimpleCommand
	{
		public override void Execute (INotification aNotification)
		{
			Debug.LogWarning("SaveSessionItemStatusCommand -> " + aNotification.Name);
			
			base.Execute(aNotification);
			
			switch (aNotification.Name)
			{
				case "ReviewTool.RequestSaveSessionItemStatus":
					// The direct casts throw when a non-null body is not a SessionItemStatusVO.
					HandleSaveSessionItemStatus((SessionItemStatusVO)aNotification.Body);
					break;
				
				case "ReviewTool.SessionItemStatusCreated":
					HandleSaveSessionItemStatusCreated((SessionItemStatusVO)aNotification.Body);
					break;
			}
		}
		
		private void HandleSaveSessionItemStatus( SessionItemStatusVO aSessionItemStatus )
		{
			ReviewManagementProxy theReviewManProxy	= (ReviewManagementProxy) Facade.RetrieveProxy("ReviewManagementProxy");
			theReviewManProxy.CreateSessionItemStatus( aSessionItemStatus );
		}
		
		private void HandleSaveSessionItemStatusCreated( SessionItemStatusVO aSessionItemStatus )
		{
			AnnotationsProxy theAnnotationsProxy		= Facade.RetrieveProxy( "AnnotationsProxy" ) as AnnotationsProxy;
			ReviewManagementProxy theReviewManProxy	= (ReviewManagementProxy) Facade.RetrieveProxy("ReviewManagementProxy");
			AnnotationVO aAnnotation 				= theReviewManProxy.ConvertStatusToAnnotation(aSessionItemStatus);
			
			// A status that converts to no annotation is not stored, yet AnnotationCreated is
			// still sent with a null body.
			if (aAnnotation != null)
			{
				theAnnotationsProxy.AddAnnotation( aAnnotation );
			}

			SendNotification("ReviewTool.AnnotationCreated", aAnnotation);
		}
	}
}
