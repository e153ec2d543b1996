/*
 * Handles the render queue notifications by switching on the name: adding a request, reacting to
 * the server's ready state, cancelling one, the current or all requests, and marking a request
 * complete. All queue state lives in RenderRequestProxy; this command only decides when to start
 * the queue.
 */
using Lorneren.RenderServer.Model.Enums;
using Lorneren.RenderServer.Model.Proxies;
using Lorneren.RenderServer.Model.VO;
using PureMVC.Interfaces;
using PureMVC.Patterns;

namespace Lorneren.RenderServer.Controller.Commands.Rendering
{
    class RenderRequestCommand : SimpleCommand
    {
        public override void Execute(INotification aNotification)
        {
            base.Execute(aNotification);

            switch (aNotification.Name)
            {
                case "RenderServer.AddRenderRequest":
                    // The as cast turns a body of any other type into null, which is passed on to
                    // AddRequest unchanged.
                    HandleAddRenderRequest(aNotification.Body as RenderRequestVO);
                    break;
                case "RenderServer.RenderServerReady":
                    // The body must be a boxed bool; null or another type throws on unboxing.
                    HandleRenderServerReady((bool)aNotification.Body);
                    break;
                case "RenderServer.CancelCurrentRenderRequest":
                    HandleCancelRenderRequest();
                    break;
                case "RenderServer.CancelSpecificRenderRequest":
                    HandleCancelRenderRequest(false, aNotification.Body as RenderRequestVO);
                    break;
                case "RenderServer.CancelAllRenderRequests":
                    HandleCancelRenderRequest(true);
                    break;
                case "RenderServer.RenderRequestComplete":
                    HandleRenderRequestComplete(aNotification.Body as RenderRequestVO);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only starts the queue when nothing is rendering, so a request added mid-render waits its
        /// turn.
        /// </summary>
        protected void HandleAddRenderRequest(RenderRequestVO aRenderRequestVO)
        {
            //Add the request to the render queue
            RenderRequestProxy requestProxy = (Facade.RetrieveProxy("RenderRequestProxy") as RenderRequestProxy);
            requestProxy.AddRequest(aRenderRequestVO);

            //If not rendering, start the render process of the first in queue
            if (!requestProxy.IsRendering())
            {
                requestProxy.StartRenderQueue();
            }
        }

        /// <summary>
        /// Ready moves the application into the Ready state, tells any connected socket proxy, and
        /// starts queued work if idle; not ready only reports the status.
        /// </summary>
        protected void HandleRenderServerReady(bool aIsReady)
        {
            RenderRequestProxy requestProxy = (Facade.RetrieveProxy("RenderRequestProxy") as RenderRequestProxy);
            WebSocketProxy socketProxy = (Facade.RetrieveProxy("WebSocketProxy") as WebSocketProxy);

            if (aIsReady)
            {
                SendNotification("RenderServer.SetApplicationState", ApplicationState.Ready);
            }

            // After DestroyControllerCommand has removed the socket proxy, RetrieveProxy finds
            // nothing and the status is not sent.
            if (socketProxy != null)
            {
                socketProxy.SendServerReadyStatus(aIsReady);
            }

            if (aIsReady && !requestProxy.IsRendering())
            {
                requestProxy.StartRenderQueue();
            }
        }

        /// <summary>
        /// With the defaults this cancels the current request; passing true cancels everything and
        /// ignores the request argument; passing only a request cancels that one.
        /// </summary>
        protected void HandleCancelRenderRequest(bool aCancelAllRequests = false, RenderRequestVO aRenderRequestVO = null)
        {
            RenderRequestProxy requestProxy = (Facade.RetrieveProxy("RenderRequestProxy") as RenderRequestProxy);

            if (aCancelAllRequests)
            {
                requestProxy.CancelAllRequests();
            }
            else
            {
                if (aRenderRequestVO == null)
                {
                    aRenderRequestVO = requestProxy.GetCurrentRequest();
                }

                requestProxy.CancelRequest(aRenderRequestVO);
            }
        }

        protected void HandleRenderRequestComplete(RenderRequestVO aRenderRequestVO)
        {
            RenderRequestProxy requestProxy = (Facade.RetrieveProxy("RenderRequestProxy") as RenderRequestProxy);

            // A null body, or one that isn't a RenderRequestVO, is ignored.
            if (aRenderRequestVO != null)
            {
                requestProxy.SetRenderComplete(aRenderRequestVO);
            }
        }
    }
}
