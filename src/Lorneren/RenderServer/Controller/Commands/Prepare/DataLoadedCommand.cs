/*
 * Gates the move from loading data to caching models. Each of the three loaded notifications runs
 * Execute, and only once the mapping, manifest and camera proxies all report Loaded does it clear
 * Unity's bundle cache and walk the manifest. Bundles are downloaded one at a time, each finished
 * download calling CheckAssetsDownloaded again, until every entry is loaded. Then DataLoaded and
 * LoadAllModels are sent, the latter handled by LoadModelsCommand.
 */
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.Model.VO;
using Lorneren.Core.Model.Proxies;
using Lorneren.Core.Model.Proxies.Loading;
using Lorneren.RenderServer.Model.Enums;
using Lorneren.RenderServer.Model.Proxies;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using System;

namespace Lorneren.RenderServer.Controller.Commands.Prepare
{
    public class DataLoadedCommand : SimpleCommand
    {
        /// <summary>
        /// These getters look the proxy up on every access rather than holding it.
        /// </summary>
        private AssetBundlesProxy theAssetBundlesProxy { get { return (Facade.RetrieveProxy("LoadAssetBundlesProxy") as AssetBundlesProxy); } }
        private Lorneren.RenderServer.Model.Proxies.ApplicationProxy theApplicationProxy { get { return (Facade.RetrieveProxy("ApplicationProxy") as Lorneren.RenderServer.Model.Proxies.ApplicationProxy); } }
        private AssetMappingProxy theAssetMappingProxy { get { return (Facade.RetrieveProxy("AssetMappingProxy") as AssetMappingProxy); } }
        private CameraDataProxy theCameraProxy { get { return (Facade.RetrieveProxy("CameraDataProxy") as CameraDataProxy); } }

        public override void Execute(INotification notification)
        {
            base.Execute(notification);

            // Earlier notifications find at least one proxy still loading and do nothing; the last
            // of the three starts the download walk.
            if (theAssetMappingProxy.Loaded && theAssetBundlesProxy.Loaded && theCameraProxy.Loaded)
            {
                //Clear all cached bundles
                Caching.ClearCache();

                CheckAssetsDownloaded();
            }
        }

        /// <summary>
        /// Starts at most one download per call and returns; the completion callback re-enters this
        /// method, which skips entries already Loaded, so the manifest is worked through in order.
        /// </summary>
        private void CheckAssetsDownloaded()
        {
            System.Collections.Generic.List<AssetFileManifestVO> manifestAssets = theAssetBundlesProxy.GetAssetFiles();

            bool done = true;

            string theBundleName = null;
            foreach (AssetFileManifestVO manifestAsset in manifestAssets)
            {
                theBundleName = manifestAsset.AssetBundleName;
                if (!manifestAsset.Loaded)
                {
                    done = false;

                    // Each call gets its own progress variable, shared only by the callbacks of
                    // this one download.
                    float theProgress = 0f;

                    SendNotification("RenderServer.SetApplicationState", ApplicationState.DownloadAssets);
                    SendNotification("RenderServer.LogDebug", "Download asset: " + theBundleName);

                    theAssetBundlesProxy.GetAsset(manifestAsset.AssetBundleName, () =>
                    {
                        // Moves on only when the progress callback has reported 1 or more; a
                        // completion seen before that does not advance the walk.
                        if (theProgress >= 1f)
                        {
                            SendNotification("RenderServer.LogDebug", "Downloading asset completed: " + theBundleName);
                            CheckAssetsDownloaded();
                        }
                    }, (Exception exception) => {
                        SendNotification("RenderServer.LogError", "Exception in CheckAssetsDownloaded: " + exception.Message);
                    },
                    (float progress) =>
                    {
                        theProgress = progress;
                    });
                    return;
                }
            }

            if (done)
            {
                // theBundleName is still null only when the manifest had no entries, so an empty
                // manifest logs a warning and never sends DataLoaded.
                if (theBundleName != null)
                {
                    OnAllDataLoaded();
                }
                else
                {
                    SendNotification("RenderServer.LogWarning", "WARNING: No assets in manifest to download?");
                }
            }
        }

        private void OnAllDataLoaded()
        {
            SendNotification("RenderServer.LogDebug", "OnAllDataLoaded");
            
            SendNotification("RenderServer.DataLoaded");

            SendNotification("RenderServer.LoadAllModels");
        }
    }
}
