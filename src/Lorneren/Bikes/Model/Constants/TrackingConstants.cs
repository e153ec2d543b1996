/*
 * Aliases four AnalyticsProxy category and action names for use with AnalyticsProxy.TrackEvent, as
 * DataLoadedCommand calls it.
 */
using Lorneren.Bikes.Model.Proxies.Analytics;

namespace Lorneren.Bikes.Model.Constants
{
	public static class TrackingConstants
	{
		public const string APP_CATEGORY_RANGE = AnalyticsProxy.CAT_RANGE;
		public const string APP_CATEGORY_STATS = AnalyticsProxy.CAT_APPSTATS;
		public const string ACTION_MENU = AnalyticsProxy.ACTION_MENU;
		public const string ACTION_BIKE_DOWNLOAD_TIME = AnalyticsProxy.ACTION_BIKE_DOWNLOAD_TIME;
	}
}
