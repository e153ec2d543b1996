/*
 * Chooses the review API base address and builds the version label, both switched by
 * ApplicationBehaviour.Instance.ForceStagingFeeds.
 */
using Lorneren.Core.Configuration;

namespace Lorneren.ReviewTool.Configuration
{
	public class Config : Lorneren.Core.Configuration.Config
    {
		public static string GetReviewToolAPIPath()
		{
			// The flag is read on every call, so a change to ForceStagingFeeds applies to the next
			// path requested.
			return ApplicationBehaviour.Instance.ForceStagingFeeds ? REVIEW_API_URL_STAGING : REVIEW_API_URL;
		}

		public static string ReviewToolVersionString
		{
			get
			{
				return "v" + APPVersion + (ApplicationBehaviour.Instance.ForceStagingFeeds ? " (STAGING)" : "");
			}
		}

		private static string REVIEW_API_URL = "https://review-api.example";
		private static string REVIEW_API_URL_STAGING = "http://localhost:3001";
    }
}
