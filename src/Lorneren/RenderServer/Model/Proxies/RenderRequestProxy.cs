/*
 * Keeps a first-in-first-out queue of render requests and runs it one request at a time.
 * AddRequest validates a request, skips duplicates, normalises its fields and appends it.
 * StartRenderQueue begins with the head once ServerProxy reports the server ready. The head stays
 * in the list while it renders; SetRenderComplete removes it and starts the next, so
 * _currentRequestVO and _renderStatus follow the head or fall back to IDLE when the list drains.
 * Starts and stops are announced as RenderServer.StartRenderRequest and
 * RenderServer.RenderStatusChanged.
 */
using PureMVC.Patterns;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Reflection;
using BestHTTP.SocketIO;
using Lorneren.RenderServer.Model.Enums;
using Lorneren.RenderServer.Model.VO;
using System.Linq;

namespace Lorneren.RenderServer.Model.Proxies
{
    public class RenderRequestProxy : Proxy
    {
        #region Constants

        public new const String NAME = "RenderRequestProxy";
        
        #endregion

        #region Protected and private vars

        /// <summary>
        /// Request currently being rendered; null before the first start and after the queue has
        /// drained.
        /// </summary>
        protected RenderRequestVO _currentRequestVO;
        private RenderStatus _renderStatus = RenderStatus.IDLE;

        #endregion

        #region RenderRequest request storage

        /// <summary>
        /// Index 0 is the next or running request. Entries are compared by reference, because
        /// RenderRequestVO does not override Equals.
        /// </summary>
        public List<RenderRequestVO> renderRequestList = new List<RenderRequestVO>();

        #endregion

        #region Constructor

        public RenderRequestProxy()
            : base(NAME)
        {

        }

        #endregion

        #region Public methods

        public void AddRequest(RenderRequestVO aRequest)
        {

            if(aRequest == null)
            {
                Debug.LogWarning("RenderRequestVO data is unknown.");
                return;
            }

            if (!ValidateRequest(aRequest))
            {
                Debug.LogWarning("RenderRequestVO is not valid");
                // An invalid request is answered at once with a null acknowledgement on its own
                // packet, so the caller gets a reply; it is never queued.
                aRequest.Socket.EmitAck(aRequest.Packet, null);
                return;
            }
                

            // Only the very same object counts as a duplicate; two separate requests with equal
            // fields are both queued.
            if (renderRequestList.Contains(aRequest))
            {
                Debug.LogWarning("RenderRequestVO data already present in queue.");
                return;
            }

            // Normalising runs only after validation, so BikeId is known to be non-null when it is
            // trimmed.
            UnifyRequest(aRequest);
            renderRequestList.Add(aRequest);
        }

        public void CancelRequest(RenderRequestVO aRequest)
        {
            if (aRequest == null)
            {
               Debug.LogWarning("RenderRequestVO data is unkhown.");
                return;
            }
            foreach (RenderRequestVO r in renderRequestList)
            {
                if (r == aRequest)
                {
                    // The method returns right after removing, because continuing a foreach over a
                    // list that has just changed would throw. Removing the running head this way
                    // leaves _currentRequestVO and the status unchanged.
                    renderRequestList.Remove(aRequest);
                    return;
                }
            }
        }

        public void CancelAllRequests()
        {
            if (renderRequestList == null || (renderRequestList != null && renderRequestList.Count == 0))
            {
                Debug.LogWarning("renderRequestList is empty.");
                return;
            }

            // Iterates over a copy so that CancelRequest can remove items from the live list. The
            // current request and the render status are not reset here.
            foreach(RenderRequestVO r in renderRequestList.ToList())
            {
                CancelRequest(r);
            }
        }

        public RenderRequestVO GetCurrentRequest()
        {
            return _currentRequestVO;            
        }

        public void StartRenderQueue()
        {
            // The cast assumes ServerProxy has been registered with the facade.
            ServerProxy theServerProxy = (ServerProxy) this.Facade.RetrieveProxy(ServerProxy.NAME);
            if (!theServerProxy.IsServerReady())
            {
                // Queued requests stay where they are; another StartRenderQueue call is needed
                // once the server is ready.
                Debug.LogWarning("RenderServer not ready. Waiting for ready command before start rendering");
                return;
            }

            if (renderRequestList == null || (renderRequestList != null && renderRequestList.Count == 0))
            {
                Debug.LogWarning("renderRequestList is empty.");
                return;
            }

            // IsRendering is not consulted, so a call made while the head is already rendering
            // announces that same head again.
            StartNextRenderRequest();

        }

        public RenderStatus GetRenderStatus()
        {
            return _renderStatus;
        }

        public Boolean IsRendering()
        {
            // True only when a current request exists and the status is RENDERING. After the queue
            // drains, both conditions are false.
            Boolean theResult = false;
            if (_currentRequestVO != null)
            {
                if(RenderStatus.RENDERING == GetRenderStatus())
                {
                    theResult = true;
                }
            }
            return theResult;
        }

