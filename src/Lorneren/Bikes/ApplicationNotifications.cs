/*
 * Gives LornerenBikesNotes notes a second set of camel-case names for the application's
 * components. Each field is a compile-time constant equal to the note it aliases. A note sent
 * under one name therefore reaches every listener registered under any other alias of it. Renaming
 * a field here leaves the note unchanged, while pointing it at another note changes what is sent
 * and heard.
 */
using Lorneren.Bikes.Controller.Notes;

namespace Lorneren.Bikes
{
	public static class ApplicationNotifications
	{
		public const string ShowShareDialog = LornerenBikesNotes.SHOW_SHARE_DIALOG;
		public const string HideShareDialog = LornerenBikesNotes.HIDE_SHARE_DIALOG;
		public const string AssetMappingLoaded = LornerenBikesNotes.ASSET_MAPPING_LOADED;
		public const string ARStopped = LornerenBikesNotes.AR_STOPPED;
		public const string ARMarkerFound = LornerenBikesNotes.AR_MARKER_FOUND;
		public const string ARMarkerLost = LornerenBikesNotes.AR_MARKER_LOST;
		public const string ExitConfigureExplore = LornerenBikesNotes.EXIT_CONFIGURE_EXPLORE;
		/// <summary>
		/// The name differs from its note: BikeModelChanged carries PREFAB_READY, the same note
		/// ApplicationConstants calls EVT_BIKE_MODEL_CHANGED.
		/// </summary>
		public const string BikeModelChanged = LornerenBikesNotes.PREFAB_READY;
		public const string BikeFeatureChanged = LornerenBikesNotes.BIKE_FEATURE_CHANGED;
		public const string ApplicationStateChanged = LornerenBikesNotes.APPLICATION_STATE_CHANGED;
		public const string BackPressed = LornerenBikesNotes.BACK_PRESSED;
		public const string SelectNextBikeFeature = LornerenBikesNotes.SELECT_NEXT_BIKE_FEATURE;
		public const string SelectPreviousBikeFeature = LornerenBikesNotes.SELECT_PREVIOUS_BIKE_FEATURE;
		public const string SelectBikeFeature = LornerenBikesNotes.SELECT_BIKE_FEATURE;
		public const string ConfigureExploreStarted = LornerenBikesNotes.CONFIGURE_EXPLORE_STARTED;
		public const string ConfigureExploreStopped = LornerenBikesNotes.CONFIGURE_EXPLORE_STOPPED;
		public const string ConfigureExploreFractionChanged = LornerenBikesNotes.CONFIGURE_EXPLORE_FRACTION_CHANGED;
		public const string StopAR = LornerenBikesNotes.STOP_AR;
		public const string SceneTextureChanged = LornerenBikesNotes.SCENE_TEXTURE_CHANGED;
		public const string BikeChanged = LornerenBikesNotes.BIKE_CHANGED;
		public const string ScreenOrientationChanged = LornerenBikesNotes.SCREEN_ORIENTATION_CHANGED;
		/// <summary>
		/// OpenVideoPlayer aliases OPEN_VIDEOPLAYER, which ApplicationConstants names
		/// CMD_OPEN_VIDEO_PLAYER; the next two are its EVT_ video player notes.
		/// </summary>
		public const string OpenVideoPlayer = LornerenBikesNotes.OPEN_VIDEOPLAYER;
		public const string VideoPlayerOpened = LornerenBikesNotes.VIDEOPLAYER_OPENED;
		public const string VideoPlayerClosed = LornerenBikesNotes.VIDEOPLAYER_CLOSED;
	}
}
