namespace Lorneren.RenderServer.Model.Enums
{
	/// <summary>
	/// The states for the application.
	/// </summary>
	public enum ApplicationState
	{
		/// <summary>
		/// None is 0, the default of an unassigned ApplicationState.
		/// </summary>
		None,
		Startup,
		DownloadAssets,
		CachingAssets,
		Ready,
		Render,
		Error,
	}

}
