/*
 * Gathers the notification names into constants, so mediators can use them as switch case labels.
 * For that, each ReviewToolNotification member used here must itself be a compile-time constant.
 */
using Lorneren.ReviewTool.Controller.Notes;

namespace Lorneren.ReviewTool.View.Mediators
{
	/// <summary>
	/// Notification names the review tool mediators send and listen for. The "ReviewTool." names
	/// come from ReviewToolNotification; the unprefixed ones are shared with the Bikes views.
	/// </summary>
	public static class ApplicationNotifications
	{
		/// <summary>
		/// BaseMediator adds this name to every subclass's interests. Its body is an
		/// ApplicationState.
		/// </summary>
		public const string ApplicationStateChanged = ReviewToolNotification.APPLICATION_STATE_CHANGED;
		public const string SetApplicationState = ReviewToolNotification.SET_APPLICATION_STATE;
		/// <summary>
		/// The body is a DialogVO, which DialogMediator queues.
		/// </summary>
		public const string ShowDialog = ReviewToolNotification.SHOW_DIALOG;
		/// <summary>
		/// The body is the SessionItem under review.
		/// </summary>
		public const string ShowAnnotationsDialog = ReviewToolNotification.SHOW_ANNOTATION_DIALOG;
		/// <summary>
		/// The body is an AnnotationVO. AnnotationMediator sends it after showing the activity
		/// indicator.
		/// </summary>
		public const string RequestAddAnnotation = ReviewToolNotification.REQUEST_ADD_ANNOTATION;
		/// <summary>
		/// AnnotationMediator hides the activity indicator when this arrives.
		/// </summary>
		public const string AnnotationCreated = ReviewToolNotification.ANNOTATION_CREATED;
		public const string AnnotationListUpdated = ReviewToolNotification.ANNOTATION_LIST_UPDATED;
		public const string RequestApproveSessionItem = ReviewToolNotification.REQUEST_APPROVE_SESSION_ITEM;
		public const string ApplySceneImageOffset = ReviewToolNotification.APPLY_SCENE_IMAGE_OFFSET;
		public const string SetSceneBackground = ReviewToolNotification.SET_SCENE_BACKGROUND;
		public const string LoginStatusChanged = ReviewToolNotification.LOGIN_STATUS_CHANGED;
		public const string LogInUser = ReviewToolNotification.LOGIN_USER;
		public const string LogOutUser = ReviewToolNotification.LOGOUT_USER;
		public const string UserChanged = ReviewToolNotification.USER_CHANGED;
		public const string UserListChanged = ReviewToolNotification.USER_LIST_CHANGED;
		public const string requestAssignUserToSession = ReviewToolNotification.REQUEST_ASSIGN_USER_TO_SESSION;
		public const string RequestSelectSession = ReviewToolNotification.REQUEST_SELECT_SESSION;
		public const string RequestSelectSessionItem = ReviewToolNotification.REQUEST_SELECT_SESSION_ITEM;
		public const string RequestSessionFinish = ReviewToolNotification.REQUEST_SESSION_FINISH;
		public const string SessionListChanged = ReviewToolNotification.SESSION_LIST_CHANGED;
		public const string SelectedSessionStatusChanged = ReviewToolNotification.SELECTED_SESSION_STATUS_CHANGED;
		public const string SelectedSessionItemChanged = ReviewToolNotification.SELECTED_SESSION_ITEM_CHANGED;
		public const string SelectedSessionItemUpdated = ReviewToolNotification.SELECTED_SESSION_ITEM_UPDATED;
		public const string SessionUserAssigned = ReviewToolNotification.SESSION_USER_ASSIGNED;
		public const string RequestSetCameraPreset = ReviewToolNotification.REQUEST_SET_CAMERA_PRESET;
		/// <summary>
		/// The body is a CameraTransform, which ViewControllerMediator applies in Explore mode.
		/// </summary>
		public const string SetCameraTransform = ReviewToolNotification.SET_CAMERA_TRANSFORM;
		/// <summary>
		/// The body is the bundle name as a string.
		/// </summary>
		public const string RequestUpdateBike = ReviewToolNotification.REQUEST_UPDATE_BIKE;
		/// <summary>
		/// The body is a List&lt;string&gt; of parts, which ModelControllerMediator keeps for later
		/// loads.
		/// </summary>
		public const string UpdateBikeConfig = ReviewToolNotification.UPDATE_BIKE_CONFIGURATION;
		/// <summary>
		/// Sent without a body once the new model is in place.
		/// </summary>
		public const string BikeModelLoaded = ReviewToolNotification.BIKE_MODEL_LOADED;

		/// <summary>
		/// Literal names with no ReviewToolNotification counterpart. AnnotationMediator sends the
		/// pair with its NAME as the body.
		/// </summary>
		public const string ShowActivityIndicator = "ShowActivityIndicator";
		public const string HideActivityIndicator = "HideActivityIndicator";
		/// <summary>
		/// ViewControllerMediator sends this with its SceneTexture as the body.
		/// </summary>
		public const string SceneTextureChanged = "SceneTextureChanged";
		/// <summary>
		/// The body is the bike GameObject, and ViewControllerMediator ignores a null body.
		/// </summary>
		public const string BikeModelChanged = "BikeModelChanged";
	}
}
