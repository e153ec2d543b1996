using Lorneren.Bikes.Controller.Notes;

namespace Lorneren.Bikes.Model
{
	/// <summary>
	/// The note names of LornerenBikesNotes, as the mediators name them.
	/// </summary>
	public class Notes : LornerenBikesNotes
	{
		public const string SHOW_AR = START_AR;
	}
}
