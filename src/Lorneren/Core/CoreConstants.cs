namespace Lorneren.Core
{
	public static class CoreConstants
	{
		/// <summary>
		/// Activity indicator requester id of the start-up loading.
		/// </summary>
		public const string LOADING_ANIMATION_KEY = "LoadingAnimation";
	}
}
