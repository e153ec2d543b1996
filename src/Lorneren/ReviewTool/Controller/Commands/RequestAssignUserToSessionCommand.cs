/*
 * Passes the session id, user and role from an AssignUserParams body to the review management
 * proxy for role assignment.
 */
using Lorneren.ReviewTool.Model.Params;
using Lorneren.ReviewTool.Model.Proxies;
using Lorneren.ReviewTool.Model.VO;
using Alsanex.UnityLib.Utilities.Logging;
using Alsanex.UnityLib.Utilities.Parsers;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace Lorneren.ReviewTool.Controller.Commands
{
	public class RequestAssignUserToSessionCommand : SimpleCommand
	{
		public override void Execute( INotification notification )
		{
			DebugLogger.LogWarning("RequestAssignUserToSessionCommand");
			
			base.Execute( notification );

			AssignUserParams aParams = notification.Body as AssignUserParams;
			// A missing or wrongly typed body is ignored, with no notification sent.
			if(aParams == null) {return;}
			
			ReviewManagementProxy theReviewManProxy	= (ReviewManagementProxy) Facade.RetrieveProxy("ReviewManagementProxy");
		
			theReviewManProxy.AssignSessionUserRole( aParams.sessionId, aParams.user, aParams.userRole );
		}
	}
}