        /// <summary>
        /// Removes the finished request if it is still queued, then always advances. Example: with
        /// queue [A, B], completing A leaves [B] and starts B; completing B leaves [] and sets
        /// IDLE. A request that is not in the list still triggers the advance.
        /// </summary>
        public void SetRenderComplete(RenderRequestVO aRequest)
        {
            if (aRequest == null)
            {
                Debug.LogWarning("RenderRequestVO data is unknown.");
                return;
            }

            if (renderRequestList.Contains(aRequest))
            {
               renderRequestList.Remove(aRequest);
            }

            StartNextRenderRequest();
        }

        #endregion

        #region Protected and private methods
        /// <summary>
        /// Fails only for a null request or a null BikeId; an empty BikeId passes. A failure also
        /// broadcasts RenderServer.RenderError with RENDER_REQUEST_VALIDATION_ERROR.
        /// </summary>
        protected Boolean ValidateRequest(RenderRequestVO aRequest)
        {
            Boolean theResult = true;
            if (aRequest == null)
            {
                Debug.LogWarning("RenderRequestVO data is unknown.");
                theResult = false;
            }
            else if (aRequest.BikeId == null)
            {
                Debug.LogWarning("RenderRequestVO data is not valid.");
                theResult = false;
            }
                

            if (!theResult)
            {
                SendNotification("RenderServer.RenderError", RenderError.RENDER_REQUEST_VALIDATION_ERROR);
            }

            return theResult;
        }

        protected void UnifyRequest(RenderRequestVO aRequest)
        {
            Debug.LogWarning("Unify Render Request");
            // Walks the public properties by reflection and rewrites the named ones in place. This
            // makes requests that differ only in spacing, case or list order end up with equal
            // field values. BikeColor, ImagePath, Socket and Packet are left untouched. Example:
            // Camera " Front " becomes "front", PartIds [" b", "a "] becomes ["a", "b"], and an
            // empty Format becomes null.
            PropertyInfo[] theProperties = aRequest.GetType().GetProperties();

            foreach (PropertyInfo propertyInfo in theProperties)
            {
                switch (propertyInfo.Name)
                {
                    case "BikeId":
                        // BikeId is trimmed but keeps its case, unlike EnvironmentId, Camera and
                        // Format.
                        aRequest.BikeId = aRequest.BikeId.Trim();
                        break;

                    case "EnvironmentId":

                        if(!String.IsNullOrEmpty(aRequest.EnvironmentId))
                        {
                            aRequest.EnvironmentId = aRequest.EnvironmentId.Trim().ToLower();
                        }
                        else
                        {
                            aRequest.EnvironmentId = null;
                        }
                        break;

                    case "PartIds":
                        // An empty list is replaced by null, so code reading PartIds or Options
                        // after normalising must handle null.
                        if (aRequest.PartIds != null && aRequest.PartIds.Count > 0)
                        {
                            for (int i = 0; i < aRequest.PartIds.Count; i++)
                            {
                                aRequest.PartIds[i] = aRequest.PartIds[i].Trim();
                            }

                            aRequest.PartIds.Sort();
                        }
                        else
                        {
                            aRequest.PartIds = null;
                        }
                        break;

                    case "Options":
                        if (aRequest.Options != null && aRequest.Options.Count > 0)
                        {
                            for (int i = 0; i < aRequest.Options.Count; i++)
                            {
                                aRequest.Options[i] = aRequest.Options[i].Trim();
                            }

                            aRequest.Options.Sort();
                        }
                        else
                        {
                            aRequest.Options = null;
                        }
                        break;

                    case "Camera":
                        if (!String.IsNullOrEmpty(aRequest.Camera))
                        {
                            aRequest.Camera = aRequest.Camera.Trim().ToLower();
                        }
                        else
                        {
                            aRequest.Camera = null;
                        }
                        break;

                    case "Format":
                        if (!String.IsNullOrEmpty(aRequest.Format))
                        {
                            aRequest.Format = aRequest.Format.Trim().ToLower();
                        }
                        else
                        {
                            aRequest.Format = null;
                        }
                        break;
                }
            }
        }

        protected void StartNextRenderRequest()
        {

            // A drained queue clears the current request, returns to IDLE and announces IDLE.
            if (renderRequestList == null || (renderRequestList != null && renderRequestList.Count == 0))
            {
                _currentRequestVO = null;
                _renderStatus = RenderStatus.IDLE;
                Debug.LogWarning("renderRequestList is empty.");
                SendNotification("RenderServer.RenderStatusChanged", RenderStatus.IDLE);
                return;
            }

            // The head is not removed here; it stays at index 0 until SetRenderComplete takes it
            // out.
            _currentRequestVO = renderRequestList.ElementAt(0);
            _renderStatus = RenderStatus.RENDERING;
            SendNotification("RenderServer.StartRenderRequest", _currentRequestVO);
            SendNotification("RenderServer.RenderStatusChanged", RenderStatus.RENDERING);
        }
        #endregion
    }
}
