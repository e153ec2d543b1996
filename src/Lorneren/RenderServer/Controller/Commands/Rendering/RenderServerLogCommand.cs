/*
 * Routes the four log-level notifications and Socket.IO connection errors into ErrorLogProxy. It
 * picks an ErrorLogTypes level from the notification name and, for socket errors, a readable
 * message from the error code.
 */
using BestHTTP.SocketIO;
using Lorneren.RenderServer.Model.Enums;
using Lorneren.RenderServer.Model.Proxies;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace Lorneren.RenderServer.Controller.Commands.Rendering
{
    class RenderServerLogCommand : SimpleCommand
    {
        public override void Execute(INotification aNotification)
        {
            base.Execute(aNotification);

            switch (aNotification.Name)
            {
                case "RenderServer.LogError":
                    // Reference cast: a null body passes through as a null message, but a
                    // non-string body throws.
                    HandleRenderServerLog(ErrorLogTypes.ERROR, (string)aNotification.Body);
                    break;
                case "RenderServer.LogDebug":
                    HandleRenderServerLog(ErrorLogTypes.DEBUG, (string)aNotification.Body);
                    break;
                case "RenderServer.LogInfo":
                    HandleRenderServerLog(ErrorLogTypes.INFO, (string)aNotification.Body);
                    break;
                case "RenderServer.LogWarning":
                    HandleRenderServerLog(ErrorLogTypes.WARNING, (string)aNotification.Body);
                    break;
                case "RenderServer.RenderServerError":
                    // The body must be a boxed SocketIOErrors value; null or another type throws
                    // on unboxing.
                    HandleRenderServerError((SocketIOErrors)aNotification.Body);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Every level goes through ErrorLogProxy.LogError; the level travels as the second
        /// argument.
        /// </summary>
        protected void HandleRenderServerLog(ErrorLogTypes aErrorLogType, string aMessage)
        {
            (Facade.RetrieveProxy("ErrorLogProxy") as ErrorLogProxy).LogError(
                    aMessage,
                    aErrorLogType);
        }

        /// <summary>
        /// Every branch, the default included, logs at ERROR level; only the text differs. For
        /// example, UnknownSid becomes "Socket connection failed with error: session id unknown".
        /// </summary>
        protected void HandleRenderServerError(SocketIOErrors aError)
        {
            ErrorLogProxy logProxy = (Facade.RetrieveProxy("ErrorLogProxy") as ErrorLogProxy);
            string message = null;
            ErrorLogTypes logType;

            switch (aError)
            {
                case SocketIOErrors.UnknownTransport:
                    // Formatting a fixed string with {0} returns it unchanged.
                    message = string.Format("{0}", "Socket connection failed with error: unknown transport");
                    logType = ErrorLogTypes.ERROR;
                    break;
                case SocketIOErrors.UnknownSid:
                    message = string.Format("{0}", "Socket connection failed with error: session id unknown");
                    logType = ErrorLogTypes.ERROR;
                    break;
                case SocketIOErrors.BadHandshakeMethod:
                    message = string.Format("{0}", "Socket connection failed with error: bad handshake method");
                    logType = ErrorLogTypes.ERROR;
                    break;
                case SocketIOErrors.BadRequest:
                    message = string.Format("{0}", "Socket connection failed with error: bad request");
                    logType = ErrorLogTypes.ERROR;
                    break;
                case SocketIOErrors.Internal:
                    message = string.Format("{0}", "Socket connection failed with error: internal error");
                    logType = ErrorLogTypes.ERROR;
                    break;
                case SocketIOErrors.User:
                    message = string.Format("{0}", "Socket connection failed with error: user error");
                    logType = ErrorLogTypes.ERROR;
                    break;
                case SocketIOErrors.Custom:
                    message = string.Format("{0}", "Socket connection failed with error: custom error");
                    logType = ErrorLogTypes.ERROR;
                    break;
                // Any code not listed above reports as unknown.
                default:
                    message = string.Format("{0}", "Socket connection failed with error: unknown");
                    logType = ErrorLogTypes.ERROR;
                    break;
            }

            // C# definite assignment is met because every branch, the default included, sets
            // logType.
            logProxy.LogError(message, logType);
        }

    }
}
