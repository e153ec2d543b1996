using Lorneren.Bikes.Controller.Notes;

namespace Lorneren.Bikes.Controller
{
	public static class NotificationConstants
	{
		/// <summary>
		/// The panel note that takes a NotificationVO body.
		/// </summary>
		public const string NOTIFICATION_PANEL = LornerenBikesNotes.SHOW_NOTIFICATIONS_PANEL;
	}
}
