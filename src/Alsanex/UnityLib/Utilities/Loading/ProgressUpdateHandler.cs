/*
 * Callback signature that carries a loading progress value as a single float.
 */
namespace Alsanex.UnityLib.Utilities.Loading
{
	public delegate void ProgressUpdateHandler( float progress );
}
