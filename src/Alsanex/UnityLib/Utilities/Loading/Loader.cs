/*
 * Loads text, JSON, raw bytes, textures and asset bundles, and returns RSG promises that settle
 * from coroutines running on one Loader component. That component is created on first use on a new
 * GameObject that survives scene loads, and the static entry points route through it. Text,
 * textures and bundles each start their own coroutine at once, so several can run in parallel. Raw
 * byte assets are queued instead: Update starts them one at a time and moves on only when the head
 * reports completion. Failures reject with an exception, and the logging text variant also reports
 * them through OnLog.
 */
using UnityEngine;
using System;
using System.IO;
using System.Net;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using Alsanex.UnityLib.Utilities.Parsers;
using RSG;

namespace Alsanex.UnityLib.Utilities.Loading {

    public partial class Loader:MonoBehaviour {

        /// <summary>
        /// Byte-asset loads in request order; only the head is ever started, and Update removes it
        /// once it is complete.
        /// </summary>
        private Queue<LoadingAssetVO> _AssetLoadQueue;
        public LogHandler OnLog;
        static Loader( ) {}
        #region Singleton stuff

        private static Loader _Instance;

        /// <summary>
        /// Unity's overloaded null check also treats a destroyed instance as null, so a fresh
        /// helper object is created in that case.
        /// </summary>
        private static Loader GetInstance() {
            if(_Instance==null) {
                var go=new GameObject("Load_Helper");
                GameObject.DontDestroyOnLoad(go);
                _Instance=go.AddComponent<Loader>();
            }
            return _Instance;
        }

        #endregion

        public static Loader GetLoaderInstance() {
            return GetInstance();
        }

        public static IPromise<string> Get(string url) {
            return GetInstance().PrivateGet(url);
        }
        public static IPromise<string> GetLog(string url,string fileId) {
            return GetInstance().PrivateGetLogger(url,fileId);
        }

        public static IPromise<Hashtable> GetJSON(string url,bool cache=true) {
            return GetInstance().PrivateGetJSON(url);
        }

        public static IPromise<byte[]> GetAsset(string assetPath, Action<float> progressHandler=null) {
            return GetInstance().PrivateGetAsset(assetPath,progressHandler);
        }

        /**
         * Texture
         */

        public static IPromise<Texture> GetTexture(string texturePath, Action<float> progressHandler=null) {
            return GetInstance().PrivateGetTexture(texturePath,progressHandler);
        }

        /** 
         * Asset Bundle
         */
        public static void AddAssetBundle(LoadingAssetVO theItem) {
            GetInstance().PrivateAddAssetBundle(theItem);
        }

        public static IPromise<AssetBundle> GetAssetBundle(string fileName, Action<float> progressHandler = null) {
            return GetInstance().PrivateGetAssetBundle(fileName,progressHandler);
        }

        /// <summary>
        /// The queue is created here, so Update and PrivateGetAsset find it as soon as AddComponent
        /// returns.
        /// </summary>
        public Loader() {
            _AssetLoadQueue = new Queue<LoadingAssetVO>();
        }

        public void Update() {
            if (_AssetLoadQueue.Count > 0) {
                // Peek rather than Dequeue keeps the asset at the head while it loads, which holds
                // back the rest of the queue.
                var theAsset = _AssetLoadQueue.Peek();

                if (!theAsset.IsDownloading) {
                    StartCoroutine(theAsset.StartLoad());
                    // The flag stops later frames from starting the same asset again.
                    theAsset.IsDownloading = true;
                } else {

                    // Starting and dequeuing happen in separate Update calls, so each queued asset
                    // takes at least two frames.
                    if (theAsset.IsComplete) {
                        if (_AssetLoadQueue.Count > 0) {
                            _AssetLoadQueue.Dequeue();
                        }
                    }
                }
            }
        }

        private IPromise<Texture> PrivateGetTexture(string texturePath, Action<float> progressHandler=null) {
            return new Promise<Texture>(
                (resolve, reject) => {
                    // The RSG resolver runs during construction, so the coroutine starts
                    // immediately and settles the promise later.
                    StartCoroutine( LoadTexture(texturePath, resolve, reject,progressHandler) );
                });
        }

        private IPromise<AssetBundle> PrivateGetAssetBundle(string assetBundleFilePath, Action<float> progressHandler=null) {
            return new Promise<AssetBundle>(
                (resolve, reject) => {
                    StartCoroutine( LoadAssetBundle(assetBundleFilePath, resolve, reject,progressHandler) );
                });
        }

