/*
 * Handles the back button. Its click sends ExitConfigureExplore while configure-explore mode is
 * active, and BackPressed otherwise. In kiosk mode, clicks in the Explore state are ignored. The
 * mode flag is toggled by the ConfigureExploreStarted and ConfigureExploreStopped notifications.
 */
using System.Collections.Generic;
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.Model.VO;
using Lorneren.Bikes.View.Components;
using Alsanex.UnityLib.UI;
using PureMVC.Interfaces;
using UnityEngine;

namespace Lorneren.Bikes.View.Mediators
{
	public class MenuButtonMediator : BaseMediator
	{
		public new const string NAME = "MenuButtonMediator";
		/// <summary>
		/// Tracks whether configure-explore mode is on. It decides what a click sends.
		/// </summary>
		bool _IsConfigureExploreMode = false;
		ApplicationState _PreviousState;

		public MenuButtonView Button { get { return ViewComponent as MenuButtonView; } }

		public override IEnumerable<string> ListNotificationInterests { get { return new List<string> { "ApplicationStateChanged", "MenuStateChanged", "ConfigureExploreStarted", "ConfigureExploreStopped" }; } }

		//------------------------------------
		//______________________________
        public MenuButtonMediator(MenuButtonView aButton) : base(NAME, aButton) { }

		//------------------------------------
		//______________________________
		public override void OnRegister()
		{
			if (Button == null)
			{
				Debug.LogWarning("No back button assigned.");
				return;
			}

			Button.OnClick = this.HandleButtonClick;
			UpdateState();
		}

		//------------------------------------
		//______________________________
		public override void HandleNotification(INotification aNotification)
		{
			switch(aNotification.Name)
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

		private void UpdateState()
		{

		}

		void HandleButtonClick(string name)
		{
			// Exiting configure-explore takes priority over going back, whatever the kiosk mode.
			if (_IsConfigureExploreMode)
			{
				SendNotification("ExitConfigureExplore");
			}
			else
			{
				if (TheLocalizationProxy.KioskMode)
				{
					// In kiosk mode, the Explore state sends nothing on click.
					if (TheApplicationProxy.State != ApplicationState.Explore)
					{
						SendNotification("BackPressed");
					}
				}
				else
				{
					SendNotification("BackPressed");
				}
			}
		}
	}
}
