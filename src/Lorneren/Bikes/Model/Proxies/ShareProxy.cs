/*
 * Shares an image byte array through Android intents. Each public share method maps to an
 * INTENT_APP value and calls ShareIntentActivity. That method builds an ACTION_SEND intent, writes
 * the image to a cache file exposed through a FileProvider URI, and adds optional text and subject
 * extras. It then targets the first matching installed activity or falls back to a system chooser.
 * The underscore-prefixed static helpers answer availability checks with true or log a warning,
 * and the public properties and availability methods forward to them.
 */
using System;
using PureMVC.Patterns;
using UnityEngine;
using Lorneren.Core.Controller;
using System.IO;

namespace Lorneren.Bikes.Model.Proxies
{
    public class ShareProxy : Proxy
    {
        public const string NAME = "ShareProxy";

        //—————————————————————————————————————————————————————————————

        private static void _RequestPhotoLibraryAccess() { }

        /// <summary>
        /// Returns true without any check; the availability helpers below do the same.
        /// </summary>
        private static bool _HasAccessToPhotoLibrary()
        {
            return true;
        }

        private static bool _HasRequestedForPhotoLibraryAccess()
        {
            return true;
        }

        private static bool _IsEmailAvailable()
        {
            return true;
        }

        private static bool _IsTwitterAvailable()
        {
            return true;
        }

        private static bool _IsFacebookAvailable()
        {
            return true;
        }

        /// <summary>
        /// Only logs a warning; the data pointer and length are not read.
        /// </summary>
        private static void _SaveImageToPhotoLibrary(IntPtr aDataPtr, Int32 aDataLength)
        {
            Debug.LogWarning("Saving an image to the Photo Library is not supported on this platform.");
        }

        private static void _ShareImageOnFacebook(IntPtr aDataPtr, Int32 aDataLength)
        {
            Debug.LogWarning("Sharing an image on Facebook is not supported on this platform.");
        }

        private static void _ShareImageOnTwitter(String aMessage, IntPtr aDataPtr, Int32 aDataLength)
        {
            Debug.LogWarning("Sharing an image on Twitter is not supported on this platform.");
        }

        private static void _ShowMailComposerWithAttachment(String aToAddress, String aSubject, String aBody, Boolean isHtml, IntPtr aDataPtr, Int32 aDataLength, String aMimeType, String aAttachmentName)
        {
            Debug.LogWarning("Showing an email composer is not supported on this platform.");
        }

        /// <summary>
        /// Each value except DEFAULTAPP and OTHER is mapped to an Android package name in
        /// ShareIntentActivity; those two map to none and always open the chooser.
        /// </summary>
        private enum INTENT_APP
        {
            FB,
            TWITTER,
            MAIL,
            PHOTO,
            WHATSAPP,
            DEFAULTAPP,
            OTHER
        };

