namespace Alsanex.UnityLib.Utilities.Loading
{
	/// <summary>
	/// Delegete for function used for transforming message before pusblishing on UnityEngine.debug
	/// </summary>
	public delegate void LogHandler( string fileId, string type, string message );
}
