namespace Lorneren.Bikes.Model.Proxies.Analytics
{
	/// <summary>
	/// The AnalyticsProxy event names, grouped as category, action and label.
	/// </summary>
	public static class AnalyticsConstants
	{
		public static class Category
		{
			public const string CONFIGURATOR = AnalyticsProxy.CAT_CONFIGURATOR;
			public const string APP_LOGS = AnalyticsProxy.CAT_APPLOGS;
		}

		public static class Action
		{
			public const string START = AnalyticsProxy.ACTION_START;
		}

		public static class Label
		{
			public const string SPLASH_SCREEN = "SplashScreen";
		}
	}
}
