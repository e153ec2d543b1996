/*
 * Defines string keys for notes dispatched through the application framework inside the Render
 * Server. The keys are grouped as application state, asset and model loading, camera, bike
 * configuration, logging, and render-request lifecycle. Each key is the NAME prefix followed by an
 * identifier, so observers and senders match a note only by its exact string value.
 */
namespace Lorneren.RenderServer.Controller.Notes
{
	/// <summary>
	/// Standard notes to observe and dispatch through the application framework within the Render Server.
	/// These are notes sent from outside the Render Server.
	/// </summary>
	public static class RenderServerNotes
	{
		/// <summary>
		/// Every key in this class begins with this exact prefix, including its trailing dot.
		/// </summary>
		public const string NAME = "RenderServer.";
		public const string SET_APPLICATION_STATE = "RenderServer.SetApplicationState";
		public const string APPLICATION_STATE_CHANGED = "RenderServer.ApplicationStateChanged";

		public const string CORE_APPLICATION_DESTROYED = "RenderServer.CoreApplicationDestroyed";

		// downloaded assets available
		public const string DATA_LOADED = "RenderServer.DataLoaded";
		public const string LOAD_MANIFEST = "RenderServer.LoadManifest";
		public const string MANIFEST_DATA_LOADED = "RenderServer.ManifestDataLoaded";
		public const string LOAD_ALL_MODELS = "RenderServer.LoadAllModels";
		public const string REQUEST_LOAD_MODEL = "RenderServer.RequestLoadModel";
		public const string LOADED_MODELS_UPDATED = "RenderServer.LoadedModelsUpdated";
		public const string SET_CAMERA_INTERACTION = "RenderServer.SetCameraInteraction";
		public const string REQUEST_SET_CAMERA_PRESET = "RenderServer.RequestSetCameraPreset";
		public const string SET_CAMERA_TRANSFORM = "RenderServer.SetCameraTransform";
        public const string REQUEST_UPDATE_BIKE = "RenderServer.RequestUpdateBike";
        /// <summary>
        /// Its value ends in UpdatedBikeConfig rather than echoing the constant's name, so any code
        /// comparing raw strings must use this exact text.
        /// </summary>
        public const string UPDATED_BIKE_CONFIGURATION = "RenderServer.UpdatedBikeConfig";
        public const string LOG_ERROR = "RenderServer.LogError";
		public const string LOG_INFO = "RenderServer.LogInfo";
		public const string LOG_DEBUG = "RenderServer.LogDebug";
		public const string LOG_WARNING = "RenderServer.LogWarning";

		/// <summary>
		/// Values must stay distinct across the class, because two constants with the same string
		/// could not be told apart by an observer.
		/// </summary>
		public const string RENDER_SERVER_READY = "RenderServer.RenderServerReady";
		public const string RENDER_ERROR = "RenderServer.RenderError";
		public const string RENDER_SERVER_ERROR = "RenderServer.RenderServerError";
		public const string START_RENDER_REQUEST = "RenderServer.StartRenderRequest";
		public const string RENDER_STATUS_CHANGED = "RenderServer.RenderStatusChanged";
		public const string ADD_RENDER_REQUEST = "RenderServer.AddRenderRequest";
		public const string CANCEL_CURRENT_RENDER_REQUEST = "RenderServer.CancelCurrentRenderRequest";
		public const string CANCEL_SPECIFIC_RENDER_REQUEST = "RenderServer.CancelSpecificRenderRequest";
		public const string CANCEL_ALL_RENDER_REQUESTS = "RenderServer.CancelAllRenderRequests";
		public const string RENDER_REQUEST_COMPLETE = "RenderServer.RenderRequestComplete";
	}

}
