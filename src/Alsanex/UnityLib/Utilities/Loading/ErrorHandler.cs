/*
 * Callback signature for a failed load, receiving the failure as a System.Exception.
 */
using System;

namespace Alsanex.UnityLib.Utilities.Loading
{
	public delegate void ErrorHandler( Exception exception );
}
