/*
 * Shares image bytes on Twitter through the share proxy, with a hashtag that the configuration
 * derives from the model of the bike held by the bike proxy. A body that is not a byte array is
 * logged and nothing is shared.
 */
using Lorneren.Bikes.Configuration;
using Lorneren.Bikes.Model;
using Lorneren.Bikes.Model.Proxies;

using PureMVC.Interfaces;
using PureMVC.Patterns;

using UnityEngine;


namespace Lorneren.Bikes.Controller.Commands.Share
{
    public class ShareImageOnTwitterCommand : SimpleCommand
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
            BikeProxy theBikeProxy = (BikeProxy)Facade.RetrieveProxy(BikeProxy.NAME);

            // Bike.Model is read here, so a bike must already be set on the bike proxy when this
            // runs.
            theShareProxy.ShareImageOnTwitter(Config.GetShareHashTag(theBikeProxy.Bike.Model), theImageData);
        }
    }
}
