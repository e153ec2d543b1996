/*
 * Mixes four note aliases with copy keys for dialog texts. The keys are plain strings looked up in
 * the copy, while the note aliases match LornerenBikesNotes.
 */
using Lorneren.Bikes.Controller.Notes;

namespace Lorneren.Bikes.Model
{
	/// <summary>
	/// Note names, and the copy keys of the notification texts.
	/// </summary>
	public static class NotificationKeys
	{
		/// <summary>
		/// SetApplicationState and RegisterText carry the same notes as
		/// Constants.SetApplicationState and Notifications.RegisterText.
		/// </summary>
		public const string HideNotificationPanel = LornerenBikesNotes.HIDE_NOTIFICATIONS_PANEL;
		public const string RegisterText = LornerenBikesNotes.REGISTER_TEXT;
		public const string SetApplicationState = LornerenBikesNotes.SET_APPLICATION_STATE;
		public const string OpenExternalLink = LornerenBikesNotes.OPEN_EXTERNAL_LINK;

		/// <summary>
		/// The open-link and yes/no keys have no fallback in Texts.
		/// </summary>
		public const string APP_NOTIFICATIONS_OPEN_LINK = "APP_NOTIFICATIONS_OPEN_LINK";
		public const string APP_NOTIFICATIONS_OPEN_LINK_DETAILS = "APP_NOTIFICATIONS_OPEN_LINK_DETAILS";
		public const string APP_NOTIFICATIONS_YES = "APP_NOTIFICATIONS_YES";
		public const string APP_NOTIFICATIONS_NO = "APP_NOTIFICATIONS_NO";

		public const string SHARE_FACEBOOK_SHARE = "APP_SHARE_FACEBOOK_SHARE";

		/// <summary>
		/// Each camera and photo key has a Texts fallback named DEFAULT_ plus the field name, for
		/// example CAMERA_ACCESS and DEFAULT_CAMERA_ACCESS.
		/// </summary>
		public const string CAMERA_ACCESS = "APP_NOTIFICATIONS_CAMERA_ACCESS";
		public const string CAMERA_REQUIRES_ACCESS = "APP_NOTIFICATIONS_CAMERA_REQUIRES_ACCESS";
		public const string CAMERA_ACCESS_CANCEL = "APP_NOTIFICATIONS_CAMERA_ACCESS_CANCEL";
		public const string CAMERA_OPEN_SETTINGS = "APP_NOTIFICATIONS_CAMERA_OPEN_SETTINGS";

		public const string SAVE_PHOTOS = "APP_NOTIFICATIONS_SAVE_PHOTOS";
		public const string SAVE_PHOTOS_DETAIL = "APP_NOTIFICATIONS_SAVE_PHOTOS_DETAIL";
		public const string SAVE_PHOTOS_CANCEL = "APP_NOTIFICATIONS_SAVE_PHOTOS_CANCEL";
		public const string SAVE_PHOTOS_SETTINGS = "APP_NOTIFICATIONS_SAVE_PHOTOS_SETTINGS";

		public const string IMAGE_SAVED = "APP_NOTIFICATIONS_IMAGE_SAVED";
		public const string IMAGE_SAVED_TO_LIBRARY = "APP_NOTIFICATIONS_IMAGE_SAVED_TO_LIBRARY";
		/// <summary>
		/// Unlike the two keys above it, IMAGE_SAVED_OK has no DEFAULT_ counterpart in Texts.
		/// </summary>
		public const string IMAGE_SAVED_OK = "APP_NOTIFICATIONS_IMAGE_SAVED_OK";
	}
}
