/*
 * Shows or hides an overlay icon in response to PureMVC notifications. The overlay starts hidden
 * at registration. A "ShowMissingAccessoryIcon" notification carrying a bool shows or hides it,
 * and any application state change hides it if it is visible.
 */
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.View.Components;

namespace Lorneren.Bikes.View.Mediators
{
    using PureMVC.Interfaces;
    using System.Collections.Generic;

    public class MissingAccessoryIconMediator : PureMVC.Patterns.Mediator
    {        
        public new const string NAME = "MissingAccessoryIconMediator";


        public override IEnumerable<string> ListNotificationInterests
        {
            get
            {
                return new List<string>()
                {
                    "ShowMissingAccessoryIcon",
                    "ApplicationStateChanged"
                };
            }
        }

        public MissingAccessoryIconOverlay View
        {
            get { return ViewComponent as MissingAccessoryIconOverlay; }
        }


        private HashSet<string> _Requesters = new HashSet<string>();

        public MissingAccessoryIconMediator(MissingAccessoryIconOverlay aView)
            : base(NAME, aView)
        {
        }

        public override void OnRegister()
        {
            View.Hide(0f, 0f);
        }

        /// <summary>
        /// The body of "ShowMissingAccessoryIcon" must be a boxed bool, or the cast in the case
        /// below throws.
        /// </summary>
        public override void HandleNotification(INotification aNotification)
        {
            switch (aNotification.Name)
            {
                case "ShowMissingAccessoryIcon":
                    BlockView((bool)aNotification.Body);
                    return;
                case "ApplicationStateChanged":
                    // Checking Visible first means a state change never starts a hide on an
                    // overlay that is already hidden.
                    if (View.Visible)
                    {
                        View.Hide(.3f, 0f);
                    }
                    break;
            }
        }

        /// <summary>
        /// True calls Show and false calls Hide, both with 0.3 as the first argument rather than
        /// the 0 used in OnRegister; nothing happens when no overlay is attached.
        /// </summary>
        private void BlockView(bool aActive)
        {
            if (View != null )
            {
                if (aActive)
                {
                    View.Show(.3f, 0f);
                } else 
                {
                    View.Hide(.3f, 0f);
                }
            }
        }
    }
}
