/*
 * Collects string constants that name application notifications, grouped by area: application
 * state and activity indicator, video player, feature scenes and AR, sharing, menu, localisation
 * and data loading, settings and terms, the bike configurator, the explore scene, camera, back
 * handling, download status and range categories. The class holds no logic or state. A listener
 * keyed on one of these strings matches by value, so two constants with the same string could not
 * be told apart. Several values differ from their constant names; those are noted where they
 * occur.
 */
using Lorneren.Core;
using UnityEngine;

namespace Lorneren.Bikes.Controller.Notes
{
    /// <summary>
    /// Constants are compile-time values copied into each caller's assembly, so changing a string
    /// means every assembly that uses it must be rebuilt too.
    /// </summary>
    public class LornerenBikesNotes {

        //
        // Application State
        //
        public const string SET_APPLICATION_STATE = "SetApplicationState";
        /// <summary>
        /// The extra spaces before the equals sign are only layout and leave the value unchanged.
        /// </summary>
        public const string APPLICATION_STATE_CHANGED  = "ApplicationStateChanged";

        // 
        // Application Status
        //
        public const string SHOW_ACTIVITY_INDICATOR = "ShowActivityIndicator";
        public const string HIDE_ACTIVITY_INDICATOR = "HideActivityIndicator";
        /// <summary>
        /// This is a separate note from HIDE_ACTIVITY_INDICATOR with its own string, so a listener
        /// that handles one does not receive the other.
        /// </summary>
        public const string HIDE_ACTIVITY_INDICATOR_FORCED = "HideActivityIndicatorForced";
        
        public const string BLOCK_VIEW = "BlockViewFromInteraction";
                
        public const string OPEN_VIDEOPLAYER = "OpenVideoPlayer";
        public const string VIDEOPLAYER_OPENED = "VideoPlayerOpened";
        public const string VIDEOPLAYER_CLOSED = "VideoPlayerClosed";

        //
        // Scenes
        //
        public const string SELECT_BIKE_FEATURE = "SelectBikeFeature";
        /// <summary>
        /// Next and previous selection have their own values, apart from SELECT_BIKE_FEATURE and
        /// BIKE_FEATURE_CHANGED.
        /// </summary>
        public const string SELECT_NEXT_BIKE_FEATURE = "SelectNextBikeFeature";
        public const string SELECT_PREVIOUS_BIKE_FEATURE = "SelectPreviousBikeFeature";
        public const string BIKE_FEATURE_CHANGED = "BikeFeatureChanged";

        /// <summary>
        /// The value is "ShowAR", not "StartAR", so match on the value when wiring listeners.
        /// </summary>
        public const string START_AR = "ShowAR";
        public const string STOP_AR = "StopAR";
        /// <summary>
        /// These values differ from those of START_AR and STOP_AR, so listening for either of those
        /// does not catch these.
        /// </summary>
        public const string AR_STARTING = "ARStarting";
        public const string AR_STARTED = "ARStarted";
        public const string AR_STOPPING = "ARStopping";
        public const string AR_STOPPED = "ARStopped";
        public const string AR_FAILED = "ARFailed";
        public const string AR_MARKER_FOUND = "ARMarkerFound";
        public const string AR_MARKER_LOST = "ARMarkerLost";
        //
        // Sharing
        //
        public const string SHARE = "Share";

        public const string SHOW_SHARE_DIALOG = "ShowShareDialog";
        public const string HIDE_SHARE_DIALOG = "HideShareDialog";
        /// <summary>
        /// The column-aligned spacing sits outside the quotes and is not part of the note string.
        /// </summary>
        public const string SHARE_IMAGE_ON_FACEBOOK  = "ShareImageOnFacebook";
        public const string SHARE_IMAGE_ON_TWITTER   = "ShareImageOnTwitter";
        public const string SHARE_IMAGE_BY_EMAIL     = "ShareImageByEmail";
        public const string SAVE_IMAGE_TO_PHOTO_LIBRARY = "SaveImageToPhotoLibrary";
        public const string SHARE_IMAGE_ON_WHATSAPP = "ShareImageOnWhatsapp";
        public const string SHARE_IMAGE_ON_DEFAULTAPP = "ShareImageOnDefaultapp";
        //
        // Menu
        //
        public const string SET_MENU_STATE = "SetMenuState";
        public const string MENU_STATE_CHANGED = "MenuStateChanged";
        //
        // Localisation
        //
        public const string LANGUAGE_UPDATE = "LanguageUpdate";
        /// <summary>
        /// The value is "LocaleUpdate", although the constant name says MARKET.
        /// </summary>
        public const string MARKET_UPDATE = "LocaleUpdate";

        /// <summary>
        /// PRODUCT_DATA_LOADED carries "LocaleLoaded", a different string from LANGUAGE_LOADED's
        /// "LanguageLoaded".
        /// </summary>
        public const string PRODUCT_DATA_LOADED = "LocaleLoaded";
        public const string REGIONS_LOADED = "RegionsLoaded";
        public const string LANGUAGE_LOADED = "LanguageLoaded";

        public const string BIKE_DATA_LOADED = "BikeDataLoaded";
        public const string BIKE_MODEL_DATA_LOADED = "BikeModelDataLoaded";
        public const string ASSET_MAPPING_LOADED = "AssetMappingLoaded";

