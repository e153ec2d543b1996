/*
 * Holds listeners sorted by priority, highest first, and calls them in order until one marks the
 * arguments as used. Copy-on-write keeps iteration safe: while Invoke runs, _MutableList is null,
 * so a listener that adds or removes during the call works on a copy. That copy replaces the live
 * list on the next Invoke.
 */
namespace Alsanex.UnityLib.Input {
	using System;
	using System.Collections.Generic;

	public class OrderedEventHandler<TArgs> where TArgs : UsableEventArgs {
		public OrderedEventHandler() {
			_MutableList = _InvocationList = new List<InvocationListItem>();
		}

		private List<InvocationListItem> _InvocationList;
		private List<InvocationListItem> _MutableList;

		private class InvocationListItem {
			public int Priority;
			public Action<object, TArgs> Listener;

			/// <summary>
			/// Reversed comparison, so a higher Priority sorts first; List.Sort is unstable, so
			/// listeners with equal priority have no guaranteed relative order.
			/// </summary>
			public static int Compare(InvocationListItem aItemA, InvocationListItem aItemB) {
				if (aItemA.Priority < aItemB.Priority)
					return 1;
				if (aItemA.Priority > aItemB.Priority)
					return -1;
				return 0;
			}

			public InvocationListItem(Action<object, TArgs> aListener, int aPriority = 0) {
				Listener = aListener;
				Priority = aPriority;
			}
		}

		/// <summary>
		/// Registers with priority 0.
		/// </summary>
		public void Add(Action<object, TArgs> aListener) {
			lock (this) {
				if (_MutableList == null)
					_MutableList = new List<InvocationListItem>(_InvocationList);
				_MutableList.Add(new InvocationListItem(aListener));
				_MutableList.Sort(InvocationListItem.Compare);

			}
		}

		public void Add(Action<object, TArgs> aListener, int aPriority) {
			lock (this) {
				if (_MutableList == null)
					_MutableList = new List<InvocationListItem>(_InvocationList);
				_MutableList.Add(new InvocationListItem(aListener, aPriority));
				_MutableList.Sort(InvocationListItem.Compare);
			}
		}

		public void Remove(Action<object, TArgs> aListener) {
			lock (this) {
				if (_MutableList == null)
					_MutableList = new List<InvocationListItem>(_InvocationList);
				// Removes only the most recently matching registration, so a listener added twice
				// stays registered once.
				int index = _MutableList.FindLastIndex(theItem => theItem.Listener == aListener);
				if (index > -1) {
					_MutableList.RemoveAt(index);
				}
			}
		}

		public void Invoke(object aCaller, TArgs aArgs) {
			lock (this) {
				// Publishes changes made since the last call, then nulls _MutableList so edits
				// from inside listeners go to a fresh copy.
				if (_MutableList != null) {
					_InvocationList = _MutableList;
					_MutableList = null;
				}
				List<InvocationListItem> list = _InvocationList;
				// The list reference and count are fixed before the loop, and a listener calling
				// Use on the arguments stops the remaining lower-priority listeners.
				for (int i = 0, max = list.Count; i < max && !aArgs.Used; i++) {
					list[i].Listener(aCaller, aArgs);
				}
				// If no listener edited the list, the live list becomes mutable again and is
				// shared until the next Invoke.
				if (_MutableList == null)
					_MutableList = _InvocationList;
			}
		}

		/// <summary>
		/// Both operators mutate and return the same instance, so "handler += listener" on a field
		/// keeps the existing registrations.
		/// </summary>
		public static OrderedEventHandler<TArgs> operator +(OrderedEventHandler<TArgs> aHandler, Action<object, TArgs> aListener){
			aHandler.Add(aListener);
			return aHandler;
		}
		public static OrderedEventHandler<TArgs> operator -(OrderedEventHandler<TArgs> aHandler, Action<object, TArgs> aListener){
			aHandler.Remove(aListener);
			return aHandler;
		}
	}
}
