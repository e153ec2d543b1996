/*
 * Callback signature receiving a load's result as an untyped object, which handlers must cast.
 */
namespace Alsanex.UnityLib.Utilities.Loading
{
	public delegate void CompleteHandler( object result );
}
