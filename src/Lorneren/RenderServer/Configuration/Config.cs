/*
 * Extends the core configuration with the render server's Socket.IO endpoint and a version label
 * that marks staging builds.
 */
using UnityEngine;
using Lorneren.Core.Configuration;
using Lorneren.Core.Model.Proxies.Loading;

namespace Lorneren.RenderServer.Configuration
{
    public class Config : Lorneren.Core.Configuration.Config
    { 
        //Constants used for Socket IO server connection
        private static string SOCKET_IO_URL = "localhost";
        private static string SOCKET_IO_PORT = "3000";
        private static string DEFAULT_IMAGE_PATH = "default";
        private static string DEFAULT_IMAGE_FILE_NAME = "image.jpg";
        
        public static string GetSocketIOUrl()
        {
            return string.Format("http://{0}:{1}/socket.io/", SOCKET_IO_URL, SOCKET_IO_PORT);
        }

        public static string RenderServerVersionString
        {
            // An APPVersion of X gives "vX", or "vX (STAGING)" with ForceStagingFeeds on;
            // ApplicationBehaviour.Instance must exist when this is read.
            get { return "v" + APPVersion + (ApplicationBehaviour.Instance.ForceStagingFeeds ? " (STAGING)" : ""); }
        }
    }
}
