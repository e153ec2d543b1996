/*
 * Builds an "Approved" status for a session item, with no comment and the current user as creator,
 * and sends it as a save request. A missing item falls back to the proxy's current session item.
 */
using Lorneren.ReviewTool.Model.Proxies;
using Lorneren.ReviewTool.Model.VO;
using Alsanex.UnityLib.Utilities.Logging;
using Alsanex.UnityLib.Utilities.Parsers;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using Lorneren.ReviewTool.Model.Enums;

namespace Lorneren.ReviewTool.Controller.Commands
{
	public class RequestApproveSessionItemCommand : SimpleCommand
	{
		public override void Execute( INotification notification )
		{
			DebugLogger.LogWarning("RequestApproveSessionItemCommand");
			
			base.Execute( notification );

			SessionItem aItem = notification.Body as SessionItem;
			
			//Pass thru and create status VO, send back notification
			SendNotification("ReviewTool.RequestSaveSessionItemStatus", CreateStatus(aItem) );
		}

		public SessionItemStatusVO CreateStatus(SessionItem aItem)
		{
			ReviewManagementProxy theReviewManProxy	= (ReviewManagementProxy) Facade.RetrieveProxy("ReviewManagementProxy");
			
			// A body that is not a SessionItem also lands here, since the as cast gives null.
			if (aItem == null)
			{
				aItem = theReviewManProxy.CurrentSessionItem;
			}
			
			SessionItemStatusVO convert		= new SessionItemStatusVO();
			convert.comment 				= null;
			convert.creator 				= theReviewManProxy.GetUser();
			convert.siid 					= aItem._id;
			convert.status					= theReviewManProxy.TranslateSessionItemStatus("Approved");
			
			return convert;
		}
	}
}
