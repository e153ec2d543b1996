/*
 * Shares image bytes by email through the share proxy. The bytes are attached as a JPEG with a
 * fixed file name, together with the localized share text, a null link and an empty third text
 * argument. A body that is not a byte array is logged and nothing is sent.
 */
using Lorneren.Bikes.Model;
using Lorneren.Bikes.Model.Proxies;

using PureMVC.Interfaces;
using PureMVC.Patterns;

using UnityEngine;


namespace Lorneren.Bikes.Controller.Commands.Share
{
    public class ShareImageByEmailCommand : SimpleCommand
    {
        public override void Execute(INotification aNotification)
        {
            byte[] theImageData = aNotification.Body as byte[];
            if (theImageData == null)
            {
                Debug.LogWarning("No image data specified");
                return;
            }

            string firebaseDynamicLink = null;
            ShareProxy theShareProxy = (ShareProxy)Facade.RetrieveProxy(ShareProxy.NAME);
            theShareProxy.ShareByEmail
            (
                firebaseDynamicLink,
                LanguageUtilities.GetText(NotificationKeys.SHARE_FACEBOOK_SHARE, Texts.DEFAULT_SHARE_FACEBOOK_SHARE),
                "",
                theImageData,
                "AfricaTwin.jpg",
                "image/jpeg"
            );
        }
    }
}
