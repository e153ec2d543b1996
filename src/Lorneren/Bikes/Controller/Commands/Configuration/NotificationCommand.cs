/*
 * Turns a notification request into a description of a notification panel and sends it as
 * ShowNotificationPanel. It unpacks the request's type, response handler, target and conflict
 * objects, then picks localized title and body text by type. The response handler is passed
 * through unchanged, so whoever raised the request receives the user's answer directly. For some
 * conflict types the body text fills placeholders with descriptions read from the target and
 * conflict objects, and those objects must be of the matching value-object types.
 */
using Lorneren.Bikes.Model;
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.Model.Proxies.ProductData;
using Lorneren.Bikes.Model.VO;
using Lorneren.Core.Model.VO;
using PureMVC.Interfaces;
using PureMVC.Patterns;

namespace Lorneren.Bikes.Controller.Commands.Configuration
{
	public class NotificationCommand : SimpleCommand
	{
		/// <summary>
		/// Retrieves the proxy from the facade on every access instead of caching it.
		/// </summary>
		private ProductDataProxy TheProductDataProxy
		{
			get
			{
				return Facade.RetrieveProxy("ProductDataProxy") as ProductDataProxy;
			}
		}
		
		public override void Execute (INotification notification)
		{
			// Direct cast: a body that is not a NotificationRequestVO throws InvalidCastException
			// here.
			NotificationRequestVO TheNotificationRequestVO = (NotificationRequestVO)notification.Body;
			Core.Model.Enums.NotificationType TheNotificationType = TheNotificationRequestVO.NotificationType;
			NotificationResponseHandler TheNotificationResponseHandler = TheNotificationRequestVO.ResponseHandler;
			object TheNotificationTarget = TheNotificationRequestVO.NotificationTarget;
			object TheNotificationConflict = TheNotificationRequestVO.NotificationConflict;
			
			string YesText = LanguageUtilities.GetText ("APP_NOTIFICATIONS_YES", "N/A");
			bool ShowNoText = true;
			// A network error gets a single acknowledgement button: the yes label becomes Close
			// and the no button is hidden.
			if (TheNotificationType == Core.Model.Enums.NotificationType.NetworkError) {
				YesText = LanguageUtilities.GetText ("APP_NOTIFICATIONS_CLOSE", "CLOSE");
				ShowNoText = false;
			}

			// NoText is filled even when showNoText is false, so the label is ready whichever way
			// the panel shows it.
			NotificationVO TheNotificationVO = new NotificationVO ()
			{
				Title = GetNotificationTitle (TheNotificationType),
				Body = GetNotificationBody (TheNotificationType, TheNotificationTarget, TheNotificationConflict),
				YesText = YesText,
				showNoText = ShowNoText,
				NoText = LanguageUtilities.GetText("APP_NOTIFICATIONS_NO", "N/A"),
				ResponseHandler = TheNotificationResponseHandler
			};
			
			SendNotification ("ShowNotificationPanel", TheNotificationVO);
		}
		
		/// <summary>
		/// Maps a type to its localized title, and each GetText call supplies a fallback. The four
		/// kit, children, dependency and linkage cases and the three pack and conflict cases all
		/// resolve to the same conflict title key. Any type not listed gives an empty title.
		/// </summary>
		private string GetNotificationTitle(Core.Model.Enums.NotificationType aType)
		{
			switch (aType)
			{
				case Core.Model.Enums.NotificationType.LowDiskSpace: return LanguageUtilities.GetText("APP_NOTIFICATIONS_TITLE_LOW_DISK_SPACE", "Warning");
				case Core.Model.Enums.NotificationType.RemoveBike: return LanguageUtilities.GetText("APP_NOTIFICATIONS_TITLE_REMOVE_BIKE", "Remove Bike");
				case Core.Model.Enums.NotificationType.NetworkError: return LanguageUtilities.GetText("APP_NOTIFICATIONS_TITLE_NETWORK_ERROR", "Network Error");
				case Core.Model.Enums.NotificationType.AddPackConflict: return LanguageUtilities.GetText("APP_NOTIFICATIONS_TITLE_ADD_PACK_CONFLICT", "You will overwrite your accessories");
				case Core.Model.Enums.NotificationType.RemoveLinkage: return LanguageUtilities.GetText("APP_NOTIFICATIONS_TITLE_REMOVE_LINKAGE", "Do you want to remove, accessory is linked!");
				case Core.Model.Enums.NotificationType.RemoveKitItem:
				case Core.Model.Enums.NotificationType.RemoveChildren:
				case Core.Model.Enums.NotificationType.AddDependency:
				case Core.Model.Enums.NotificationType.AddLinkage:
					return LanguageUtilities.GetText("APP_NOTIFICATIONS_CATEGORY_CONFLICT", "N/A");
				case Core.Model.Enums.NotificationType.RemoveAccessoryPackConflict:
				case Core.Model.Enums.NotificationType.RemovePackConflict:
				case Core.Model.Enums.NotificationType.Conflict: return LanguageUtilities.GetText("APP_NOTIFICATIONS_CATEGORY_CONFLICT", "N/A");
				default: return "";
			}
		}
		
