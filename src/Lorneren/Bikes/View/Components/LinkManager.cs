using UnityEngine;

namespace Lorneren.Bikes.View.Components
{
	/// <summary>
	/// Opens links outside the app.
	/// </summary>
	public static class LinkManager
	{
		private const string YOUTUBE_PACKAGE = "com.google.android.youtube";

		/// <summary>
		/// On Android with the YouTube app installed, the link opens in that app through a view
		/// intent. Otherwise the fallback opens like any web link (iOS itself hands YouTube links
		/// to the app).
		/// </summary>
		public static void DoOpenYoutubeAppWrapper(string aUrl, string aFallbackUrl)
		{
			if (Application.platform == RuntimePlatform.Android)
			{
				AndroidJavaObject theActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
				AndroidJavaObject thePackageManager = theActivity.Call<AndroidJavaObject>("getPackageManager");
				// The launch intent is null when the app is not installed.
				if (thePackageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", YOUTUBE_PACKAGE) != null)
				{
					AndroidJavaClass theIntentClass = new AndroidJavaClass("android.content.Intent");
					AndroidJavaObject theUri = new AndroidJavaClass("android.net.Uri").CallStatic<AndroidJavaObject>("parse", aUrl);
					AndroidJavaObject theIntent = new AndroidJavaObject("android.content.Intent", theIntentClass.GetStatic<string>("ACTION_VIEW"), theUri);
					theIntent.Call<AndroidJavaObject>("setPackage", YOUTUBE_PACKAGE);
					theActivity.Call("startActivity", theIntent);
					return;
				}
			}

			Application.OpenURL(aFallbackUrl);
		}
	}
}
