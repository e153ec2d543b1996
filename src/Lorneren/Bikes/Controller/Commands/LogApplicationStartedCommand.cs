/*
 * Starts the startup loads one frame after the command runs. Execute starts a coroutine on the
 * application proxy, because a command has no StartCoroutine of its own. After one frame the
 * coroutine shows the loading indicator, logs an analytics start event and stamps
 * DataLoadedCommand.StartLoadTime. It then asks the localization, asset bundle, asset mapping, USP
 * camera, media and onboarding proxies to load their data.
 */
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.Model.Proxies.Analytics;
using Lorneren.Core;
using Lorneren.Core.Model.Proxies.Loading;

using PureMVC.Interfaces;
using PureMVC.Patterns;

using System.Collections;
using System;

using UnityEngine;

namespace Lorneren.Bikes.Controller.Commands
{
    /**
	* A simple Command.
	*/
    public class LogApplicationStartedCommand : SimpleCommand
    {
        /// <summary>
        /// These properties look the proxy up on every access instead of caching it, so they return
        /// whatever is registered when the coroutine reads them.
        /// </summary>
        private LocalizationProxy theLocalizationProxy { get { return Facade.RetrieveProxy(LocalizationProxy.NAME) as LocalizationProxy; } }
        private ApplicationProxy theApplicationProxy { get { return Facade.RetrieveProxy(ApplicationProxy.NAME) as ApplicationProxy; } }

        /**
		* Execute logic for this command
		*   
		* This command has no response.
		* You can listen for any results which would be sent as notifications
		* and apply additional logic here.
		*/
        public override void Execute(INotification aNote)
        {
            theApplicationProxy.StartCoroutine(WaitOneFrame());
        }

        public IEnumerator WaitOneFrame()
        {
            yield return 0; //waits one frame so that logo panel is showing
            SendNotification(Constants.ShowActivityIndicator, CoreConstants.LOADING_ANIMATION_KEY);

            AnalyticsProxy theAnalyticsProxy = (AnalyticsProxy)Facade.RetrieveProxy(AnalyticsProxy.NAME);
            theAnalyticsProxy.LogEvent(AnalyticsConstants.Category.CONFIGURATOR, AnalyticsConstants.Action.START, AnalyticsConstants.Label.SPLASH_SCREEN);

            // The timestamp is taken before any of the loads below is requested, so it comes
            // before all of them.
            DataLoadedCommand.StartLoadTime = DateTime.Now;
            theLocalizationProxy.LoadRegions();
            // This proxy is retrieved under AssetBundleConstants.MANIFEST_LOADER rather than under
            // a NAME constant like the others.
            AssetBundlesProxy theAssetBundlesProxy = (AssetBundlesProxy)Facade.RetrieveProxy(AssetBundleConstants.MANIFEST_LOADER);
            theAssetBundlesProxy.LoadManifests();

            AssetMappingProxy theAssetMappingProxy = (AssetMappingProxy)Facade.RetrieveProxy(AssetMappingProxy.NAME);
            theAssetMappingProxy.LoadData();

            USPCameraProxy theUSPCameraProxy = (USPCameraProxy)Facade.RetrieveProxy(USPCameraProxy.NAME);
            theUSPCameraProxy.LoadData();

            MediaProxy theMediaProxy = (MediaProxy)Facade.RetrieveProxy(MediaProxy.NAME);
            theMediaProxy.LoadData();

            OnBoardingProxy theOnBoardingProxy = (OnBoardingProxy)Facade.RetrieveProxy(OnBoardingProxy.NAME);
            theOnBoardingProxy.LoadData();
        }
    }
}
