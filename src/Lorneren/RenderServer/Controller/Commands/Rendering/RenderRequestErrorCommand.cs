/*
 * Turns a RenderError into a readable message prefixed with "Unable to render request: ". The enum
 * name is logged to the Unity console, and the message is sent to the client through
 * WebSocketProxy.
 */
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.Model.VO;
using Lorneren.RenderServer.Model.Enums;
using Lorneren.RenderServer.Model.Proxies;
using Lorneren.RenderServer.Model.VO;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace Lorneren.RenderServer.Controller.Commands.Rendering
{
    class RenderRequestErrorCommand : SimpleCommand
    {
        public override void Execute(INotification aNotification)
        {
            base.Execute(aNotification);

            switch (aNotification.Name)
            {
                case "RenderServer.RenderError":
                    // The body must be a boxed RenderError; null or another type throws on
                    // unboxing.
                    HandleRenderRequestError((RenderError)aNotification.Body);
                    break;
                default:
                    break;
            }
        }

        protected void HandleRenderRequestError(RenderError aError)
        {
            string message = null;
            string text = "Unable to render request: ";

            // For example, SCREENSHOT_WRITE_ERROR gives "Unable to render request: Screenshot
            // write error".
            switch (aError)
            {
                case RenderError.CAMERA_ERROR:
                    text += "Camera data is unknown";
                    break;
                case RenderError.MODEL_CONFIGURATION_ERROR:
                    text += "Bike configuration data is unknown";
                    break;
                case RenderError.MODEL_LOAD_ERROR:
                    text += "Bike data is unknown";
                    break;
                case RenderError.RENDER_REQUEST_VALIDATION_ERROR:
                    text += "Requested data is invalid";
                    break;
                case RenderError.SCENE_LOAD_ERROR:
                    text += "Scene load error";
                    break;
                case RenderError.SCREENSHOT_GENERATION_ERROR:
                    text += "Screenshot generation error";
                    break;
                case RenderError.SCREENSHOT_TRANSFER_ERROR:
                    text += "Screenshot transfer error";
                    break;
                case RenderError.SCREENSHOT_WRITE_ERROR:
                    text += "Screenshot write error";
                    break;
                // INTERNAL_ERROR shares the default branch, so any value not listed above also
                // reports as an internal error.
                case RenderError.INTERNAL_ERROR:
                default:
                    text += "Internal error";
                    break;
            }

            // Formatting with {0} alone returns the text unchanged.
            message = string.Format("{0}", text);

            // The console line carries the enum name; the client gets only the readable text.
            Debug.LogWarning("ServerProxy -> RenderRequest Error: " + aError);
            (Facade.RetrieveProxy("WebSocketProxy") as WebSocketProxy).SendErrorMessage(message);
        }
    }
}
