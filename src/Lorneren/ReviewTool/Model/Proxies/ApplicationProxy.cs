/*
 * Holds the application's current state and menu state in a PureMVC proxy, and sends a
 * notification only when either one actually changes. Each State change pushes the outgoing value
 * onto a history list, which GetLastState searches backwards to find the state to return to. The
 * wrapped ApplicationBehaviour is the proxy's Data and runs coroutines for callers.
 */
using System.Collections.Generic;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using Lorneren.ReviewTool.Model.Proxies;
using Lorneren.ReviewTool.Model.Enums;
using UnityEngine;
using System.Collections;

namespace Lorneren.ReviewTool.Model.Proxies
{
	public class ApplicationProxy : Proxy
	{
		new public const string NAME = "ApplicationProxy";
		/// <summary>
		/// Starts at the enum's default value, which the first change records in history.
		/// </summary>
		private ApplicationState _State;

		/// <summary>
		/// Created on the first State change, so GetLastState must be called only after State has
		/// changed at least once.
		/// </summary>
		private List<ApplicationState> _history;

        public ApplicationBehaviour ApplicationBehaviour
        {
            get
            {
                return Data as ApplicationBehaviour;
            }
        }

		public ApplicationState State
		{
			get
			{
				return _State;
			}

			set
			{
				// Assigning the current value does nothing: no history entry and no notification.
				if (_State != value)
				{
					if (_history == null)
					{
						_history = new List<ApplicationState>();
					}

					_history.Add(_State);
					_State = value;
					SendNotification("ReviewTool.ApplicationStateChanged", _State);
				}
			}
		}

		public ApplicationProxy(ApplicationBehaviour aApplicationBehaviour) : base(NAME, aApplicationBehaviour)
		{
		}

		public ApplicationState GetLastState()
		{
			int i = _history.Count;
			// Walks from newest to oldest and skips entries equal to the current State. Entries
			// are only pushed on a change, so the newest entry already differs from State; history
			// [A, B] with State C returns B.
			while (i-- > 0)
			{
				if (_history[i] != State)
				{
					return _history[i];
				}
			}
			return ApplicationState.Login;
		}

		MenuState _MenuState = MenuState.Close;

		public MenuState Menu
		{
			get { return _MenuState; }
			set
			{
				// The notification carries the new value and fires only on a real change; the menu
				// starts Close.
				if (_MenuState != value)
				{
					_MenuState = value;
					SendNotification("ReviewTool.MenuStateChanged", _MenuState);
				}
			}
		}

        /// <summary>
        /// Lets code that is not a MonoBehaviour run a coroutine on the wrapped
        /// ApplicationBehaviour.
        /// </summary>
        public void StartCoroutine(IEnumerator aEnumerator)
        {
            ApplicationBehaviour.StartCoroutine(aEnumerator);
        }
	}
}
