/*
 * Saves shared image bytes to the device photo library and asks for permission when needed. Once
 * access has been requested, Execute either saves and shows a confirmation alert or, if access was
 * refused, shows a no-access dialog through the camera proxy. Before any request, it starts a
 * coroutine on the application proxy that requests access, polls until the request is done and
 * saves only if access was granted.
 */
using Lorneren.Bikes.Model;
using Lorneren.Bikes.Model.Proxies;

using PureMVC.Interfaces;
using PureMVC.Patterns;

using UnityEngine;

using System.Collections;
using System.Collections.Generic;

namespace Lorneren.Bikes.Controller.Commands
{
    public class SaveImageToPhotoLibraryCommand : SimpleCommand
    {
        public override void Execute(INotification aNotification)
        {
            byte[] theImageData = aNotification.Body as byte[];
            // A body that is not a byte array is logged and nothing is saved.
            if (theImageData == null)
            {
                Debug.LogWarning("No image data specified");
                return;
            }

            ShareProxy theShareProxy = (ShareProxy)Facade.RetrieveProxy(ShareProxy.NAME);

            if (theShareProxy.HasRequestedForPhotoLibraryAccess)
            {
                if (theShareProxy.HasAccessToPhotoLibrary)
                {
                    theShareProxy.SaveImageToPhotoLibrary(theImageData);
                    ShowSavedNotification();
                }
                else
                {
                    // Access was refused earlier, so a dialog with localized photo-library texts
                    // is shown through the camera proxy and the image is not saved.
                    CameraProxy aCameraProxy = (CameraProxy)Facade.RetrieveProxy(CameraProxy.NAME);
                    aCameraProxy.ShowNoAccessDialog
                    (
                        LanguageUtilities.GetText(NotificationKeys.SAVE_PHOTOS, Texts.DEFAULT_SAVE_PHOTOS),
                        LanguageUtilities.GetText(NotificationKeys.SAVE_PHOTOS_DETAIL, Texts.DEFAULT_SAVE_PHOTOS_DETAIL),
                        LanguageUtilities.GetText(NotificationKeys.SAVE_PHOTOS_CANCEL, Texts.DEFAULT_SAVE_PHOTOS_CANCEL),
                        LanguageUtilities.GetText(NotificationKeys.SAVE_PHOTOS_SETTINGS, Texts.DEFAULT_SAVE_PHOTOS_SETTINGS)
                    );
                }
            }
            else
            {
                ApplicationProxy theApplicationProxy = (ApplicationProxy)Facade.RetrieveProxy(ApplicationProxy.NAME);
                // The coroutine keeps theImageData, so the save can happen after the permission
                // answer arrives.
                theApplicationProxy.StartCoroutine(RequestPhotoLibraryAccess(theImageData));
            }
        }

        private IEnumerator RequestPhotoLibraryAccess(byte[] aData)
        {
            ShareProxy theShareProxy = (ShareProxy)Facade.RetrieveProxy(ShareProxy.NAME);
            theShareProxy.RequestPhotoLibraryAccess();

            // Checks every half second and keeps waiting for as long as
            // HasRequestedForPhotoLibraryAccess stays false.
            while (!theShareProxy.HasRequestedForPhotoLibraryAccess)
            {
                yield return new WaitForSeconds(0.5f);
            }

            // A refusal here ends the coroutine without any dialog, unlike Execute, which shows
            // the no-access dialog when access was refused earlier.
            if (theShareProxy.HasAccessToPhotoLibrary)
            {
                theShareProxy.SaveImageToPhotoLibrary(aData);
                ShowSavedNotification();
            }
        }

        /// <summary>
        /// The button text passes "OK" as its second argument, where the title and message pass
        /// Texts defaults.
        /// </summary>
        private void ShowSavedNotification()
        {
            CameraProxy aCameraProxy = (CameraProxy)Facade.RetrieveProxy(CameraProxy.NAME);
            aCameraProxy.ShowAlert
            (
                LanguageUtilities.GetText(NotificationKeys.IMAGE_SAVED, Texts.DEFAULT_IMAGE_SAVED),
                LanguageUtilities.GetText(NotificationKeys.IMAGE_SAVED_TO_LIBRARY, Texts.DEFAULT_IMAGE_SAVED_TO_LIBRARY),
                LanguageUtilities.GetText(NotificationKeys.IMAGE_SAVED_OK, "OK")
            );
        }
    }
}
