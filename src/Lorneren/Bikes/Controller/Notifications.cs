/*
 * Aliases nine LornerenBikesNotes notes under camel-case names. ModelChanged carries
 * MODEL_CHANGED, not the PREFAB_READY note that ApplicationNotifications calls BikeModelChanged,
 * so listeners for one do not hear the other.
 */
using Lorneren.Bikes.Controller.Notes;

namespace Lorneren.Bikes.Controller
{
	public static class Notifications
	{
		public const string RegisterText = LornerenBikesNotes.REGISTER_TEXT;
		public const string ApplicationStateChanged = LornerenBikesNotes.APPLICATION_STATE_CHANGED;
		public const string BikeChanged = LornerenBikesNotes.BIKE_CHANGED;
		public const string ModelChanged = LornerenBikesNotes.MODEL_CHANGED;
		public const string SetColor = LornerenBikesNotes.SET_COLOR;
		public const string LanguageLoaded = LornerenBikesNotes.LANGUAGE_LOADED;
		public const string ShowSettings = LornerenBikesNotes.SHOW_SETTINGS;
		public const string HideSettings = LornerenBikesNotes.HIDE_SETTINGS;
		public const string ShowNotificationPanel = LornerenBikesNotes.SHOW_NOTIFICATIONS_PANEL;
	}
}
