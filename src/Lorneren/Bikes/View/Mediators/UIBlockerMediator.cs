/*
 * Shows or hides a blocking view in response to a "BlockViewFromInteraction" notification whose
 * body is a bool. The blocker starts hidden as soon as the mediator is registered.
 */
using System.Collections.Generic;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using Lorneren.Bikes.View.Components;
using Lorneren.Bikes.Model;

namespace Lorneren.Bikes.View.Mediators
{
	public class UIBlockerMediator : Mediator
	{
        public new const string NAME = "UIBlockerMediator";
        HashSet<string> _Requesters = new HashSet<string>();

        public override IEnumerable<string> ListNotificationInterests
        {
            get
            {
                return new List<string>()
                {
                    "BlockViewFromInteraction"
                };
            }
        }

        public BlockerView View { get { return ViewComponent as BlockerView; } }

        public UIBlockerMediator(BlockerView aView) : base(NAME, aView) { }

		public override void OnRegister()
		{
			BlockView(false);
		}

        public override void HandleNotification(INotification aNotification)
        {
            switch (aNotification.Name)
            {
                case "BlockViewFromInteraction":
                    // The body is unboxed as a bool: true activates the blocker's GameObject and
                    // false deactivates it.
                    BlockView((bool)aNotification.Body);
                    break;
            }
        }

        private void BlockView(bool aActive)
		{
			// Does nothing when the view component is not a BlockerView.
			if (View != null)
			{
				View.gameObject.SetActive(aActive);
			}
		}
	}
}
