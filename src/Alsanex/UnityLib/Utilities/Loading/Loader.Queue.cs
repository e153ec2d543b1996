namespace Alsanex.UnityLib.Utilities.Loading {

    public partial class Loader {

        /// <summary>
        /// Queues a pre-made item behind the GetAsset downloads; the caller has attached its own
        /// handlers.
        /// </summary>
        private void PrivateAddAssetBundle(LoadingAssetVO aItem) {
            _AssetLoadQueue.Enqueue(aItem);
        }
    }
}