        public const string MEDIA_DATA_LOADED = "MediaDataLoaded";
        public const string ACCESSORY_CATALOGUE_DATA_LOADED = "AccessoryCatalogueDataLoaded";

        //
        // Onboarding
        //
        public const string ONBOARDING_DATA_LOADED = "OnBoardingDataLoaded";

        //
        // Subset Language
        //
        public const string LANGUAGE_SUBSET_LOADED = "LanguageSubsetLoaded";

        // Settings
        public const string SHOW_SETTINGS = "ShowSettings";
        public const string HIDE_SETTINGS = "HideSettings";

        //Terms
        public const string SHOW_TERMS = "ShowTerms";
        public const string HIDE_TERMS = "HideTerms";

        /// <summary>
        /// CATEGORY_CHANGED differs from ACCESSORY_CATEGORY_ID_CHANGED and RANGE_CATEGORY_SELECTED
        /// further down; each is its own string.
        /// </summary>
        public const string CATEGORY_CHANGED = "CategoryChanged";

        //
        // Bike Configurator
        //
        public const string PREFAB_READY = "BikeModelChanged";
        /// <summary>
        /// MODEL_CHANGED is "ModelChanged", while PREFAB_READY just above carries
        /// "BikeModelChanged"; the two are separate notes.
        /// </summary>
        public const string MODEL_CHANGED = "ModelChanged";
        public const string SELECT_MODEL = "SelectModel";
        /// <summary>
        /// The value of SELECT_VARIANT is "LoadBike".
        /// </summary>
        public const string SELECT_VARIANT = "LoadBike";

        public const string SET_COLOR = "SetColor";
        public const string ADD_ITEM = "AddItem";
        public const string REMOVE_ITEM = "RemoveItem";

        public const string PREVIEW_ITEM = "PreviewItem";
        public const string PREVIEW_BIKE = "PreviewBike";
        public const string CLEAR_PREVIEW = "ClearPreview";
        public const string CLEAR_BIKE_INSTANCE = "ClearBikeInstance";

        public const string BIKE_CHANGED = "BikeChanged";
        /// <summary>
        /// HAS_MY_BIKE_CHANGED and IS_MY_BIKE_CHANGED are separate strings and reach separate
        /// listeners.
        /// </summary>
        public const string HAS_MY_BIKE_CHANGED = "HasMyBikeChanged";
        public const string IS_MY_BIKE_CHANGED = "IsMyBikeChanged";
        public const string BIKE_ITEM_CHANGED = "BikeItemChanged";

        //
        // Configuration Explore scene
        //
        public const string EXIT_CONFIGURE_EXPLORE = "ExitConfigureExplore";
        public const string CONFIGURE_EXPLORE_STARTED = "ConfigureExploreStarted";
        public const string CONFIGURE_EXPLORE_STOPPED = "ConfigureExploreStopped";
        public const string CONFIGURE_EXPLORE_FRACTION_CHANGED = "ConfigureExploreFractionChanged";

        // Country Range Categories
        public const string BACKGROUND_IMAGE_CHANGED = "BackgroundImageChanged";

        // Notification Panels
        public const string SHOW_NOTIFICATIONS_PANEL = "ShowNotificationPanel";
        public const string HIDE_NOTIFICATIONS_PANEL = "HideNotificationPanel";

        // Camera Manager
        public const string REQUEST_CAMERA = "RequestCamera";
        public const string SCENE_TEXTURE_CHANGED = "SceneTextureChanged";

        public const string REGISTER_TEXT = "RegisterText";

        /// <summary>
        /// BACK_PRESSED and HARD_BACK_PRESSED are separate notes, so a listener must match each
        /// value it handles.
        /// </summary>
        public const string BACK_PRESSED = "BackPressed";

        public const string HARD_BACK_PRESSED = "HardBackPressed";

        // Bike Versioning
        public const string VARIANT_CHANGED = "VariantChanged";
        public const string USPS_LOADED = "USPSLoaded";

        //
        // Download Status
        //
        public const string COLORS_ICONS_LOADED = "ColorIconsLoaded";

        /// <summary>
        /// The value reads "DataLoadedProgress", not "DataLoadProgress".
        /// </summary>
        public const string DATA_LOAD_PROGRESS = "DataLoadedProgress";

        public const string NETWORK_FAILURE = "NetworkFailure";

        /// <summary>
        /// ASSETBUNDLE_DOWNLOADED and ASSETBUNDLE_DELETED differ only in the last word of their
        /// values.
        /// </summary>
        public const string ASSETBUNDLE_DOWNLOADED = "AssetBundleDownloaded";
        public const string ASSETBUNDLE_DELETED = "AssetBundleDeleted";

        public const string RANGE_CATEGORY_SELECTED = "RangeCategorySelected";

        public const string RANGE_CATEGORY_CLOSED = "RangeCategoryClosed";

        public const string SCREEN_ORIENTATION_CHANGED = "ScreenOrientationChanged";

        public const string OPEN_EXTERNAL_LINK = "OpenExternalLink";

        public const string ACCESSORY_CATEGORY_ID_CHANGED = "AccessoryCategoryIdChanged";

		public const string SHOW_MISSING_ACCESSORY_ICON = "ShowMissingAccessoryIcon";
    }
}
