using UnityEngine;
using PureMVC.Patterns;
using System.Runtime.InteropServices;

namespace Lorneren.Bikes.Model.Proxies
{
    public class CameraProxy : Proxy
    {
        public new const string NAME = "CameraProxy";


        public CameraProxy() : base(NAME) { }


        public void RequestCameraAccess()
		{
            _RequestCameraAccess();
        }

        public bool HasAccessToCamera
        {
			get { return _HasAccessToCamera(); }
		}

        public bool HasRequestedForCameraAccess
        {
			get { return _HasRequestedForCameraAccess(); }
		}

        public void ShowAlert(string aTitle, string aMessage, string aButtonTitle)
        {
			_ShowAlert( aTitle, aMessage, aButtonTitle );
        }
        public void ShowNoAccessDialog(string aTitle, string aMessage, string aCancelButtonTitle, string aSettingsButtonTitle)
        {
			_ShowNoAccessDialog( aTitle, aMessage, aCancelButtonTitle, aSettingsButtonTitle );
        }
		
#region Platform Dependent Calls

#if UNITY_IOS && !UNITY_EDITOR

		[DllImport ("__Internal")]
		private static extern void _RequestCameraAccess();

		[DllImport ("__Internal")]
		private static extern bool _HasAccessToCamera();

		[DllImport ("__Internal")]
		private static extern bool _HasRequestedForCameraAccess();

        [DllImport("__Internal")]
        private static extern void _ShowAlert(string aTitle, string aMessage, string aButtonTitle);

        [DllImport("__Internal")]
        private static extern void _ShowNoAccessDialog(string aTitle, string aMessage, string aCancelButtonTitle, string aSettingsButtonTitle);

#elif UNITY_ANDROID
		
		private static void _RequestCameraAccess() { }
		
		private static bool _HasAccessToCamera() { return true; }
		
		private static bool _HasRequestedForCameraAccess() { return true; }

		private static void _ShowAlert(string aTitle, string aMessage, string aButtonTitle) { }

		private static void _ShowNoAccessDialog(string aTitle, string aMessage, string aCancelButtonTitle, string aSettingsButtonTitle) { }

#else
		
		private static void _RequestCameraAccess() { }
		
		private static bool _HasAccessToCamera() { return true; }
		
		private static bool _HasRequestedForCameraAccess() { return true; }

		private static void _ShowAlert(string aTitle, string aMessage, string aButtonTitle) { }

		private static void _ShowNoAccessDialog(string aTitle, string aMessage, string aCancelButtonTitle, string aSettingsButtonTitle) { }
#endif
		
#endregion

	}
}
