/*
 * Mirrors asset bundle downloads and deletions onto the bike models. The notification name chooses
 * loaded or not loaded, the body carries the bundle name, and every model using that bundle gets
 * its AssetBundleLoaded flag and State updated. Other notification names are ignored.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using Lorneren.Bikes.Model.VO;
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.Configuration;
using Lorneren.Bikes.Model.Enums;

namespace Lorneren.Bikes.Controller.Commands.Configuration
{
	/// <summary>
	/// Updates the loaded state of the bundles.
	/// </summary>
	public class UpdateAssetLoadedCommand : SimpleCommand
	{
		public override void Execute(INotification aNotification)
		{
			string theNotificationName = aNotification.Name;
			
			if (theNotificationName == "AssetBundleDownloaded")
			{
				// assetbundle loaded
				UpdateAssetBundleState((string)aNotification.Body, true);
			}
			else if (theNotificationName == "AssetBundleDeleted")
			{
				// asset bundle removed
				UpdateAssetBundleState((string)aNotification.Body, false);
			}
		}

		private void UpdateAssetBundleState(string aBundleName, bool aState)
		{
			BikeProxy bikeProxy = (BikeProxy)Facade.RetrieveProxy( BikeProxy.NAME );
			
			// Several models can share one bundle, so the loop does not stop at the first match.
			foreach(BikeConfiguration.Model theModel in bikeProxy.Models)
			{
				if(theModel.AssetBundleName == aBundleName)
				{
					theModel.AssetBundleLoaded = aState;
					// OnStateChange fires only if the value differs, so a repeated download does
					// not notify again.
					theModel.State = (aState) ? ModelState.Loaded : ModelState.NotLoaded;
				}
			}
		}
	}
}