        private IPromise<Hashtable> PrivateGetJSON(string url,bool cache=true) {
            return new Promise<Hashtable>(
                (resolve, reject) => {
                    PrivateGet(url).Then(str=>{
                        // A decoded value that is not a Hashtable makes the cast throw; RSG routes
                        // that exception to Catch, which rejects the outer promise.
                        var hash=(Hashtable)MiniJSON.jsonDecode(str);
                        resolve(hash);
                    }).Catch(ex=>reject(ex));
                });
        }

        private IPromise<byte[]> PrivateGetAsset(string assetBundleFilePath, Action<float> progressHandler=null) {
            return new Promise<byte[]>(
                (resolve, reject) => {
                    // Subscribing right after Enqueue is enough, because the load is started only
                    // by a later Update call.
                    var asset=new LoadingAssetVO(assetBundleFilePath);
                    _AssetLoadQueue.Enqueue(asset);
                    asset.OnComplete+=(data)=>{
                        // The "as" cast yields null if the asset completes with data that is not a
                        // byte array.
                        resolve(data as byte[]);
                    };
                    asset.OnError+=(exception)=>{
                        reject(exception);
                    };
                    asset.OnProgressUpdate+=(progress)=>{
                        if(progressHandler!=null) progressHandler(progress);
                    };
                });
        }

        private IPromise<string> PrivateGet(string url) {
            return new Promise<string>(
                (resolve, reject) => {
                    StartCoroutine( LoadText(url, resolve, reject) );
                });
        }
        private IPromise<string> PrivateGetLogger(string url,string fileId) {
            return new Promise<string>(
                (resolve, reject) => {
                    StartCoroutine( LoadTextLogger(url, resolve, reject,fileId) );
                });
        }

        /// <summary>
        /// Loads a texture from the given path.
        /// </summary>
        private IEnumerator LoadTexture(string texturePath, Action<Texture> resolve, Action<Exception> reject, Action<float> progressHandler=null) {

            // The using block disposes the request when the coroutine ends, after resolve or
            // reject has run.
            using(UnityWebRequest www=UnityWebRequestTexture.GetTexture(texturePath)) {
            
                // Kept in a local so its texture can be polled after the request has finished.
                var downloadHandler = new DownloadHandlerTexture();
                www.downloadHandler=downloadHandler;
                
                // Not yielded on; the loop below polls isDone each frame so that progress can be
                // reported.
                www.SendWebRequest();

                while (!www.isDone) {
                    if(progressHandler!=null) progressHandler(www.downloadProgress);
                    yield return null;
                }

                // Only network errors reject with NetworkFailureException; HTTP failures fall
                // through to the response-code check.
                if (www.isNetworkError) {
                    reject(new NetworkFailureException());


                } else {
                    if(progressHandler!=null) progressHandler(1);
                    
                    if (www.responseCode==200) {
                    
                        /* Here we sit waiting until the texture has been loaded properly into memory.
                         * This seems to be a problem with Unity occassionally thinking textures are loaded
                         * into memory when they really are not. 
                         */

                        int attempts = 0;
                
                        // Waits up to 100 end-of-frame checks: attempts goes from 0 to 99 while
                        // waiting, the 101st check sees 100 and stops, and a still-null texture
                        // then rejects.
                        while (downloadHandler.texture == null && attempts++ < 100) {
                            yield return new WaitForEndOfFrame();
                        }

                        if (downloadHandler.texture) {
                            resolve(downloadHandler.texture);

                        } else {
                            reject(new RequestFailureException(texturePath));
                        }

                    } else {
                        reject(new RequestFailureException(texturePath));
                    }
                }
            }
        }

        /// <summary>
        /// Loads an asset bundle from file.
        /// </summary>
        private IEnumerator LoadAssetBundle(string url, Action<AssetBundle> resolve, Action<Exception> reject, Action<float> progressHandler=null) {
            
            // Loads from the local file system, so the argument must be a file path rather than a
            // web URL.
            AssetBundleCreateRequest bundleLoadRequest = AssetBundle.LoadFromFileAsync(url);


            while (!bundleLoadRequest.isDone) {
                if(progressHandler!=null) progressHandler(bundleLoadRequest.progress);
                yield return null;
            }

            AssetBundle theBundle=bundleLoadRequest.assetBundle;

            // A null bundle after completion means the load failed, and the promise rejects with
            // the path.
            if(theBundle!=null) {
                resolve(theBundle);
            } else {
                reject(new ApplicationException("could load assetbundle :" + url));
            }
        }

