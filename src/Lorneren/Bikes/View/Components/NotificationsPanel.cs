/*
 * A button-behaviour panel that holds the notification title, body and yes/no texts and buttons;
 * Show and Hide add nothing and pass their durations and delays straight to the base class.
 */
using Alsanex.UnityLib.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Lorneren.Bikes.View.Components
{

    public class NotificationsPanel : BaseButtonBehavior
    {
        public Text notificationsTitleText;
        public Text notificationsBodyText;
        public Text notificationsNoText;
        public Text notificationsYesText;

        public GameObject YesButton;
        public GameObject NoButton;

        public override void Show(float aDuration = 0.3f, float aStartDelay = 0)
        {
            base.Show(aDuration, aStartDelay);
        }

        public override void Hide(float aDuration = 0.3f, float aEndDelay = 0)
        {
            base.Hide(aDuration, aEndDelay);
        }
    }
}
