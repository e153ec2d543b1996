/*
 * Base arguments whose Used flag, once set by Use, stops OrderedEventHandler from calling further
 * listeners.
 */
using System;

namespace Alsanex.UnityLib.Input {
	public class UsableEventArgs : EventArgs {
		public bool Used { get; private set; }

		public UsableEventArgs() {
			Used = false;
		}
		public void Use() {
			Used = true;
		}
	}
}
