/*
 * Callback signature that receives a name string when a click is reported.
 */
namespace Alsanex.UnityLib.UI
{
	public delegate void ClickHandler( string name );
}