        private IEnumerator LoadAsset(string url, Action<byte[]> resolve, Action<Exception> reject, Action<float> progressHandler=null) {
            
            UnityWebRequest _CurrentRequest = UnityWebRequest.Get(url);
            _CurrentRequest.SendWebRequest();

            while (!_CurrentRequest.isDone) {
                if(progressHandler!=null) progressHandler(_CurrentRequest.downloadProgress);
                yield return null;
            }

            // Only a 404 status rejects here; another HTTP error status still resolves if it
            // returns a body.
            if (_CurrentRequest != null && 
                _CurrentRequest.isDone && 
                _CurrentRequest.downloadHandler != null && _CurrentRequest.responseCode!=404) 
            {
                var data=_CurrentRequest.downloadHandler.data;
                // An empty body counts as a failure even with a success status.
                if(data!=null && data.Length>0) {
                    resolve(data);
                } else {
                    reject( new ApplicationException("Asset request failed! : " + url) );
                }

            } else {
                reject( new ApplicationException("Asset request failed! : " + url) );
            }
        }

        private IEnumerator LoadText(string url, Action<string> resolve, Action<Exception> reject) {
            
            UnityWebRequest _CurrentRequest = UnityWebRequest.Get(url.Trim());

            // Timeout is in seconds; after 60 the request is aborted and ends in the reject
            // branch.
            _CurrentRequest.timeout=60;

            // Yielding the send operation resumes the coroutine once the request is done, so no
            // polling loop runs and no progress is reported.
            yield return _CurrentRequest.SendWebRequest();

            // Network errors and HTTP error statuses are treated as failure and reject.
            if (_CurrentRequest != null && 
                _CurrentRequest.isDone && 
                _CurrentRequest.downloadHandler != null && _CurrentRequest.responseCode!=404 &&
                !_CurrentRequest.isNetworkError && !_CurrentRequest.isHttpError) 
            {

                // These diagnostics are logged for every successful text load.
                Debug.Log("# url: "+_CurrentRequest.url);
                Debug.Log("# downloadedBytes: "+_CurrentRequest.downloadedBytes);

                if(!string.IsNullOrEmpty(_CurrentRequest.error)) {
                    Debug.Log("# error: "+_CurrentRequest.error);
                }
                Debug.Log("# responseCode: "+_CurrentRequest.responseCode);

                var data=_CurrentRequest.downloadHandler.text;
                resolve(data);

            } else {
                reject( new ApplicationException("Asset request failed! : " + url) );
            }
        }

        private IEnumerator LoadTextLogger(string url, Action<string> resolve, Action<Exception> reject,string fileId) {
            
            UnityWebRequest _CurrentRequest = UnityWebRequest.Get(url.Trim());

            _CurrentRequest.timeout=60;

            yield return _CurrentRequest.SendWebRequest();

            // Unlike LoadText, network errors are not tested directly; requiring downloadedBytes
            // above zero also rejects an empty body.
            if (_CurrentRequest != null && 
                _CurrentRequest.isDone && 
                _CurrentRequest.downloadHandler != null && 
                _CurrentRequest.responseCode!=404 &&
                !_CurrentRequest.isHttpError &&
                _CurrentRequest.downloadedBytes>0
            ) 
            {

                var data=_CurrentRequest.downloadHandler.text;
                resolve(data);

            } else {
     
                // Summary sent to OnLog; for example, a finished 404 with an error message gives
                // "done: 1 error: <message> response: 404".
                string txt="unknown";
                if(_CurrentRequest!=null) {
                    txt="done: "+(_CurrentRequest.isDone?"1":"0");
                    txt+=" error: "+(string.IsNullOrEmpty(_CurrentRequest.error)?"unknown":_CurrentRequest.error);
                    txt+=" response: "+_CurrentRequest.responseCode;
                }

                // OnLog gets the file id and the level "error" before the promise rejects, so
                // listeners see the log first.
                if(OnLog!=null) {
                    OnLog(fileId,"error",txt);
                }
                // The rejection carries only the URL; the status details go only to OnLog.
                reject(new ApplicationException("Url: "+url));
            }
        }

        private bool CheckUrlExists(string url) {
            
            try {

                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                // HEAD asks for the status line and headers without downloading the body.
                request.Method = "HEAD";
                // GetResponse blocks the calling thread until the server answers, and throws a
                // WebException for error statuses, which the catch turns into false.
                HttpWebResponse response = request.GetResponse() as HttpWebResponse;
                // Closing releases the connection; StatusCode is read before closing.
                bool exists = response.StatusCode==HttpStatusCode.OK;
                response.Close();

                return exists;
                
            } catch {
                // Any failure counts as not existing, including a non-HTTP URL, where the cast
                // gives null and the next line throws.
                return false;
            }
            
        }

    }
}
