/*
 * Removes the asset of a deselected model, named by the notification body, from the proxy
 * registered as LoadAssetBundlesProxy.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;

using Lorneren.Bikes.Model.Proxies;
using Lorneren.Core.Model.Proxies.Loading;

namespace Lorneren.Bikes.Controller.Commands.Configuration
{
    public class DeselectModelCommand : SimpleCommand
    {
        public override void Execute(INotification notification)
        {
            base.Execute(notification);
            // A body that is not a string becomes null here instead of throwing.
            string modelName = notification.Body as string;
            AssetBundlesProxy loadAssetBundlesProxy = Facade.RetrieveProxy("LoadAssetBundlesProxy") as AssetBundlesProxy;
            loadAssetBundlesProxy.RemoveAsset(modelName);
        }
    }
}
