using System;
using System.Collections;
using UnityEngine.Networking;

namespace Alsanex.UnityLib.Utilities.Loading
{
    /// <summary>
    /// One bytes download for the Loader queue. It counts as complete once it has finished either
    /// way, so a failed item does not hold the queue.
    /// </summary>
    public class LoadingAssetVO
    {
        public event CompleteHandler OnComplete;
        public event ErrorHandler OnError;
        public event ProgressUpdateHandler OnProgressUpdate;

        public bool IsDownloading { get; set; }
        public bool IsComplete { get; private set; }

        private readonly string _Url;

        public LoadingAssetVO(string aUrl)
        {
            _Url = aUrl;
        }

        /// <summary>
        /// Progress is reported once per frame while the request runs. Only 404 counts as failure;
        /// other responses pass if the body is non-empty.
        /// </summary>
        public IEnumerator StartLoad()
        {
            using (UnityWebRequest theRequest = UnityWebRequest.Get(_Url))
            {
                theRequest.SendWebRequest();

                while (!theRequest.isDone)
                {
                    OnProgressUpdate?.Invoke(theRequest.downloadProgress);
                    yield return null;
                }

                byte[] theData = theRequest.downloadHandler != null && theRequest.responseCode != 404 ? theRequest.downloadHandler.data : null;
                IsComplete = true;

                if (theData != null && theData.Length > 0)
                {
                    OnProgressUpdate?.Invoke(1f);
                    OnComplete?.Invoke(theData);
                }
                else
                {
                    OnError?.Invoke(new ApplicationException("Asset request failed! : " + _Url));
                }
            }
        }
    }
}
