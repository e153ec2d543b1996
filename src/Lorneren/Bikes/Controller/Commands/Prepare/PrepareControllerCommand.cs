/*
 * Registers the controller commands with the facade by notification name, so a later
 * SendNotification with one of these names runs the mapped command. Several names share one
 * command class. BackCommand, for example, compares the notification name to tell a hard back from
 * a plain one. Registration has to run before any of these notifications is sent, or nothing will
 * handle them.
 */
using Lorneren.Bikes.Controller.Commands.AR;
using Lorneren.Bikes.Controller.Commands.Configuration;
using Lorneren.Bikes.Controller.Commands.Locale;
using Lorneren.Bikes.Controller.Commands.Share;

using PureMVC.Interfaces;
using PureMVC.Patterns;

using Lorneren.Assets.Source.LornerenBikes.Model.Enums;

namespace Lorneren.Bikes.Controller.Commands.Prepare
{
    /**
	* Register all Command with the framework up front
	* so that we don't have any magic strings elsewhere
	*/
    public class PrepareControllerCommand : SimpleCommand
    {
        /**
		* Register the SimpleCommand and MacroCommand classes with their Notification names.	  	
		*/
        public override void Execute(INotification aNote)
        {
            // AssetManifestLoaded goes to DataLoadedCommand, like the load-finished names grouped
            // further down.
            Facade.RegisterCommand("AssetManifestLoaded", typeof(DataLoadedCommand));
            Facade.RegisterCommand("RemoveModel", typeof(DeselectModelCommand));
            Facade.RegisterCommand("RequestNotificationPanel", typeof(NotificationCommand));
            Facade.RegisterCommand("JSONProxyLogEvent", typeof(LogJSONProxyEventsCommand));

            Facade.RegisterCommand("SetApplicationState", typeof(SetApplicationStateCommand));
            Facade.RegisterCommand("SetMenuState", typeof(SetMenuStateCommand));
            // Both back names go to BackCommand, which checks the notification name in the AR and
            // Categories states.
            Facade.RegisterCommand("BackPressed", typeof(BackCommand));
            Facade.RegisterCommand("HardBackPressed", typeof(BackCommand));

            Facade.RegisterCommand("SelectBikeFeature", typeof(SelectBikeFeatureCommand));
            Facade.RegisterCommand("SelectNextBikeFeature", typeof(SelectNextBikeFeatureCommand));
            Facade.RegisterCommand("SelectPreviousBikeFeature", typeof(SelectPreviousBikeFeatureCommand));
            // LoadBike goes to SelectVariantCommand, while SelectModel and BikeModelDataLoaded
            // both go to SelectModelCommand.
            Facade.RegisterCommand("LoadBike", typeof(SelectVariantCommand));
            Facade.RegisterCommand("SelectModel", typeof(SelectModelCommand));
            Facade.RegisterCommand("BikeModelDataLoaded", typeof(SelectModelCommand));
            // Setting a colour, adding an item and removing an item all share
            // SelectBikeItemCommand.
            Facade.RegisterCommand("SetColor", typeof(SelectBikeItemCommand));
            Facade.RegisterCommand("AddItem", typeof(SelectBikeItemCommand));
            Facade.RegisterCommand("RemoveItem", typeof(SelectBikeItemCommand));
            Facade.RegisterCommand("PreviewItem", typeof(PreviewItemCommand));

            // The AR lifecycle: requests to start and stop, then the started, failed and stopped
            // results.
            Facade.RegisterCommand("ShowAR", typeof(StartARCommand));
            Facade.RegisterCommand("StopAR", typeof(StopARCommand));
            Facade.RegisterCommand("ARStarted", typeof(ARStartedCommand));
            Facade.RegisterCommand("ARFailed", typeof(ARFailedCommand));
            Facade.RegisterCommand("ARStopped", typeof(ARStoppedCommand));

            // RequestCamera casts its body to UseCameraRequest. Share opens the share dialog from
            // the active camera. Each ShareImage name and SaveImageToPhotoLibrary expects the
            // image bytes as its body and logs a warning and returns when the body is not a byte
            // array.
            Facade.RegisterCommand("RequestCamera", typeof(RequestCameraCommand));
            Facade.RegisterCommand("Share", typeof(ShareCommand));
            Facade.RegisterCommand("ShareImageOnFacebook", typeof(ShareImageOnFacebookCommand));
            Facade.RegisterCommand("ShareImageOnTwitter", typeof(ShareImageOnTwitterCommand));
            Facade.RegisterCommand("ShareImageByEmail", typeof(ShareImageByEmailCommand));
            Facade.RegisterCommand("ShareImageOnWhatsapp", typeof(ShareImageOnWhatsAppCommand));
            Facade.RegisterCommand("ShareImageOnDefaultapp", typeof(ShareImageOnDefaultAppCommand));
            Facade.RegisterCommand("SaveImageToPhotoLibrary", typeof(SaveImageToPhotoLibraryCommand));

            // Four locale and language events share LocaleChangeCommand; RegisterText has a
            // command of its own.
            Facade.RegisterCommand("LocaleUpdate", typeof(LocaleChangeCommand));
            Facade.RegisterCommand("LanguageUpdate", typeof(LocaleChangeCommand));
            Facade.RegisterCommand("LanguageLoaded", typeof(LocaleChangeCommand));
            Facade.RegisterCommand("RegionsLoaded", typeof(LocaleChangeCommand));
            Facade.RegisterCommand("RegisterText", typeof(RegisterTextElementCommand));

            // These load-finished names all share DataLoadedCommand.
            Facade.RegisterCommand("LocaleLoaded", typeof(DataLoadedCommand));
            Facade.RegisterCommand("AssetMappingLoaded", typeof(DataLoadedCommand));
            Facade.RegisterCommand("USPSLoaded", typeof(DataLoadedCommand));
            Facade.RegisterCommand("ColorIconsLoaded", typeof(DataLoadedCommand));
            Facade.RegisterCommand("MediaDataLoaded", typeof(DataLoadedCommand));
            Facade.RegisterCommand("OnBoardingDataLoaded", typeof(DataLoadedCommand));

            // Both the download and the deletion of an asset bundle are handled by
            // UpdateAssetLoadedCommand.
            Facade.RegisterCommand("AssetBundleDownloaded", typeof(UpdateAssetLoadedCommand));
            Facade.RegisterCommand("AssetBundleDeleted", typeof(UpdateAssetLoadedCommand));

            // OpenExternalLink expects a URL string body and asks the user before opening it.
            Facade.RegisterCommand("OpenExternalLink", typeof(OpenUrlCommand));
        }
    }
}
