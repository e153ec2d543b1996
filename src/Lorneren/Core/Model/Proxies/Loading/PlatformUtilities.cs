/*
 * Maps the running Unity platform to the name matched against each manifest entry's "platform"
 * field; editors map like their players.
 */
using UnityEngine;

namespace Lorneren.Core.Model.Proxies.Loading
{
	public class PlatformUtilities
	{
		public static string GetPlatformName()
		{
			return GetPlatformForAssetBundles(Application.platform);
		}

		private static string GetPlatformForAssetBundles(RuntimePlatform platform)
		{
			switch (platform) {
				case RuntimePlatform.Android:
					return "Android";
				case RuntimePlatform.IPhonePlayer:
					return "iOS";
				case RuntimePlatform.WindowsPlayer:
				case RuntimePlatform.WindowsEditor:
					return "Windows";
				case RuntimePlatform.OSXEditor:
				case RuntimePlatform.OSXPlayer:
					return "OSX";
				// Null makes ParseVersionManifest keep only entries whose platform field is
				// missing or null.
				default:
					return null;
			}
		}
	}
}
