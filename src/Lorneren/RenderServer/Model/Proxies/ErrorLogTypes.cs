namespace Lorneren.RenderServer.Model.Proxies
{
	/// <summary>
	/// The error types of sent error messages.
	/// </summary>
	public enum ErrorLogTypes
	{
		/// <summary>
		/// Declared in rising severity, from DEBUG as 0 up to ERROR as 3.
		/// </summary>
		DEBUG,
		INFO,
		WARNING,
		ERROR
	}

}
