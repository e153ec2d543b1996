/*
 * Counts how many of six start-up proxies report Loaded and broadcasts that share as progress.
 * Only when all six are in does it rebuild BikeProxy.Models from the product feed, the asset
 * mapping and the asset bundle manifest. The model build joins each bike's variants to a prefab
 * mapping, and that mapping's bundle to a manifest entry. ApplicationProxy.State decides whether
 * the start-up finishing steps run, so they happen only while the state is still None.
 */
using System;
using System.Collections.Generic;
using Lorneren.Bikes.Configuration;
using Lorneren.Bikes.Controller.Notes;
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.Model.Proxies.Analytics;
using Lorneren.Bikes.Model.Proxies.ProductData;
using Lorneren.Bikes.Model.VO;
using Lorneren.Bikes.Model.VO.API;
using Lorneren.Bikes.View.Enums;
using Lorneren.Core;
using Lorneren.Core.Model.Proxies.Loading;

using PureMVC.Interfaces;
using PureMVC.Patterns;

namespace Lorneren.Bikes.Controller.Commands
{
	/// <summary>
	/// Runs each time one of the start-up data sets has loaded. Once all are in, it builds the bike
	/// models from the product data (again after every product data reload); the first time it also
	/// hides the loading indicator and opens the range menu.
	/// </summary>
	public class DataLoadedCommand : SimpleCommand
	{
		/// <summary>
		/// Set when the start-up loads begin; the startup load time is measured from it.
		/// </summary>
		public static DateTime StartLoadTime;

		public override void Execute(INotification aNotification)
		{
			ProductDataProxy theProductDataProxy = (ProductDataProxy)Facade.RetrieveProxy(ProductDataProxy.NAME);
			AssetBundlesProxy theAssetBundlesProxy = (AssetBundlesProxy)Facade.RetrieveProxy(AssetBundlesProxy.NAME);
			AssetMappingProxy theAssetMappingProxy = (AssetMappingProxy)Facade.RetrieveProxy(AssetMappingProxy.NAME);

			bool[] theLoads = {
				theProductDataProxy.Loaded,
				theAssetBundlesProxy.Loaded,
				theAssetMappingProxy.Loaded,
				((USPCameraProxy)Facade.RetrieveProxy(USPCameraProxy.NAME)).Loaded,
				((MediaProxy)Facade.RetrieveProxy(MediaProxy.NAME)).Loaded,
				((OnBoardingProxy)Facade.RetrieveProxy(OnBoardingProxy.NAME)).Loaded
			};
			// The cast to float comes before the division; integer division would give 0 until
			// every flag is set. With four of six loaded the progress is 4/6, about 0.67.
			float theProgress = (float)Array.FindAll(theLoads, aLoaded => aLoaded).Length / theLoads.Length;
			SendNotification(LornerenBikesNotes.DATA_LOAD_PROGRESS, theProgress);

			// Earlier runs stop here after reporting progress, so models are never built from a
			// partial set of data.
			if (theProgress < 1f)
			{
				return;
			}

			BikeProxy theBikeProxy = (BikeProxy)Facade.RetrieveProxy(BikeProxy.NAME);
			// The whole list is replaced on each complete run, so models from an earlier build are
			// not kept.
			theBikeProxy.Models = CreateModels(theProductDataProxy, theAssetMappingProxy, theAssetBundlesProxy);
			SendNotification(LornerenBikesNotes.BIKE_DATA_LOADED);

			ApplicationProxy theApplicationProxy = (ApplicationProxy)Facade.RetrieveProxy(ApplicationProxy.NAME);
			// Runs only while no state has been set, so later complete runs leave the current
			// screen alone. The indicator is hidden and the load time tracked before the change to
			// RangeMenu is requested.
			if (theApplicationProxy.State == ApplicationState.None)
			{
				SendNotification(LornerenBikesNotes.HIDE_ACTIVITY_INDICATOR, CoreConstants.LOADING_ANIMATION_KEY);
				AnalyticsProxy.TrackEvent(AnalyticsProxy.CAT_APPSTATS, AnalyticsProxy.ACTION_STARTUP_LOAD_TIME, (DateTime.Now - StartLoadTime).TotalSeconds);
				SendNotification(LornerenBikesNotes.SET_APPLICATION_STATE, ApplicationState.RangeMenu);
			}
		}

		/// <summary>
		/// One model per bike of the categories feed, joined to its asset bundle through the
		/// prefab mapping of its variants.
		/// </summary>
		private List<BikeConfiguration.Model> CreateModels(ProductDataProxy aProductDataProxy, AssetMappingProxy aAssetMappingProxy, AssetBundlesProxy aAssetBundlesProxy)
		{
			List<BikeConfiguration.Model> theModels = new List<BikeConfiguration.Model>();

			foreach (KeyValuePair<BikeCategory, BikeCategoryVO> theCategory in aProductDataProxy.BikeCategories)
			{
				foreach (BikeCategoryModelVO theBike in theCategory.Value.Bikes)
				{
					List<string> theVariantIds = theBike.Variants.ConvertAll(aVariant => aVariant.Id);
					BikeConfiguration.Model theModel = new BikeConfiguration.Model
					{
						Name = theBike.Id,
						NameStr = theBike.Name,
						category = theCategory.Key,
						logoUrl = theBike.AppLogoImageUrl,
						thumbUrl = theBike.AppThumbnailImageUrl,
						backgroundUrl = theBike.AppCarouselImageUrl,
						videoUrl = theBike.AppVideoUrl,
						isNew = theBike.AppIsNew,
						ValidVariantIds = aAssetMappingProxy.GetValidVariants(theVariantIds)
					};
					// Names of the valid variants in feed order, joined by " / ": variants A, B
					// and C with only A and C valid give "A / C".
					theModel.VariantsStr = string.Join(" / ", theBike.Variants.FindAll(aVariant => theModel.ValidVariantIds.Contains(aVariant.Id)).ConvertAll(aVariant => aVariant.Name));

					// Only the first valid variant picks the asset map. A bike with no valid
					// variant gets no map and a null bundle name, yet it is still added.
					AssetMapVO theAssetMap = (theModel.ValidVariantIds.Count > 0) ? aAssetMappingProxy.GetAssetMapOfVariant(theModel.ValidVariantIds[0]) : null;
					theModel.AssetBundleName = (theAssetMap != null) ? theAssetMap.AssetBundle : null;
					AssetFileManifestVO theAssetFile = aAssetBundlesProxy.GetAssetFileByAssetBundleName(theModel.AssetBundleName);
					// Without a manifest entry, AssetBundleLoaded and SizeStr keep whatever the
					// model starts with.
					if (theAssetFile != null)
					{
						theModel.AssetBundleLoaded = theAssetFile.Loaded;
						theModel.SizeStr = theAssetFile.SizeStr;
					}
					theModel.State = theModel.AssetBundleLoaded ? ModelState.Loaded : ModelState.NotLoaded;

					theModels.Add(theModel);
				}
			}
			return theModels;
		}
	}
}
