/*
 * Aliases five LornerenBikesNotes notes for controller code; StopAR and SetApplicationState carry
 * the same notes as the same-named constants in other alias classes.
 */
using Lorneren.Bikes.Controller.Notes;

namespace Lorneren.Bikes.Controller
{
	public static class Constants
	{
		public const string ShowActivityIndicator = LornerenBikesNotes.SHOW_ACTIVITY_INDICATOR;
		public const string StopAR = LornerenBikesNotes.STOP_AR;
		public const string SetApplicationState = LornerenBikesNotes.SET_APPLICATION_STATE;
		public const string SetMenuState = LornerenBikesNotes.SET_MENU_STATE;
		public const string HardBack = LornerenBikesNotes.HARD_BACK_PRESSED;
	}
}
