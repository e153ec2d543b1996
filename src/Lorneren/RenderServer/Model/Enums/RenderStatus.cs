namespace Lorneren.RenderServer.Model.Enums
{
	/// <summary>
	/// The two rendering modes of the RenderServer.
	/// </summary>
	public enum RenderStatus
	{
		/// <summary>
		/// RENDERING is 0, so an unassigned RenderStatus reads as RENDERING, not IDLE.
		/// </summary>
		RENDERING,
		IDLE
	}

}
