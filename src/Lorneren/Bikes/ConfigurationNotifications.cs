/*
 * Aliases one configuration note of LornerenBikesNotes under its own name.
 */
using Lorneren.Bikes.Controller.Notes;

namespace Lorneren.Bikes
{
	public static class ConfigurationNotifications
	{
		public const string ACCESSORY_CATEGORY_ID_CHANGED = LornerenBikesNotes.ACCESSORY_CATEGORY_ID_CHANGED;
	}
}
