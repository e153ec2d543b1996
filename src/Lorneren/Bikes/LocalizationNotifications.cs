/*
 * Aliases LANGUAGE_LOADED, the same note as Notifications.LanguageLoaded.
 */
using Lorneren.Bikes.Controller.Notes;

namespace Lorneren.Bikes
{
	public static class LocalizationNotifications
	{
		public const string LanguageLoaded = LornerenBikesNotes.LANGUAGE_LOADED;
	}
}
