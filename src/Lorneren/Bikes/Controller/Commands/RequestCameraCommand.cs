using PureMVC.Interfaces;
using PureMVC.Patterns;

using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.Model.Requests;
using Lorneren.Bikes.Model;

using UnityEngine;

using System.Collections;
using System.Collections.Generic;

namespace Lorneren.Bikes.Controller.Commands
{
    /**
	* Performs a Camera access request
	*/
    public class RequestCameraCommand : SimpleCommand
    {
        /**
		* @pram INotification 
		* A Notification instance. This parameter must contain a UseCameraRequest instance.
		*
		* When the command has finished the UseCameraRequest.Complete() will be called so the user can then
		* access the camera safely.
		*/
        public override void Execute(INotification aNotification)
        {
            // The body must be a UseCameraRequest; any other body throws on this cast.
            UseCameraRequest theRequest = (UseCameraRequest)aNotification.Body;
            CameraProxy theCameraProxy = (CameraProxy)Facade.RetrieveProxy(CameraProxy.NAME);

            //If we've already requested access
            if (theCameraProxy.HasRequestedForCameraAccess)
            {
                //If user gave access to the camera
                if (theCameraProxy.HasAccessToCamera)
                {
                    // Access was granted earlier, so the observer is answered at once without
                    // prompting again.
                    theRequest.NotifyObserver(new Notification(UseCameraRequest.RESULT_YES, theRequest));
                }
                else
                {
                    // After a refusal the system prompt cannot be shown again, so the user is
                    // pointed to settings and the observer still gets a NO answer.
                    theCameraProxy.ShowNoAccessDialog
                    (
                        LanguageUtilities.GetText(NotificationKeys.CAMERA_ACCESS, Texts.DEFAULT_CAMERA_ACCESS),
                        LanguageUtilities.GetText(NotificationKeys.CAMERA_REQUIRES_ACCESS, Texts.DEFAULT_CAMERA_REQUIRES_ACCESS),
                        LanguageUtilities.GetText(NotificationKeys.CAMERA_ACCESS_CANCEL, Texts.DEFAULT_CAMERA_ACCESS_CANCEL),
                        LanguageUtilities.GetText(NotificationKeys.CAMERA_OPEN_SETTINGS, Texts.DEFAULT_CAMERA_OPEN_SETTINGS)
                    );
                    theRequest.NotifyObserver(new Notification(UseCameraRequest.RESULT_NO, theRequest));
                }
            }
            //If we've not requested access, we do
            else
            {
                ApplicationProxy theApplicationProxy = (ApplicationProxy)Facade.RetrieveProxy(ApplicationProxy.NAME);
                // Commands are not MonoBehaviours, so the polling coroutine runs on the
                // application proxy.
                theApplicationProxy.StartCoroutine(RequestCameraAccess(theRequest));
            }
        }

        private IEnumerator RequestCameraAccess(UseCameraRequest aRequest)
        {
            CameraProxy theCameraProxy = (CameraProxy)Facade.RetrieveProxy(CameraProxy.NAME);
            theCameraProxy.RequestCameraAccess();

            // Polls every half second until the proxy records that the system prompt was answered;
            // if it is never answered the observer is never notified.
            while (!theCameraProxy.HasRequestedForCameraAccess)
            {
                yield return new WaitForSeconds(0.5f);
            }

            //If user accepted
            if (theCameraProxy.HasAccessToCamera)
            {
                aRequest.NotifyObserver(new Notification(UseCameraRequest.RESULT_YES, aRequest));
            }
            //If user refused
            else
            {
                aRequest.NotifyObserver(new Notification(UseCameraRequest.RESULT_NO, aRequest));
            }
        }
    }
}
