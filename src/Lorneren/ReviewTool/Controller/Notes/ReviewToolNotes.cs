using PureMVC.Patterns;

namespace Lorneren.ReviewTool.Controller.Notes
{
    /// <summary>
    /// A Utility class which assists in the creation of Notification Name
    /// constants.
    /// </summary>
    /// <remarks>
    /// In the PureMVC pattern, <c>INotification</c> is a simple value object
    /// used to pass messages between <c>IMediators</c>,<c>IProxy</c>, and
    /// <c>ICommand</c>s. The <c>INotification</c> instances also have a name
    /// which is essentially the Notification's unique identifier. Constants
    /// must be shared between Modules in order for the same Notifications to be
    /// sent and listened for. However, these same Modules should not have
    /// dependencies on one another. The solution is to create an external
    /// class, available to all parts of the application, which simply holds
    /// Notification Name constants. The advantage of this over string
    /// constants is that the <c>Notifier</c> attached to most PureMVC
    /// components will produce a compiler error if you accidentally misspell
    /// the reference to the constant, whereas a string mismatch is not caught
    /// at compile time.
    /// </remarks>
    public static class ReviewToolNotification
    {
        /// <summary>
        /// Every notification name starts with this prefix, so changing it renames all of them at
        /// once; senders and listeners that use the constants stay matched.
        /// </summary>
        public const string NAME                            = "ReviewTool.";

        #region Application State

        /// <summary>
        /// Naming rule: SET_ or REQUEST_ names ask for a change and the paired *_CHANGED or
        /// *_LOADED name reports the result, so listeners should observe the result note.
        /// </summary>
        public const string SET_APPLICATION_STATE           = NAME + "SetApplicationState";
        public const string APPLICATION_STATE_CHANGED       = NAME + "ApplicationStateChanged";

        public const string SET_MENU_STATE                  = NAME + "SetMenuState";
        public const string MENU_STATE_CHANGED              = NAME + "MenuStateChanged";

        public const string REQUEST_LOAD_DATA               = NAME + "RequestLoadData";
        public const string DATA_LOADED                     = NAME + "DataLoaded";

        public const string SHOW_DIALOG                     = NAME + "ShowDialog";
        /// <summary>
        /// The value reads "ShowAnnotationsDialog" (plural) while the constant is singular; any
        /// code that matches the raw string must use the value.
        /// </summary>
        public const string SHOW_ANNOTATION_DIALOG          = NAME + "ShowAnnotationsDialog";

        public const string REQUEST_ADD_ANNOTATION          = NAME + "RequestAddAnnotation";
        public const string ANNOTATION_CREATED              = NAME + "AnnotationCreated";

        public const string REQUEST_APPROVE_SESSION_ITEM    = NAME + "RequestApproveSessionItem";

        public const string APPLY_SCENE_IMAGE_OFFSET        = NAME + "ApplySceneImageOffset";
        public const string SET_SCENE_BACKGROUND            = NAME + "SetSceneBackground";
        /// <summary>
        /// This is a separate name from APPLICATION_STATE_CHANGED, so a listener for one will not
        /// receive the other.
        /// </summary>
        public const string APPLICATION_STATE_UPDATED       = NAME + "ApplicationStateUpdated";

        #endregion

        #region Data Loading

        /// <summary>
        /// The data-loading names are only shared keys here; the order in which they are sent is
        /// set by whoever sends them.
        /// </summary>
        public const string LOAD_LOCALIZATION_DATA          = NAME + "LoadLocalizationData";
        public const string LOAD_FEED_DATA                  = NAME + "LoadFeedData";

        public const string LOAD_MANIFEST                   = NAME + "LoadManifest";
        public const string MANIFEST_DATA_LOADED            = NAME + "ManifestDataLoaded";

        public const string LOAD_ALL_MODELS                 = NAME + "LoadAllModels";

        public const string LOAD_SEGMENT_SCENE              = NAME + "LoadSegmentScene";
        public const string LOAD_ALL_SEGMENT_SCENES         = NAME + "LoadAllSegmentScenes";
        public const string SEGMENT_SCENE_CHANGED           = NAME + "SegmentSceneChanged";
        public const string SCENE_BUNDLE_LOAD_RESULT        = NAME + "SceneBundleLoadResult";
        /// <summary>
        /// SWITCH_SEGMENT_SCENE and LOAD_SEGMENT_SCENE are distinct names, and a handler registered
        /// for one will not fire for the other.
        /// </summary>
        public const string SWITCH_SEGMENT_SCENE            = NAME + "SwitchSegmentScene";
        public const string SEGMENT_SCENE_LOADED            = NAME + "SegmentSceneLoaded";

