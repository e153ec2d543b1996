/*
 * Opens a Socket.IO connection when registered and bridges its events into PureMVC notifications.
 * Connect and disconnect events update ServerProxy's connection flag. requestStatus and
 * requestProcessIndex are answered at once by acknowledgement. requestRender becomes a
 * RenderRequestVO that keeps its socket and packet for a later reply, and is passed on as
 * RenderServer.AddRenderRequest. Outgoing serverReady and errorRequest messages use the same
 * socket, and OnRemove unhooks the handlers and closes the manager.
 */
using Lorneren.RenderServer.Configuration;
using Lorneren.RenderServer.Model.VO;
using BestHTTP.SocketIO;
using BestHTTP.SocketIO.Events;
using BestHTTP.SocketIO.JsonEncoders;
using BestHTTP.WebSocket;
using PureMVC.Patterns;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lorneren.RenderServer.Model.Proxies
{
    public class WebSocketProxy : Proxy
    {
        #region Constants

        public new const String NAME = "WebSocketProxy";
        
        #endregion

        #region Protected and private vars

        protected WebSocket _webSocket;
        private SocketManager _manager;
        private Socket _socket;
        #endregion

        #region Constructor

        public WebSocketProxy()
            : base(NAME)
        {

        }
 
        #endregion

        #region Public methods

        public override void OnRegister()
        {
            base.OnRegister();
            // The connect and disconnect handlers look up ServerProxy through the facade, so it
            // needs to be retrievable by the time events arrive.
            ConnectSocket();
        }

        public override void OnRemove()
        {
            base.OnRemove();
            if (_socket != null)
            {
                // Off with no arguments drops every handler on the socket, so no further events
                // reach this proxy.
                _socket.Off();
            }

            if (_manager != null)
            {
                _manager.Close();
            }

        }

        private void ConnectSocket()
        {
            SocketOptions options = new SocketOptions();
            options.AutoConnect = true;
            this._manager = new SocketManager(new Uri(Config.GetSocketIOUrl()), options);
            this._socket = _manager.Socket;
            // Handlers are attached before Open so that events from the new connection, including
            // Connect, are received.
            this._socket.On(SocketIOEventTypes.Connect, OnConnected);
            this._socket.On(SocketIOEventTypes.Disconnect, OnDisconnected);
            this._socket.On(SocketIOEventTypes.Error, OnError);
            

            this._socket.On("requestStatus", OnRequestStatus);
            this._socket.On("requestRender", OnRequestRender);
            this._socket.On("requestProcessIndex", OnRequestProcessIndex);

            _manager.Open();
        }

        void OnRequestStatus(BestHTTP.SocketIO.Socket aSocket, Packet aPacket, params object[] args)
        {
            if (aSocket == null || aPacket == null)
            {
                return;
            }

            ServerProxy theServerProxy = (ServerProxy)this.Facade.RetrieveProxy(ServerProxy.NAME);
            // Acknowledges with ServerProxy's combined readiness: true only when connected and
            // marked ready.
            aSocket.EmitAck(aPacket, theServerProxy.IsServerReady());
        }

        void OnRequestProcessIndex(BestHTTP.SocketIO.Socket aSocket, Packet aPacket, params object[] args)
        {
            if(aSocket == null || aPacket == null)
            {
                return;
            }
            //read process index from command line args, 0 is the default value
            Int32 theProcessIndex = 0;

            String[] cmdArgs = Environment.GetCommandLineArgs();
            // Scans every argument. With "-processIndex 3" the reply is 3; if the flag appears
            // twice, the later value wins; without the flag the reply stays 0.
            for (int i = 0; i < cmdArgs.Length; ++i)
            {
                if (cmdArgs[i] == "-processIndex")
                {
                    theProcessIndex = Int32.Parse(cmdArgs[i + 1]);
                }
            }

            aSocket.EmitAck(aPacket, theProcessIndex);
        }

        void OnRequestRender(BestHTTP.SocketIO.Socket aSocket, Packet aPacket, params object[] args)
        {
            // The first argument is read as the decoded JSON payload, a string-keyed dictionary.
            Dictionary<String, System.Object> aRequestData = args[0] != null ? (Dictionary<String, System.Object>)args[0] : null;
            RenderRequestVO theRequestVO = new RenderRequestVO();

            // Socket and packet travel with the request so RenderRequestProxy can acknowledge this
            // exact event later.
            theRequestVO.Socket = aSocket;
            theRequestVO.Packet = aPacket;
            
            if (aRequestData != null)
            {
                
                // A missing key leaves the default in place: null for strings, an empty list for
                // PartIds and Options.
                if (aRequestData.ContainsKey("envid"))
                {
                    theRequestVO.EnvironmentId = aRequestData["envid"] != null ? Convert.ToString(aRequestData["envid"]) : null;
                }

                if (aRequestData.ContainsKey("bikeid"))
                {
                    theRequestVO.BikeId = aRequestData["bikeid"] != null ? Convert.ToString(aRequestData["bikeid"]) : null;
                }

                if (aRequestData.ContainsKey("bikecolor"))
                {
                    theRequestVO.BikeColor = aRequestData["bikecolor"] != null ? Convert.ToString(aRequestData["bikecolor"]) : null;
                }

                if (aRequestData.ContainsKey("partid"))
                {
                    List<System.Object> partIds = aRequestData["partid"] != null ? (List<System.Object>)aRequestData["partid"] : null;

                    if (partIds != null)
                    {
                        foreach (System.Object thePartId in partIds)
                        {
                            // Elements are stored as their ToString text, so numeric ids arrive as
                            // strings.
                            theRequestVO.PartIds.Add(thePartId.ToString());
                        }
                    }
                }

                if (aRequestData.ContainsKey("options"))
                {
                    List<System.Object> options = aRequestData["options"] != null ? (List<System.Object>)aRequestData["options"] : null;

                    if (options != null)
                    {
                        foreach (System.Object theOption in options)
                        {
                            theRequestVO.Options.Add(theOption.ToString());
                        }
                    }
                }

                if (aRequestData.ContainsKey("camera"))
                {
                    theRequestVO.Camera = aRequestData["camera"] != null ? Convert.ToString(aRequestData["camera"]) : null;
                }

                if (aRequestData.ContainsKey("format"))
                {
                    theRequestVO.Format = aRequestData["format"] != null ? Convert.ToString(aRequestData["format"]) : null;
                }

                // Sent only when a payload was present. Without one, no request is created and the
                // event gets no acknowledgement.
                SendNotification("RenderServer.AddRenderRequest", theRequestVO);

            }
        }

        private void OnConnected(BestHTTP.SocketIO.Socket aSocket, Packet aPacket, params object[] args)
        {
            UnityEngine.Debug.Log("Connected!");

            // ServerProxy broadcasts the resulting readiness if the connection flag changes.
            SetServerConnected(true);
        }

        private void OnDisconnected(BestHTTP.SocketIO.Socket aSocket, Packet aPacket, params object[] args)
       {
            UnityEngine.Debug.LogWarning("Connection Closed");
            SetServerConnected(false);
        }

        private void SetServerConnected(Boolean aConnected)
        {
            ServerProxy theServerProxy = (ServerProxy)this.Facade.RetrieveProxy(ServerProxy.NAME);
            theServerProxy.SetServerConnected(aConnected);
        }

        private void OnError(BestHTTP.SocketIO.Socket aSocket, Packet aPacket, params object[] args)
        {
            String theErrorMessage = String.Empty;

            // The first argument is taken as the Error; its code and message are logged, and the
            // code is forwarded as RenderServer.RenderServerError.
            Error error = args[0] as Error;

            theErrorMessage = string.Format("Status Code from Server: {0} and Message: {1}", error.Code, error.Message);

            UnityEngine.Debug.LogWarning("OnErrorStatus :" + theErrorMessage);

            SendNotification("RenderServer.RenderServerError", error.Code);
        }

        public void SendServerReadyStatus(Boolean aIsServerReady)
        {
            if (_socket != null)
            {
                // OnAckCallback is registered to handle the server's acknowledgement of this
                // message.
                _socket.Emit("serverReady", OnAckCallback, aIsServerReady);
                UnityEngine.Debug.LogWarning("SendServerReadyStatus: " + aIsServerReady.ToString());
            }
            else
            {
                UnityEngine.Debug.LogWarning("SendServerReadyStatus: NO SOCKET CONNECTED!");
            }
        }

        public void SendErrorMessage(String aMessage)
        {
            if (_socket != null)
            {
                _socket.Emit("errorRequest", OnAckCallback, aMessage);
                // Besides sending the message, the proxy raises RenderServer.RenderServerError
                // locally with SocketIOErrors.Custom.
                SendNotification("RenderServer.RenderServerError", SocketIOErrors.Custom);
            }
            else
            {
                UnityEngine.Debug.LogWarning("SendErrorMessage: NO SOCKET CONNECTED! - message: " + aMessage);
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Runs when the server acknowledges one of the emits above, and replies on the given
        /// packet with a fixed confirmation text.
        /// </summary>
        private void OnAckCallback(Socket aSocket, Packet aOriginalPacket, params object[] args)
        {
            aSocket.EmitAck(aOriginalPacket, "Event received successfully!");
        }
        #endregion
    }
}
