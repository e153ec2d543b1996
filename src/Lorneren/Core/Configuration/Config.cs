/*
 * Builds every URL and local path the app loads from. These are the remote API and static data
 * roots, switched between live and staging by CoreBehaviour.Instance.ForceStagingFeeds, plus
 * versioned resource, asset and cache folders. The API version comes from a bundled text asset
 * named project and the app version from Application.version; each is read once and kept in a
 * static field. GetEndPoint combines these into each endpoint URL, so CoreBehaviour.Instance must
 * exist before most members are used.
 */
using UnityEngine;
using Alsanex.UnityLib.Utilities.Logging;
using Lorneren.Bikes.Model.Enums;
using Lorneren.Core.Model.Enums;
using System.IO;

namespace Lorneren.Core.Configuration
{
    public class Config
    {
        // --- Endpoints

        public static string API_PATH         = "https://products-api.example/api/products/v1/";
        public static string DATA_PATH        = "https://static-assets.example/mc-app-assets/dist/";

        public static string API_PATH_STAGING  = "https://products-api.example/api/products/v1/";
        public static string DATA_PATH_STAGING = "https://apps.example/data/bikes/dist/";

        public static string API_PATH_TEST    = "https://apps.example/data/bikes/API/";

        /// <summary>
        /// Appended as the last path segment of static data endpoint URLs, and searched for by
        /// JSONProxy when it turns a URL into a cache file name.
        /// </summary>
        public static string DATA_FILE_EXTENTION = "index.JSON";

        private static string _APIVersion;
        private static string _APPVersion;

        public static string APIVersion
        {
            get 
            {
                if (_APIVersion == null)
                {
                    // Read on first access and then kept; the project text asset must exist in
                    // Resources, or the .text access throws.
                    _APIVersion = Resources.Load<TextAsset>("project").text;
                }
                return _APIVersion;
            }
        }

        public static string APPVersion
        {
            get
            {
                if (_APPVersion == null)
                {
                    _APPVersion = Application.version;
                }
                return _APPVersion;
            }
        }

        public static string APPVersionString
        {
            get
            {
                // Example: app version 1.2 and API version 4.6 on staging give "v1.2 / 4.6
                // (STAGING)".
                return "v" + APPVersion + " / " + APIVersion + (CoreBehaviour.Instance.ForceStagingFeeds ? " (STAGING)" : "");
            }
        }

        public static bool IsStaging
        {
            get
            {
                return CoreBehaviour.Instance.ForceStagingFeeds;
            }
        }

        /// Return Default API path, for use if no API block is included in the project JSON
        public static string GetDefaultAPIPath()
        {
            return CoreBehaviour.Instance.ForceStagingFeeds ? API_PATH_STAGING : API_PATH;
        }

        /// Return Default Static Data path, for use if no endpoint is defined
        public static string GetDefaultDataPath()
        {
            return CoreBehaviour.Instance.ForceStagingFeeds ? DATA_PATH_STAGING : DATA_PATH;
        }

        public static string GetResourcePath()
        {
            // This is a path inside Unity Resources, such as "Data/4.6/" for API version 4.6, and
            // is used for the bundled fallbacks of remote JSON.
            return "Data/" + APIVersion + "/";
        }

         public static string GetEndPoint(ApiEndpoint aType, string aLocale = null)
        {
            // The path starts at the API root; the data feed cases replace it with GetDataPath
            // instead of appending to it.
            string path = GetDefaultAPIPath();
            // Only null falls back to "en"; an empty string is kept as given.
            string locale = (aLocale == null) ? "en" : aLocale;
            bool encodeStatus = false;
            // When useStaging ends up true, the data file name is appended below. An enum value
            // with no case keeps this initial value, giving the bare API root plus /index.JSON on
            // staging and the bare root on live.
            bool useStaging = CoreBehaviour.Instance.ForceStagingFeeds;

            switch (aType)
            {
            case ApiEndpoint.Regions: path += "regions";
                encodeStatus = true;
                useStaging = false;
                break;
            // The literal {id} is left in the returned string.
            case ApiEndpoint.Bike: path += locale + "/bikes/{id}";
                encodeStatus = true;
                useStaging = false;
                break;
            case ApiEndpoint.Categories: path += locale + "/bikes";
                encodeStatus = true;
                useStaging = false;
                break;
            // Example: live with API version 4.6 gives DATA_PATH + "Data/4.6/ranges/index.JSON".
            case ApiEndpoint.Ranges: path = GetDataPath() + "ranges";
                    useStaging = true;
                break;
            case ApiEndpoint.Media: path = GetDataPath() + "media";
                useStaging = true;
                break;
            case ApiEndpoint.OnBoarding: path = GetDataPath() + "onboarding";
                    useStaging = true;
                break;
            case ApiEndpoint.AccessoryCatalogue: path += locale + "/accessories";
                encodeStatus = false;
                useStaging = false;
                break;
            case ApiEndpoint.Copy: path += locale + "/app-content";
                useStaging = false;
                break;
            case ApiEndpoint.Accessories: path += locale + "/bikes/{id}/accessories";
                useStaging = false;
                encodeStatus = true;
                break;
            }

            if (useStaging)
            {
                path = path + "/" + DATA_FILE_EXTENTION;
            }

            if (encodeStatus)
                path = path + "?status=" + (CoreBehaviour.Instance.ForceStagingFeeds ? "appStaging" : "appLive");

            DebugLogger.LogWarning("GetEndPoint: " + path);

            return path;
        }

        public static string GetAssetsPath()
        {
            // No trailing separator here, unlike GetDataPath.
            return GetDefaultDataPath() + "Assets/" + APIVersion;
        }

        public static string GetDataPath()
        {
            return GetDefaultDataPath() + "Data/" + APIVersion + "/";
        }

        public static string GetPrefabPath()
        {
            return GetResourcePath() + "prefabs/index";
        }

        public static string GetCachedFilesPath()
        {
            // This only builds the path; JSONProxy creates the folder when it registers, and
            // TexturesProxy creates its subfolder, including parents, on construction.
            return Application.persistentDataPath + Path.DirectorySeparatorChar + "cache" + Path.DirectorySeparatorChar;
        }
         
        public static string GetCachedAssetsPath()
        {
            var path = Application.persistentDataPath + Path.DirectorySeparatorChar + "assetbundles" + Path.DirectorySeparatorChar + APIVersion + Path.DirectorySeparatorChar;
            // Creates the versioned folder on any call where it is missing, so callers always get
            // an existing directory.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return path;
        }
    }
}
