/*
 * Final startup step: logs the started message with the version label, moves the application into
 * the Startup state and starts loading the asset manifests, the asset mapping and the camera data.
 * DataLoadedCommand, registered for the three loaded notifications, waits until all three proxies
 * report Loaded before downloading bundles.
 */
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.Model.VO;
using Lorneren.Core.Model.Proxies;
using Lorneren.Core.Model.Proxies.Loading;
using Lorneren.RenderServer.Configuration;
using Lorneren.RenderServer.Model.Enums;
using Lorneren.RenderServer.Model.Proxies;
using Lorneren.RenderServer.Model.VO;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace Lorneren.RenderServer.Controller.Commands
{
    public class ApplicationStartedCommand : SimpleCommand
    {
        public override void Execute(INotification aNote)
        {
            SendNotification("RenderServer.LogInfo", "Render Server: " + Config.RenderServerVersionString + " - Started");
            SendNotification("RenderServer.SetApplicationState", ApplicationState.Startup);

            (Facade.RetrieveProxy("LoadAssetBundlesProxy") as AssetBundlesProxy).LoadManifests(null, null);
            (Facade.RetrieveProxy("AssetMappingProxy") as AssetMappingProxy).LoadData();
            (Facade.RetrieveProxy("CameraDataProxy") as CameraDataProxy).LoadData();
        }
    }
}
