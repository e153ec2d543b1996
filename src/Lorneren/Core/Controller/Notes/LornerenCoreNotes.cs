using UnityEngine;

namespace Lorneren.Core.Controller.Notes
{
    /// <summary>
    /// Note names matched by string value; keep them distinct from every value in
    /// LornerenBikesNotes.
    /// </summary>
    public static class LornerenCoreNotes
    {
        public const string ASSET_MANIFEST_LOADED = "AssetManifestLoaded";

        public const string CAMERA_DATA_LOADED = "CameraDataLoaded";

        public const string REMOVE_MODEL = "RemoveModel";

        public const string REQUEST_NOTIFICATION = "RequestNotificationPanel";

        public const string JSONPROXY_LOG_EVENT = "JSONProxyLogEvent";
    }
}
