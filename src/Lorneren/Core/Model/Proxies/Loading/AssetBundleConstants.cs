namespace Lorneren.Core.Model.Proxies.Loading
{
	public static class AssetBundleConstants
	{
		/// <summary>
		/// The name the AssetBundlesProxy that loads the manifests is registered under.
		/// </summary>
		public const string MANIFEST_LOADER = AssetBundlesProxy.NAME;
	}
}
