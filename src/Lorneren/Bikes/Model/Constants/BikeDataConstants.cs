/*
 * Two copy keys: one for the video gallery menu item and one for the model selection prompt.
 */
namespace Lorneren.Bikes.Model.Constants
{
	/// <summary>
	/// Copy keys.
	/// </summary>
	public static class BikeDataConstants
	{
		public const string TXT_APP_MENU_VIDEOS = "APP_MENU_VIDEO_GALLERY";
		public const string TXT_SELECT_MODEL = "APP_SELECT_MODEL";
	}
}