        #endregion

        #region User

        public const string LOGIN_STATUS_CHANGED            = NAME + "LoginStatusChanged";
        public const string CHECK_LOGIN_STATUS              = NAME + "CheckLoginStatus";

        public const string SAVE_LOGIN_DATA                 = NAME + "SaveLoginData";
        public const string LOGIN_USER                      = NAME + "LogInUser";
        public const string LOGOUT_USER                     = NAME + "LogOutUser";
        public const string USER_CHANGED                    = NAME + "UserChanged";
        public const string USER_LIST_CHANGED               = NAME + "UserListChanged";
        /// <summary>
        /// The value starts with a lowercase "request", unlike the other names, so string
        /// comparisons are case-sensitive here.
        /// </summary>
        public const string REQUEST_ASSIGN_USER_TO_SESSION  = NAME + "requestAssignUserToSession";

        #endregion

        #region Sessions

        public const string REQUEST_UPDATE_SESSION_DATA         = NAME + "RequestUpdateSessionData";
        public const string REQUEST_SELECT_SESSION              = NAME + "RequestSelectSession";
        public const string REQUEST_SELECT_SESSION_ITEM         = NAME + "RequestSelectSessionItem";

        public const string REQUEST_SAVE_SESSION_ITEM_STATUS    = NAME + "RequestSaveSessionItemStatus";
        public const string REQUEST_SESSION_FINISH              = NAME + "RequestSessionFinish";

        public const string SESSION_LIST_CHANGED                = NAME + "SessionListChanged";
        public const string SELECTED_SESSION_CHANGED            = NAME + "SelectedSessionChanged";
        public const string SELECTED_SESSION_UPDATED            = NAME + "SelectedSessionUpdated";

        public const string SELECTED_SESSION_STATUS_CHANGED     = NAME + "SelectedSessionStatusChanged";
        public const string SELECTED_SESSION_ITEM_CHANGED       = NAME + "SelectedSessionItemChanged";
        public const string SELECTED_SESSION_ITEM_UPDATED       = NAME + "SelectedSessionItemUpdated";

        public const string SESSION_ITEM_UPDATED                = NAME + "SessionItemUpdated";
        public const string SESSION_ITEM_CREATED                = NAME + "SessionItemCreated";
        public const string SESSION_ITEM_STATUS_CREATED         = NAME + "SessionItemStatusCreated";
        public const string SESSION_USER_ASSIGNED               = NAME + "SessionUserAssigned";

        public const string ANNOTATION_LIST_UPDATED             = NAME + "AnnotationListUpdated";

        public const string SESSION_FINISHED                    = NAME + "SessionFinished";

        #endregion

        public const string REQUEST_ARTIST_CAMERA_SELECTED      = NAME + "RequestArtistCameraSelected";

        /// <summary>
        /// The value reads "ReviewManagerAPIError"; it is matched by the exact string, not by the
        /// constant name.
        /// </summary>
        public const string REVIEW_MANAGER_API_ERROR            = NAME + "ReviewManagerAPIError";
        public const string REVIEW_MANAGER_ACCESS_DENIED        = NAME + "ReviewManagerAccessDenied";
        public const string INPUT_KEYBOARD_RETURN_PRESSED       = NAME + "InputKeyboardReturnPressed";

        public const string MANDATORY_BUNDLES_LOAD_RESULT       = NAME + "MandatoryBundlesLoadResult";
        public const string MANDATORY_BUNDLES_DOWNLOAD_RESULT   = NAME + "MandatoryBundlesDownloadResult";

        public const string SET_CAMERA_INTERACTION              = NAME + "SetCameraInteraction";
        public const string REQUEST_SET_CAMERA_PRESET           = NAME + "RequestSetCameraPreset";
        public const string SET_CAMERA_TRANSFORM                = NAME + "SetCameraTransform";

        public const string REQUEST_UPDATE_BIKE                 = NAME + "RequestUpdateBike";
        public const string BIKE_MODEL_LOADED                   = NAME + "BikeModelLoaded";

        /// <summary>
        /// The value is abbreviated to "UpdateBikeConfig", so it does not match the constant name
        /// word for word.
        /// </summary>
        public const string UPDATE_BIKE_CONFIGURATION           = NAME + "UpdateBikeConfig";
    }
}
