/*
 * Payload of "RequestNotificationPanel" notifications: the panel type, a response handler, and two
 * untyped objects.
 */
using Lorneren.Core.Model.Enums;

namespace Lorneren.Core.Model.VO
{
	public class NotificationRequestVO
	{
        public NotificationType NotificationType;

        public NotificationResponseHandler ResponseHandler;

        public object NotificationTarget;

        public object NotificationConflict;
	}
}