		/// <summary>
		/// Builds the body text. For the dependency, linkage and pack-conflict types the localized
		/// template holds placeholders, which are replaced by descriptions from the target or
		/// conflict object. Those objects are cast directly, so one of another type throws.
		/// </summary>
		private string GetNotificationBody(Core.Model.Enums.NotificationType aType, object aTarget, object aConflict)
		{
			string l_description = "";
			switch (aType)
			{
				case Core.Model.Enums.NotificationType.LowDiskSpace: return LanguageUtilities.GetText("APP_NOTIFICATIONS_CATEGORY_LOW_DISK_SPACE", "You are running low on disk space. You may need to free up some space on your device for this app to work.");
				case Core.Model.Enums.NotificationType.RemoveBike: return LanguageUtilities.GetText("APP_NOTIFICATIONS_CATEGORY_REMOVE_BIKE", "Are you sure you want to remove this bike?");
				case Core.Model.Enums.NotificationType.NetworkError: return LanguageUtilities.GetText("APP_NOTIFICATIONS_CATEGORY_NETWORK_ERROR", "No Internet Connection");
				case Core.Model.Enums.NotificationType.AddPackConflict: return LanguageUtilities.GetText("APP_NOTIFICATIONS_CATEGORY_ADD_PACK_CONFLICT", "You will overwrite your accessories");
				case Core.Model.Enums.NotificationType.RemoveLinkage: return LanguageUtilities.GetText("APP_NOTIFICATIONS_CATEGORY_REMOVE_LINKAGE", "Do you want to remove, accessory is linked!");
				case Core.Model.Enums.NotificationType.RemoveKitItem:
				case Core.Model.Enums.NotificationType.RemoveChildren:
					return LanguageUtilities.GetText("APP_NOTIFICATIONS_CATEGORY_CONFLICT_DETAILS_4", "N/A");
				case Core.Model.Enums.NotificationType.AddDependency:
					// Example: if the template contains "<item>" and the conflict accessory's
					// description is "X", every "<item>" becomes "X".
					string TheAddDependencyCopy = LanguageUtilities.GetText ("APP_NOTIFICATIONS_CATEGORY_CONFLICT_DETAILS_3", "N/A");
					AccessoryVO TheTargetAccessoryVO = (AccessoryVO)aTarget;
					l_description = ((AccessoryVO)aConflict).Description;
					return TheAddDependencyCopy.Replace ("<item>", l_description);
				case Core.Model.Enums.NotificationType.AddLinkage:
					// "<item1>" takes the conflict accessory's description and "<item2>" the
					// target accessory's, so the text names both sides of the link.
					string TheAddLinkageCopy = LanguageUtilities.GetText ("APP_NOTIFICATIONS_CATEGORY_CONFLICT_DETAILS_2", "N/A");
					TheTargetAccessoryVO = (AccessoryVO)aTarget;
					string TheTargetItem1 = ((AccessoryVO)aConflict).Description;
					return TheAddLinkageCopy.Replace ("<item1>", TheTargetItem1).Replace ("<item2>", TheTargetAccessoryVO.Description);
				case Core.Model.Enums.NotificationType.RemoveAccessoryPackConflict:
					 // Here the target, not the conflict, is cast to PackVO, and its description
					 // fills "<pack name>".
					 l_description = ((PackVO)aTarget).Description;
					return LanguageUtilities.GetText ("APP_NOTIFICATIONS_CATEGORY_CONFLICT_DETAILS_1", "N/A").Replace ("<pack name>", l_description);
				// Uses the same details template as AddLinkage, but with no placeholder replaced.
				case Core.Model.Enums.NotificationType.Conflict: return LanguageUtilities.GetText("APP_NOTIFICATIONS_CATEGORY_CONFLICT_DETAILS_2", "N/A");
				case Core.Model.Enums.NotificationType.RemovePackConflict: return LanguageUtilities.GetText ("APP_NOTIFICATIONS_CATEGORY_CONFLICT_DETAILS_5", "N/A");
				default: return "";
			}
		}
	}
}
