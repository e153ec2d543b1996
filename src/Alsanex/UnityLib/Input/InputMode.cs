/*
 * Two input modes, touch and mouse; Touch is the default zero value.
 */
namespace Alsanex.UnityLib.Input
{
	public enum InputMode {
			Touch ,Mouse
	}
}
