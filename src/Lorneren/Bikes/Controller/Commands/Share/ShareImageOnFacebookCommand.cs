/*
 * Hands image bytes from the notification body to the share proxy's Facebook share, with no text.
 * A body that is not a byte array is logged with a warning and nothing is shared.
 */
using Lorneren.Bikes.Model;
using Lorneren.Bikes.Model.Proxies;

using PureMVC.Interfaces;
using PureMVC.Patterns;

using UnityEngine;


namespace Lorneren.Bikes.Controller.Commands.Share
{
    public class ShareImageOnFacebookCommand : SimpleCommand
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
            theShareProxy.ShareImageOnFacebook(theImageData);
        }
    }
}
