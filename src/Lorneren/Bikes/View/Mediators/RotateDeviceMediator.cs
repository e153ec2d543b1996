/*
 * Shows a rotate-device prompt only while the application is in the Explore state and the device
 * is not in landscape. The condition is re-evaluated on every state change and orientation change.
 * The prompt starts hidden without animation, and its title text is registered for localization.
 */
using System.Collections.Generic;
using UnityEngine;
using Lorneren.Bikes.View.Components;
using PureMVC.Interfaces;
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.Model.VO;
using RSG;
using Lorneren.Bikes.Model.Enums;

namespace Lorneren.Bikes.View.Mediators
{
	public class RotateDeviceMediator : BaseMediator
	{
		#region Constants

		public const string NAME = "RotateDeviceMediator";

		#endregion


        #region variables

        public override IEnumerable<string> ListNotificationInterests
        {
            get
            {
                return new List<string>()
                    {
					ApplicationStateChangeNotification,
					ScreenOrientationChangedNotification,
                    };
            }
        }

        public RotateDeviceView View {
            get { return ViewComponent as RotateDeviceView; }
        }

		#endregion


		#region Constructors

		public RotateDeviceMediator(RotateDeviceView aView): base(NAME, aView)
		{

		}

		#endregion


		#region IMediator Interface

		override public void OnRegister()
        {
			// Hidden immediately and without animation, so the prompt never flashes before the
			// first check.
			ShowIcon(false, false);

			 if (View != null && View.Title != null)
             {
                // The third TextVO argument is false here, unlike the menu mediators.
                SendNotification (RegisterTextNotification, new TextVO ("APP_ROTATE_DEVICE_LABEL", View.Title, false));
            }
		}

        public override void HandleNotification(INotification aNotification)
        {
            string aName = aNotification.Name;

            switch (aName)
            {
			case ApplicationStateChangeNotification:
			case ScreenOrientationChangedNotification:
				CheckViewState ();
                break;
            }
        }

		#endregion

		private void CheckViewState()
		{
			// Reads state and orientation from the proxy rather than from the notification body,
			// so both notification kinds share one check. For example, Explore in portrait shows
			// the prompt, while AR in portrait hides it.
			ShowIcon (TheApplicationProxy.State == ApplicationState.Explore && !TheApplicationProxy.IsLandscapeOrientation());
		}

		/// <summary>
		/// Only showing differs between the two modes. Hide is called without arguments either way.
		/// </summary>
		private void ShowIcon(bool aShow, bool aAnimate = true)
        {
			if (View != null)
            {
				if (aAnimate)
                {
					if (aShow)
                    {
						View.Show(0.3f, 0.35f);
					}
					else
                    {
						View.Hide();
					}
				}
				else
                {
					if (aShow)
                    {
						View.Show();
					}
					else
                    {
						View.Hide();
					}
				}
			}
		}
	}
}
