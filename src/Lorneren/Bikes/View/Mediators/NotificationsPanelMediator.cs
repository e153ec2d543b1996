/*
 * Shows a modal panel for NotificationVO requests and passes the user's choice back to the
 * requester. "ShowNotificationPanel" fills the title, body and button texts, stores the request's
 * response handler and shows the panel. A Yes, No or Close click calls that handler with true or
 * false, then sends "HideNotificationPanel", which this mediator handles by hiding the panel.
 */
using Alsanex.UnityLib.UI;
using Lorneren.Core.Model.VO;
using Lorneren.Bikes.View.Components;
using PureMVC.Interfaces;
using System.Collections.Generic;
using UnityEngine;

namespace Lorneren.Bikes.View.Mediators
{
    public class NotificationsPanelMediator : BaseMediator
    {
        public new const string NAME = "NotificationsPanelMediator";

        public NotificationsPanel NotificationsPanel
        {
            get { return ViewComponent as NotificationsPanel; }
        }

        /// <summary>
        /// Replaced by each "ShowNotificationPanel", so a click answers only the most recent
        /// request.
        /// </summary>
        private NotificationResponseHandler _NotificationHandler;

        public override IEnumerable<string> ListNotificationInterests
        {
            get
            {
                return new List<string>()
                {
                    "ShowNotificationPanel",
                    "HideNotificationPanel"
                };
            }
        }

        public NotificationsPanelMediator(NotificationsPanel aNotificationPanel) : base(NAME, aNotificationPanel)
        {
        }

        public override void OnRegister()
        {
            if (NotificationsPanel == null)
            {
                Debug.LogWarning("No notification panel assigned.");
                // Without a panel, registration stops before the click callback is wired.
                return;
            }

            NotificationsPanel.OnClick = HandleButtonClick;
            NotificationsPanel.Hide(0f, 0f);
        }

        public override void HandleNotification(INotification aNotification)
        {
            switch (aNotification.Name)
            {
                case "ShowNotificationPanel":
                    NotificationVO aVO = (NotificationVO)aNotification.Body;
                    // ToUpper uses the current culture's casing rules; the body and button texts
                    // are used as given.
                    NotificationsPanel.notificationsTitleText.text = aVO.Title.ToUpper();
                    NotificationsPanel.notificationsBodyText.text = aVO.Body;

                    NotificationsPanel.notificationsNoText.text = aVO.NoText;
                    NotificationsPanel.notificationsYesText.text = aVO.YesText;
                    // The No button is shown only when showNoText is true, but Close still answers
                    // false.
                    NotificationsPanel.NoButton.gameObject.SetActive(aVO.showNoText);

                    _NotificationHandler = aVO.ResponseHandler;

                    NotificationsPanel.Show(0.3f, 0f);
                    break;

                case "HideNotificationPanel":
                    NotificationsPanel.Hide(0.3f, 0f);
                    break;
            }
        }

        private void HandleButtonClick(string aName)
        {
            switch (aName)
            {
                // Close and No both answer false, so the requester cannot tell them apart.
                case "Close":
                case "No":
                    _NotificationHandler(false);
                    SendNotification("HideNotificationPanel");
                    break;

                case "Yes":
                    _NotificationHandler(true);
                    SendNotification("HideNotificationPanel");
                    break;
            }
        }
    }
}
