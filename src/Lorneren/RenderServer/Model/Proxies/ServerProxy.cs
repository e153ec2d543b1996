/*
 * Derives the server's readiness from two flags: the socket connection and an explicit ready mark.
 * IsServerReady is true only when both are set. Each setter acts only on a change: it logs the
 * change and broadcasts RenderServer.RenderServerReady with the combined value. RenderRequestProxy
 * checks this value before starting the queue, and WebSocketProxy uses it to answer status
 * requests.
 */
using PureMVC.Patterns;
using System;
using UnityEngine;

using System.Net.Sockets;

using Lorneren.RenderServer.Configuration;
using Lorneren.RenderServer.Model.Enums;
using Lorneren.RenderServer.Model.VO;

namespace Lorneren.RenderServer.Model.Proxies
{
    public class ServerProxy : Proxy
    {
        #region Constants

        public new const String NAME = "ServerProxy";
        
        #endregion

        #region Protected and private vars

        protected Boolean _isReady = false;
        protected Boolean _isConnected = false;
        

        #endregion

        #region Public methods
        public Boolean IsServerReady()
        {
            return _isConnected && _isReady;
        }

        public void SetServerReady(Boolean aIsReady)
        {
            if (_isReady != aIsReady)
            {
                _isReady = aIsReady;
                SendNotification("RenderServer.LogInfo", "ServerProxy::SetServerReady -> " + aIsReady.ToString());
                // Carries the combined value, not aIsReady. For example, marking ready while
                // disconnected broadcasts false.
                SendNotification("RenderServer.RenderServerReady", IsServerReady());
            }
        }

        public void SetServerConnected(Boolean aIsConnected)
        {
            if(_isConnected != aIsConnected)
            {
                _isConnected = aIsConnected;
                SendNotification("RenderServer.LogInfo", "ServerProxy::SetServerConnected -> " + aIsConnected.ToString());
                // Losing the connection broadcasts false even if the ready mark is still set.
                SendNotification("RenderServer.RenderServerReady", IsServerReady());
            }
        }

        public ServerProxy()
            : base(NAME)
        {

        }
        #endregion

        #region Private methods

        #endregion
    }
}
