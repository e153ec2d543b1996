/*
 * Holds English fallback strings, each named DEFAULT_ plus a NotificationKeys field name. The
 * pairing is only by name, so a new key gets a fallback only if a matching entry is added here.
 */
namespace Lorneren.Bikes.Model
{
	/// <summary>
	/// English texts shown when the copy has no entry for a NotificationKeys key.
	/// </summary>
	public static class Texts
	{
		public const string DEFAULT_CAMERA_ACCESS = "Camera access";
		public const string DEFAULT_CAMERA_REQUIRES_ACCESS = "This feature needs access to your camera. You can allow it in the settings.";
		/// <summary>
		/// Cancel and Settings appear once per dialog, matching separate keys in NotificationKeys.
		/// </summary>
		public const string DEFAULT_CAMERA_ACCESS_CANCEL = "Cancel";
		public const string DEFAULT_CAMERA_OPEN_SETTINGS = "Settings";

		public const string DEFAULT_SAVE_PHOTOS = "Save photos";
		public const string DEFAULT_SAVE_PHOTOS_DETAIL = "Saving images needs access to your photos. You can allow it in the settings.";
		public const string DEFAULT_SAVE_PHOTOS_CANCEL = "Cancel";
		public const string DEFAULT_SAVE_PHOTOS_SETTINGS = "Settings";

		/// <summary>
		/// There is no fallback here for IMAGE_SAVED_OK.
		/// </summary>
		public const string DEFAULT_IMAGE_SAVED = "Image saved";
		public const string DEFAULT_IMAGE_SAVED_TO_LIBRARY = "The image has been saved to your photo library.";

		public const string DEFAULT_SHARE_FACEBOOK_SHARE = "";
	}
}
