/*
 * Asks the user before opening a link. Execute takes the URL from the notification body, drops a
 * null or empty one and passes a callback to ShowOpenUrlNotification, which requests a localized
 * yes/no notification panel. Application.OpenURL runs only when that callback receives true.
 */
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Core.Model.VO;

using PureMVC.Interfaces;
using PureMVC.Patterns;

using UnityEngine;

namespace Lorneren.Bikes.Controller.Commands
{
    public class OpenUrlCommand : SimpleCommand
    {

        public override void Execute(PureMVC.Interfaces.INotification aNotification)
        {
            string theUrl = aNotification.Body as string;
            if (string.IsNullOrEmpty(theUrl))
            {
                return;
            }
            // The delegate captures theUrl, so the URL is still available when the panel answers
            // after Execute has returned.
            ShowOpenUrlNotification(delegate (bool yesNo)
            {
                if (yesNo)
                {
                    Application.OpenURL(theUrl);
                }
            });
        }

        private void ShowOpenUrlNotification(NotificationResponseHandler aResponseHandler)
        {
            LocalizationProxy theLocalizationProxy = Facade.RetrieveProxy(LocalizationProxy.NAME) as LocalizationProxy;
            // The title and body pass "NA" as a second argument to GetText, while the button texts
            // pass only the key.
            NotificationVO theVO = new NotificationVO
            {
                Title = theLocalizationProxy.GetText(Model.NotificationKeys.APP_NOTIFICATIONS_OPEN_LINK, "NA"),
                Body = theLocalizationProxy.GetText(Model.NotificationKeys.APP_NOTIFICATIONS_OPEN_LINK_DETAILS, "NA"),
                YesText = theLocalizationProxy.GetText(Model.NotificationKeys.APP_NOTIFICATIONS_YES),
                NoText = theLocalizationProxy.GetText(Model.NotificationKeys.APP_NOTIFICATIONS_NO),
                ResponseHandler = aResponseHandler
            };
            SendNotification(NotificationConstants.NOTIFICATION_PANEL, theVO);
        }
    }
}