        /// <summary>
        /// aIntentTitle titles the chooser, aTitle becomes EXTRA_TEXT and aSubject becomes
        /// EXTRA_SUBJECT; a null one is left out of the intent.
        /// </summary>
        private void ShareIntentActivity(INTENT_APP aApp, byte[] aImage, string aIntentTitle = null, string aTitle = null, string aSubject = null)
        {
            // The current Unity activity supplies the context and the package manager, and it
            // starts the intent.
            AndroidJavaObject currentActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

            // A null packageName means no direct target; appFound turns true only when an
            // installed activity matches.
            string packageName = null;
            bool appFound = false;

            switch (aApp)
            {
                case INTENT_APP.FB:
                    packageName = "com.facebook.katana";
                    break;

                case INTENT_APP.TWITTER:
                    packageName = "com.twitter.android";
                    break;

                case INTENT_APP.MAIL:
                    packageName = "com.google.android.gm";
                    break;

                case INTENT_APP.PHOTO:
                    packageName = "com.google.android.apps.photos";
                    break;
                case INTENT_APP.WHATSAPP:
                    packageName = "com.whatsapp";
                    break;

                case INTENT_APP.DEFAULTAPP:
                    // appFound is already false, and packageName stays null, so this case ends at
                    // the chooser.
                    appFound = false;
                    break;
                default:
                    break;
            }

            if (aImage != null)
            {
				// Every share writes to the same cache file, overwriting the previous image.
				string sharePath = $"{Application.temporaryCachePath}/screenshot.jpg";
                File.WriteAllBytes(sharePath, aImage);

                //get the app package name and generat the file path for sharing
                AndroidJavaObject context = currentActivity.Call<AndroidJavaObject>("getApplicationContext");
                // getUriForFile needs the authority of a FileProvider registered for the app; here
                // it is the package name plus ".provider", e.g. package "a.b" gives
                // "a.b.provider".
                string name = context.Call<string>("getPackageName") + ".provider";

                //add flags to allow accessing the file
                int flag = intentObject.GetStatic<int>("FLAG_GRANT_READ_URI_PERMISSION");
                // Without the read-URI grant, the receiving app could not open the content URI.
                intentObject.Call<AndroidJavaObject>("addFlags", flag);

                AndroidJavaClass clsFileProvider = new AndroidJavaClass("androidx.core.content.FileProvider");
                AndroidJavaObject fileObject = new AndroidJavaObject("java.io.File", sharePath);
                AndroidJavaObject uriObject = clsFileProvider.CallStatic<AndroidJavaObject>("getUriForFile", context, name, fileObject);
                intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
            }

            if (aTitle != null)
            {
                intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), aTitle);
            }
            if (aSubject != null)
            {
                intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), aSubject);
            }

            //This is sharing as image
            intentObject.Call<AndroidJavaObject>("setType", "image/*");

            if (packageName != null)
            {
                AndroidJavaObject pacmanager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
                // Flags 0 requests the plain list of activities that can handle this intent.
                AndroidJavaObject activityObject = pacmanager.Call<AndroidJavaObject>("queryIntentActivities", intentObject, 0);

                int activityCount = activityObject.Call<int>("size");

                for (int i = 0; i < activityCount; i++)
                {
                    AndroidJavaObject activity = activityObject.Call<AndroidJavaObject>("get", i);
                    AndroidJavaObject activityInfo = activity.Get<AndroidJavaObject>("activityInfo");
                    string name = activityInfo.Get<string>("packageName");
                    string name2 = activityInfo.Get<string>("name");
                    // A substring match, so the first activity whose package contains packageName
                    // wins; setClassName pins the intent to it so no chooser appears.
                    if (name.Contains(packageName))
                    {
                        appFound = true;
                        intentObject.Call<AndroidJavaObject>("setClassName", name, name2);
                        break;
                    }
                }
            }

            if(appFound)
            {
                currentActivity.Call("startActivity", intentObject);
            }
            else
            {
                // Reached when no package was mapped or no matching app is installed; the title
                // defaults to "Share using:".
                string chooserTitle = aIntentTitle == null ? "Share using:" : aIntentTitle;
                AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, chooserTitle);
                currentActivity.Call("startActivity", chooser);
            }
        }

        //—————————————————————————————————————————————————————————————


        public Boolean HasAccessToPhotoLibrary
        {
            get
            {
                return _HasAccessToPhotoLibrary();
            }
        }

        public Boolean HasRequestedForPhotoLibraryAccess
        {
            get
            {
                return _HasRequestedForPhotoLibraryAccess();
            }
        }

        public Boolean IsEmailAvailable()
        {
            return _IsEmailAvailable();
        }

        public Boolean IsTwitterAvailable()
        {
            return _IsTwitterAvailable();
        }

        public Boolean IsFacebookAvailable()
        {
            return _IsFacebookAvailable();
        }

        //—————————————————————————————————————————————————————————————

        public ShareProxy() : base(NAME)
        {

        }

        public void RequestPhotoLibraryAccess()
        {
            _RequestPhotoLibraryAccess();
        }

        public void SaveImageToPhotoLibrary(byte[] aData)
        {
            // Goes through an intent to the photos package, not through _SaveImageToPhotoLibrary.
            ShareIntentActivity(INTENT_APP.PHOTO, aData);
        }

        public void ShareImageOnFacebook(byte[] aData)
        {
            ShareIntentActivity(INTENT_APP.FB, aData);
        }

        public void ShareImageOnTwitter(String aMessage, byte[] aData)
        {
            ShareIntentActivity(INTENT_APP.TWITTER, aData, null, aMessage);
        }

        public void ShareByEmail(String aToAddress, String aSubject, String aBody, byte[] aData, String aAttachmentName, String aMimeType = "image/jpeg")
        {
            // aBody is sent as EXTRA_TEXT and aSubject as EXTRA_SUBJECT; the image travels as the
            // cached screenshot.jpg.
            ShareIntentActivity(INTENT_APP.MAIL, aData, null, aBody, aSubject);
        }
        public void ShareImageOnWhatsApp(string aMessage, byte[] aData)
        {
            ShareIntentActivity(INTENT_APP.WHATSAPP, aData, null, aMessage);
        }

        public void ShareImageOnDefaultApp(string aMessage, byte[] aData)
        {
            // DEFAULTAPP maps to no package, so this always shows the chooser.
            ShareIntentActivity(INTENT_APP.DEFAULTAPP, aData, null, aMessage);
        }
    }
}
