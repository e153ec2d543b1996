/*
 * Shows the share button only in the AR state and hides it otherwise. On registration it matches
 * the current state without animation. A click tracks a "Take Photo" analytics event and sends
 * ShareNotification. The click listener is added on register and removed on remove.
 */
using System.Collections.Generic;
using UnityEngine;
using PureMVC.Interfaces;
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.View.Components;
using Alsanex.UnityLib.UI;
using Lorneren.Bikes.Model.Proxies.Analytics;

namespace Lorneren.Bikes.View.Mediators
{
	public class ShareButtonMediator : BaseMediator
	{

		#region Constants
		public const string NAME = "ShareButtonMediator";

		#endregion


		#region variables

		/// <summary>
		/// Null when the view component is not a FadeButton, in which case OnRegister warns and
		/// wires nothing.
		/// </summary>
		public FadeButton Button
		{
			get { return ViewComponent as FadeButton; }
		}

		public override IEnumerable<string> ListNotificationInterests
        {
            get
            {
                return new List<string>()
                    {
					ApplicationStateChangeNotification
                    };
            }
        }

		#endregion


		#region Constructors

		public ShareButtonMediator(FadeButton aButton) : base(NAME, aButton)
		{
		}


		#endregion


		#region Overrides

		public override void OnRegister()
		{
			if(Button == null)
			{
				Debug.LogWarning("No ShareButton assigned.");
				return;
			}

			Button.onClick.AddListener(HandleClick);

			// Applies the current state immediately and without animation, since the state may
			// already be AR when the mediator registers.
			HandleApplicationState(TheApplicationProxy.State, false);
		}

		/// <summary>
		/// Removes the listener so clicks no longer reach a removed mediator.
		/// </summary>
		public override void OnRemove()
		{
			if (Button != null)
            {
				Button.onClick.RemoveListener(HandleClick);
			}
		}

        public override void HandleNotification(INotification aNotification)
        {
            string aName = aNotification.Name;

            switch (aName)
            {
				case ApplicationStateChangeNotification:
					HandleApplicationState((ApplicationState)aNotification.Body);
                    break;
            }
        }

		#endregion

		#region variables

		private void HandleApplicationState(ApplicationState aState, bool aAnimated = true)
        {
			// A single call covers both cases: true only for AR, so every other state hides the
			// button.
			Button.Show(aState == ApplicationState.AR, aAnimated);
		}
		
		private void HandleClick()
        {
			AnalyticsProxy.TrackEvent (AnalyticsProxy.CategoryConfigurator, "Take Photo", AnalyticsProxy.GetVariantName (null));
			SendNotification(ShareNotification);
		}


		#endregion
	}
}
