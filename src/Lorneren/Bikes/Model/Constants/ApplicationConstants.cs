/*
 * Gathers notes from two sets, LornerenBikesNotes and the core LornerenCoreNotes, under one
 * prefixed naming. Each field is a compile-time constant equal to its note, so it matches
 * listeners registered under any other alias of that note.
 */
using Lorneren.Bikes.Controller.Notes;
using Lorneren.Core.Controller.Notes;

namespace Lorneren.Bikes.Model.Constants
{
	/// <summary>
	/// Note names: EVT_ for events, CMD_ for notes that run a command or ask a mediator.
	/// </summary>
	public static class ApplicationConstants
	{
		public const string EVT_APPLICATION_STATE_CHANGED = LornerenBikesNotes.APPLICATION_STATE_CHANGED;
		public const string EVT_VIDEO_PLAYER_OPENED = LornerenBikesNotes.VIDEOPLAYER_OPENED;
		public const string EVT_VIDEO_PLAYER_CLOSED = LornerenBikesNotes.VIDEOPLAYER_CLOSED;
		public const string EVT_CONFIGURE_EXPLORE_STARTED = LornerenBikesNotes.CONFIGURE_EXPLORE_STARTED;
		public const string EVT_CONFIGURE_EXPLORE_STOPPED = LornerenBikesNotes.CONFIGURE_EXPLORE_STOPPED;
		public const string EVT_CONFIGURE_EXPLORE_FRACTION_CHANGED = LornerenBikesNotes.CONFIGURE_EXPLORE_FRACTION_CHANGED;
		/// <summary>
		/// This is the note DataLoadedCommand sends once BikeProxy.Models has been rebuilt.
		/// </summary>
		public const string EVT_BIKE_DATA_LOADED = LornerenBikesNotes.BIKE_DATA_LOADED;
		public const string EVT_MENU_STATE_CHANGED = LornerenBikesNotes.MENU_STATE_CHANGED;
		/// <summary>
		/// Named for the bike model, but it carries PREFAB_READY, as
		/// ApplicationNotifications.BikeModelChanged does.
		/// </summary>
		public const string EVT_BIKE_MODEL_CHANGED = LornerenBikesNotes.PREFAB_READY;
		public const string EVT_NETWORK_FAILURE = LornerenBikesNotes.NETWORK_FAILURE;

		public const string CMD_REGISTER_TEXT = LornerenBikesNotes.REGISTER_TEXT;
		public const string CMD_SHOW_ACTIVITY_INDICATOR = LornerenBikesNotes.SHOW_ACTIVITY_INDICATOR;
		public const string CMD_HIDE_ACTIVITY_INDICATOR = LornerenBikesNotes.HIDE_ACTIVITY_INDICATOR;
		/// <summary>
		/// DataLoadedCommand sends this note with ApplicationState.RangeMenu as its body.
		/// </summary>
		public const string CMD_SET_APPLICATION_STATE = LornerenBikesNotes.SET_APPLICATION_STATE;
		public const string CMD_OPEN_VIDEO_PLAYER = LornerenBikesNotes.OPEN_VIDEOPLAYER;
		public const string CMD_SELECT_MODEL = LornerenBikesNotes.SELECT_MODEL;
		/// <summary>
		/// These two come from the core notes, not the bike notes. The panel request is
		/// REQUEST_NOTIFICATION, a different note from SHOW_NOTIFICATIONS_PANEL used by the other
		/// alias classes.
		/// </summary>
		public const string CMD_REQUEST_NOTIFICATION_PANEL = LornerenCoreNotes.REQUEST_NOTIFICATION;
		public const string CMD_REMOVE_MODEL = LornerenCoreNotes.REMOVE_MODEL;
		public const string CMD_ASSET_BUNDLE_DELETED = LornerenBikesNotes.ASSETBUNDLE_DELETED;
		public const string CMD_ASSET_BUNDLE_DOWNLOADED = LornerenBikesNotes.ASSETBUNDLE_DOWNLOADED;
	}
}
