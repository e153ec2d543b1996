/*
 * Shows the back button in the Explore state and in config states, but not in Explore while in
 * kiosk mode. Visibility is worked out again on each state or menu change and on configure-explore
 * start/stop. A click either leaves configure-explore or sends BackPressed.
 */
using System.Collections.Generic;
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.View.Components;
using PureMVC.Interfaces;
using UnityEngine;

namespace Lorneren.Bikes.View.Mediators
{
	/// <summary>
	/// Mediator for the back button.
	/// </summary>
	public class BackButtonMediator : BaseMediator
	{
		public new const string NAME = "BackButtonMediator";

		public MenuButtonView Button => ViewComponent as MenuButtonView;

		public override IEnumerable<string> ListNotificationInterests
		{
			get
			{
				return new List<string>()
				{
					"ApplicationStateChanged",
					"MenuStateChanged",
					"ConfigureExploreStarted",
					"ConfigureExploreStopped"
				};
			}
		}

		public BackButtonMediator(MenuButtonView aButton) : base(NAME, aButton)
		{

		}

		public override void OnRegister()
		{
			// Without a button nothing is wired, and a warning is logged instead.
			if (Button == null)
			{
				Debug.LogWarning("No back button assigned.");
				return;
			}

			Button.OnClick = HandleButtonClick;
			Button.Hide();
		}

		public override void HandleNotification(INotification aNotification)
		{
			switch (aNotification.Name)
			{
				case "MenuStateChanged":
				case "ApplicationStateChanged":
					UpdateState();
					break;
				case "ConfigureExploreStarted":
					_IsConfigureExploreMode = true;
					UpdateState();
					break;
				case "ConfigureExploreStopped":
					_IsConfigureExploreMode = false;
					UpdateState();
					break;
			}
		}
	
		/// <summary>
		/// Set and cleared by the configure-explore notifications; while true, clicks exit that
		/// mode instead of going back.
		/// </summary>
		private bool _IsConfigureExploreMode;
		private ApplicationState _PreviousState;
		private void UpdateState()
		{
			var show = TheApplicationProxy.State == ApplicationState.Explore ||
			           ApplicationProxy.IsConfigState(TheApplicationProxy.State);
			
			// Kiosk mode hides the button in Explore even though Explore would otherwise show it.
			if (TheLocalizationProxy.KioskMode && TheApplicationProxy.State == ApplicationState.Explore)
			{
				show = false;
			}
			
			if (show)
			{
				Button.Show(0.3f, 0.6f);
			}
			else
			{
				Button.Hide();
			}
		}


		private void HandleButtonClick(string name)
		{
			// Configure-explore mode takes precedence over kiosk and normal handling.
			if (_IsConfigureExploreMode)
			{
				SendNotification("ExitConfigureExplore");
				return;
			}

			if (TheLocalizationProxy.KioskMode)
			{
				// In kiosk mode a click in Explore does nothing, matching the hidden button there.
				if (TheApplicationProxy.State != ApplicationState.Explore)
					SendNotification("BackPressed");
			}
			else
			{
				SendNotification("BackPressed");
			}
		}
	}
}
