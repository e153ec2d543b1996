/*
 * Event arguments naming the key that was pressed, released or typed.
 */
using UnityEngine;

namespace Alsanex.UnityLib.Input {
	public class UIKeyEventArgs : UsableEventArgs {
		public readonly KeyCode Key;

		public UIKeyEventArgs(KeyCode aKey) {
			Key = aKey;
		}
	}
}
