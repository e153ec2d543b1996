/*
 * Event arguments carrying the screen size in pixels after a change.
 */
using UnityEngine;

namespace Alsanex.UnityLib.Input {
	public class UIResizeEventArgs : UsableEventArgs {
		public Vector2 NewSize { get; private set; }

		public UIResizeEventArgs(Vector2 aNewSize) {
			NewSize = aNewSize;
		}
	}
}
