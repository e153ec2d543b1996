/*
 * Passes image bytes from the notification body to the share proxy's default-app share, with the
 * same localized share text the email share uses. A body that is not a byte array is logged and
 * nothing is shared.
 */
using Lorneren.Bikes.Model;
using Lorneren.Bikes.Model.Proxies;

using PureMVC.Interfaces;
using PureMVC.Patterns;

using UnityEngine;


namespace Lorneren.Bikes.Controller.Commands.Share
{
    public class ShareImageOnDefaultAppCommand : SimpleCommand
    {
        public override void Execute(INotification aNotification)
        {
            byte[] theImageData = aNotification.Body as byte[];
            if (theImageData == null)
            {
                Debug.LogWarning("No image data specified");
                return;
            }

            ShareProxy theShareProxy = (ShareProxy)Facade.RetrieveProxy(ShareProxy.NAME);
            theShareProxy.ShareImageOnDefaultApp(LanguageUtilities.GetText(NotificationKeys.SHARE_FACEBOOK_SHARE, Texts.DEFAULT_SHARE_FACEBOOK_SHARE), theImageData);

        }
    }
}
