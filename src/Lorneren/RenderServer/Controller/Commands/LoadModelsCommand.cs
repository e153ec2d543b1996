using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.Model.VO;
using Lorneren.Core.Model.Proxies.Loading;
using Lorneren.Core.Model.VO;
using Lorneren.RenderServer.Model.Enums;
using Lorneren.RenderServer.Model.Proxies;
using UnityEngine;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System.Collections.Generic;

namespace Lorneren.RenderServer.Controller.Commands
{
    /// <summary>
    /// Drives model caching one bundle per pass: each pass requests the first manifest bundle not
    /// yet in the cached list, then waits for "RenderServer.LoadedModelsUpdated" to call it again.
    /// </summary>
    class LoadModelsCommand : SimpleCommand
    {
        public override void Execute(INotification aNotification)
        {
            base.Execute(aNotification);

            switch (aNotification.Name)
            {
                case "RenderServer.LoadedModelsUpdated":
                    // The body is the list of bundle names cached so far; a body of any other type
                    // reaches CacheNextModel as null.
                    CacheNextModel(aNotification.Body as List<string>);
                    break;
                // Any other notification, "RenderServer.LoadAllModels" among them, restarts
                // caching from an empty list.
                default:
                    //All
                    HandleStartCacheModels();
                    break;
            }
        }

        /**
         * This method will start the caching of all bike models
         */
        protected void HandleStartCacheModels()
        {
            // The state is set before the first load request so that it already reads
            // CachingAssets while loading runs.
            SendNotification("RenderServer.SetApplicationState", ApplicationState.CachingAssets);
            //We will start caching the models
            CacheNextModel(new List<string>());
        }

        /**
         * This method will cache the next model, if the model is already in cache, it will cache the next one
         */
        protected void CacheNextModel(List<string> aCachedBundles)
        {
            
            // Manifest order decides load order, because the first uncached bundle always wins.
            List<AssetFileManifestVO> manifestBundles = (Facade.RetrieveProxy("LoadAssetBundlesProxy") as AssetBundlesProxy).GetAssetFiles();
            bool done = true;
            string currentBundle = null;
            foreach (AssetFileManifestVO manifestBundle in manifestBundles)
            {
                currentBundle = manifestBundle.AssetBundleName;

                
                //If the model is not in cache, ...
                if (!aCachedBundles.Contains(currentBundle))
                {
                    done = false;

                    //we will load it
                    SendNotification("RenderServer.RequestLoadModel", currentBundle);

                    //EXIT FUNCTION
                    return;
                }
            }

            // This is reached only when every manifest bundle is in the list, and also when the
            // manifest is empty.
            if (done)
            {
                //The server is now ready to receive render requests
                (Facade.RetrieveProxy("ServerProxy") as ServerProxy).SetServerReady(true);
            }
        }
    }
}
