/*
 * Prepares a share by sending ShowShareDialog with a ShareImageVO that holds the view controller's
 * active render camera. It stops with a warning when no view controller or camera is available. In
 * configuration mode outside configure-explore mode it also supplies the default camera transform
 * as the viewpoint; in any other case the viewpoint stays null.
 */
using Lorneren.Bikes.Model.VO;
using Lorneren.Bikes.View.Components.Cameras;
using Lorneren.Bikes.View.Components.Viewcontroller;
using Lorneren.Bikes.View.Enums;
using Lorneren.Bikes.View.Mediators;

using PureMVC.Interfaces;
using PureMVC.Patterns;

using UnityEngine;


namespace Lorneren.Bikes.Controller.Commands.Share
{
    public class ShareCommand : SimpleCommand
    {
        public override void Execute(INotification aNotification)
        {
            // The as-cast gives null when the mediator's view component is not a ViewController,
            // and the check below catches that case.
            ViewController theViewController = ((ViewControllerMediator)Facade.RetrieveMediator(ViewControllerMediator.NAME)).ViewComponent as ViewController;
            if (theViewController == null)
            {
                Debug.LogWarning("No viewController found.");
                return;
            }
            //We take the images
            Camera theCamera = theViewController.ActiveRenderCamera;
            if (theCamera == null)
            {
                Debug.LogWarning("No active camera to provide image.");
                return;
            }

            CameraTransform theViewpoint = null;
            if (theViewController.InteractionMode == InteractionMode.Configuration && !theViewController.IsConfigureExploreMode)
            {
                theViewpoint = theViewController.DefaultCameraTransform(true, 1f);
            }
            ShareImageVO theVO = new ShareImageVO()
            {
                Camera = theCamera,
                Viewpoint = theViewpoint
            };
            SendNotification("ShowShareDialog", theVO);
        }
    }
}
