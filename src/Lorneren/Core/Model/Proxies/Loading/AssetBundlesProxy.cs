/*
 * Downloads, caches on disk and loads Unity AssetBundles listed in a JSON asset manifest.
 * LoadManifests parses the manifest, keeps entries for the current platform, then loads the entry
 * of type "manifest" to obtain the AssetBundleManifest used for dependency lookups;
 * _LoadedDeferred resolves whether that succeeds or fails. GetAsset and GetAssetBundle wait on
 * that promise, collect the bundle plus its direct dependencies, and either download them into the
 * cache or load them as bundles, reusing stored files when Loaded is set. File sizes are compared
 * against the manifest size with a tolerance of FILE_SIZE_DIFF bytes.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Lorneren.Core.Configuration;
using Lorneren.Core.Model.Enums;
using Lorneren.Core.Model.VO;
using Alsanex.UnityLib.Utilities.Loading;
using PureMVC.Patterns;
using UnityEngine;
using RSG;



namespace Lorneren.Core.Model.Proxies.Loading
{
	public class AssetFileManifestVO
	{
		public string FilePath;
		public string StoredFilePath;
		public string FileURL;
		public string AssetBundleName;
		public string Model;
		public string Hash;
		public string Type;
		public int Version;
		public int LastModDate;
		public int Size;
		public bool Loaded;

		/// <summary>
		/// Size is in bytes; for example, 5,000,000 / 1024 / 1024 is about 4.77, which rounds to "5
		/// MB".
		/// </summary>
		public string SizeStr { get { return Mathf.RoundToInt((Size / 1024f) / 1024f) + " MB";}}
	}
	
	public class AssetBundlesProxy: PureMVC.Patterns.Proxy
	{
		public new const string NAME = "LoadAssetBundlesProxy";

		/// <summary>
		/// True once _LoadedDeferred is resolved, and the Catch in LoadManifests resolves it too,
		/// so this is true even after a failed manifest load.
		/// </summary>
		public bool Loaded                  { get { return _LoadedDeferred.CurState == PromiseState.Resolved; } }
        public List<AssetFileManifestVO> AssetFileManifest      { get {return _AssetFileManifest;} }
		
		private List<AssetFileManifestVO> _AssetFileManifest;

        /// <summary>
        /// Gates every asset request: the Then chains queue until LoadManifests resolves it.
        /// ClearManifests swaps in a fresh promise so that later requests wait for the next load.
        /// </summary>
        private Promise _LoadedDeferred = new Promise();
		private AssetBundleManifest _AssetBundleManifest;
        private AssetBundle _LoadedManifestBundle;
        /// <summary>
        /// Tolerance, in bytes, between the manifest Size and the actual length of a downloaded or
        /// stored file.
        /// </summary>
        private int FILE_SIZE_DIFF = 1024;

		public AssetBundlesProxy() : base (AssetBundlesProxy.NAME)
		{
		}

        public void ClearManifests()
        {
            _AssetFileManifest = null;
            if (_AssetBundleManifest != null) {
                GameObject.DestroyImmediate(_AssetBundleManifest, true);
            }
            if (_LoadedManifestBundle != null) {
                // Unload(true) also destroys objects already loaded from the manifest bundle.
                _LoadedManifestBundle.Unload(true);
            }
            _LoadedManifestBundle = null;
            _AssetBundleManifest = null;
            _LoadedDeferred = new Promise();
        }

        public void LoadManifests(string aManifestPath = null, Dictionary<string,string> aFileDictionary=null)
        {
            string theFilePath = string.IsNullOrEmpty(aManifestPath) ? Config.GetDataPath() + Path.Combine("assets", Config.DATA_FILE_EXTENTION) : aManifestPath;
            AssetFileManifestVO theManifestBundleData = null;

            JSONProxy jsonProxy = Facade.RetrieveProxy("JSONProxy") as JSONProxy;
            jsonProxy.GetJSON(theFilePath, true, "assets").Then<AssetBundle>

			         (data => {
				        // ParseVersionManifest sets _AssetFileManifest to an empty list while it
				        // runs; the returned list replaces it here.
				        _AssetFileManifest = ParseVersionManifest(data, aFileDictionary);
                        var dataResults = GetAssetFilesByType("manifest");
                        // With no entry of type "manifest", indexing throws and control goes to
                        // Catch, which still resolves the gate but leaves _AssetBundleManifest
                        // null.
                        theManifestBundleData = dataResults[0];
                        return LoadAssetBundle(theManifestBundleData);
                    }
			).Then(bundle =>
				{
                    _LoadedManifestBundle = bundle;
                    // If the bundle holds no asset by that name, _AssetBundleManifest keeps its
                    // earlier value (null after ClearManifests), and PrivateGetAssetBundle then
                    // rejects.
                    AssetBundleManifest manifest = bundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
                    if (manifest != null)
                    {
                        _AssetBundleManifest = manifest;
                    }
					_LoadedDeferred.Resolve();
					SendNotification("AssetManifestLoaded");
				}
			)
			// Catch all warnings, multiple catches will not fire (use Done() to chain multiple catches)
			.Catch(e =>{
				Debug.LogWarning("Error caught on manifest load ->  " + e.Message);
				// Resolving here lets waiting requests run and fail with their own errors instead
				// of waiting forever.
				_LoadedDeferred.Resolve();
				SendNotification("AssetManifestLoaded");
			});
        }

		public List<AssetFileManifestVO> GetAssetFiles()
		{
			// Requires a parsed manifest: before that, this is null and the loop throws.
			var theAssetFiles = GetAssetFilesByType("asset");
			
			foreach (var theAsset in theAssetFiles) {
				if (File.Exists(theAsset.StoredFilePath)) {
					FileInfo fi = new FileInfo(theAsset.StoredFilePath);
					// Here the size difference is absolute; for example, Size 10,000 and a
					// 9,500-byte file differ by 500, so the asset counts as loaded.
					theAsset.Loaded = (System.Math.Abs(theAsset.Size - fi.Length) < FILE_SIZE_DIFF);
				} else {
					theAsset.Loaded = false;
				}
			}	
			return theAssetFiles;
		}

		public void GetAsset(string modelName, System.Action completeHandler, System.Action<System.Exception> errorHandler, System.Action<float> progressHandler = null)
        {
            // Downloads and stores the bundle and its dependencies without loading them; an
            // exception from GetDependencies also reaches errorHandler.
            _LoadedDeferred
            .Then(() => PrivateGetAsset(modelName, progressHandler))
            .Then(completeHandler)
            .Catch(errorHandler);
        }

        public void GetAssetBundle(string modelName, System.Action<AssetBundle> completeHandler, System.Action<System.Exception> errorHandler, System.Action<float> progressHandler = null)
        {
            // Callback form of the promise overload below.
            GetAssetBundle(modelName, progressHandler).Then((AssetBundle assetBundle) => { 
				completeHandler(assetBundle);
			}, errorHandler);
        }
		
		public IPromise<AssetBundle> GetAssetBundle(string modelName, System.Action<float> progressHandler = null)
		{
			return new Promise<AssetBundle>((resolve, reject) => {
                _LoadedDeferred
                .Then<AssetBundle>(() => PrivateGetAssetBundle(modelName, progressHandler))
                .Then((AssetBundle assetBundle) => { 
                    resolve(assetBundle);
                }).Catch((System.Exception e) => {
                    reject(e);
                });
			});
        }

		public void RemoveAsset(string modelName)
        {
            var theAssetFile = GetAssetFileByAssetBundleName(modelName);
            if (theAssetFile != null && theAssetFile.Loaded) {
                List<AssetFileManifestVO> theDependencies = new List<AssetFileManifestVO>();
                theDependencies.Add(theAssetFile);
              
                // Without a loaded AssetBundleManifest, only the bundle's own file is deleted.
                foreach (var theName in _AssetBundleManifest != null ? _AssetBundleManifest.GetDirectDependencies(theAssetFile.AssetBundleName) : new string[0]) {
                    var theDependency = GetAssetFileByAssetBundleName(theName);
                    if (theDependency != null) {
                        theDependencies.Add(theDependency);
                    }
                }
                theDependencies.ForEach(dependency => {
                    File.Delete(dependency.StoredFilePath);
                    dependency.Loaded = false;
                });
            }
	    }

		///<summary>
		/// Retrieves an asset.
		///</summary>
		/// <param name="aBundleName">AssetBundle name</param>
		private IPromise PrivateGetAsset(string aBundleName, System.Action<float> progressHandler)
        {
			// GetDependencies throws when the name is not in the manifest; inside the Then chain
			// this becomes a rejection.
			List<AssetFileManifestVO> dependencies =  GetDependencies(aBundleName);
			return FetchAssetBundles(dependencies, progressHandler);
        }

		/// <summary>
		/// Retrieves an asset bundle object.
		/// </summary>
		private IPromise<AssetBundle> PrivateGetAssetBundle(string aBundleName, System.Action<float> progressHandler)
		{
			return new Promise<AssetBundle>((resolve, reject) => {
				if (_AssetBundleManifest == null) {
					// Covers both a failed manifest load and a manifest bundle without an
					// AssetBundleManifest asset.
					reject(new System.ApplicationException("No assets loaded, check wifi connection"));
					return;
				}
				List<AssetFileManifestVO> dependencies =  GetDependencies(aBundleName);
					
				LoadAssetBundles(dependencies, progressHandler).Then((List<AssetBundle> assetBundles) => { 
					// Bundles are added in completion order, so the requested one is found by
					// name. If exactly one bundle loaded and its name differs, that one is used.
					AssetBundle assetBundle = assetBundles.Find(asset => asset.name == aBundleName);
					if (assetBundle == null && assetBundles != null && assetBundles.Count == 1) {
						assetBundle = assetBundles[0];
					}
						
					if (assetBundle != null){
						resolve(assetBundle);
						return;
					} else {
						reject(new System.ApplicationException("Asset bundle not found"));
					}
				})
				.Catch(e => {
					// Uses e?.Message because LoadAssetBundle rejects with null on a size
					// mismatch.
					Debug.LogError(e?.Message);
					reject(e);
				});
			});
        }

		protected IPromise<List<AssetBundle>> LoadAssetBundles(List<AssetFileManifestVO> aDependencies, Action<float> progressHandler)
		{
			// Loads all dependencies at once and resolves when the count reaches the list length;
			// the first failure rejects. GetDependencies always returns at least one entry, so the
			// count can be reached.
			return new Promise<List<AssetBundle>>((resolve, reject) => {
				List<AssetBundle> loaded = new List<AssetBundle>();
				var numDependencies = aDependencies.Count;

				foreach (var d in aDependencies) {
					LoadAssetBundle(d, (progress) => {
						// Completed bundles plus the current one's fraction; for example, with 3
						// dependencies, 1 done and the current at 0.5, (1 + 0.5) / 3 = 0.5.
						var totalProgress = (loaded.Count + progress) / numDependencies;
						
						if (progressHandler != null) {
							progressHandler(totalProgress);
						}
					}).Then((assetBundle) => {
						loaded.Add(assetBundle);
						
						if(progressHandler != null){
							progressHandler((float)loaded.Count / numDependencies);
						}
						
						if (loaded.Count == numDependencies) {
							resolve(loaded);
						}
					})
					.Catch(exception => {
						reject(exception);
					});
				}
			});
		}

		protected IPromise<AssetBundle> LoadAssetBundle(AssetFileManifestVO aItem, Action<float> progressHandler = null)
		{
			return new Promise<AssetBundle>((resolve, reject) => {
				// Asset already stored
				if (aItem.Loaded) {
					FileInfo fi = new FileInfo(aItem.StoredFilePath);
					// Only a stored file that is too short is refused: Size 10,000 with a
					// 8,900-byte file is 1,100 short and fails, while a file exactly 1,024 short
					// or any longer file is loaded.
					if (aItem.Size - fi.Length > FILE_SIZE_DIFF) {
						Debug.LogWarning("File size error: should be: " + aItem.Size + " - is: " + fi.Length);
						// Asks for the model to be removed and shows a network-error panel before
						// rejecting with a null exception.
						SendNotification("RemoveModel", aItem.AssetBundleName);
						SendNotification("RequestNotificationPanel", new NotificationRequestVO() {NotificationType=NotificationType.NetworkError, ResponseHandler = yesNo => {}});
						reject(null);
					}
                    else {
                        Loader.GetAssetBundle(aItem.StoredFilePath).Then(assetBundle => resolve(assetBundle)).Catch(e => reject(e));
                    }
				} else {
					// Needs to be loaded
					Loader.GetAsset(aItem.FileURL, progressHandler).Then(data => {
						// A download exactly 1,024 bytes short fails here, though FetchAssetBundle
						// accepts it. The bundle is written to disk first and then loaded from
						// StoredFilePath.
						if (aItem.Size - data.Length < FILE_SIZE_DIFF) {
							StoreAsset(data, aItem);
							Loader.GetAssetBundle(aItem.StoredFilePath).Then(assetBundle => resolve(assetBundle)).Catch(e => reject(e));
						} else {
							Debug.LogWarning("File size error: should be: " + aItem.Size + " - is: " + data.Length);
                            ReportError();
							reject(null);
						}
                    }).Catch(e => {
                        reject(e);
                        ReportError();
					});
				}
			});
        }

        protected void ReportError()
        {
            // The empty handler ignores the answer given on the panel.
            SendNotification("RequestNotificationPanel", new NotificationRequestVO() {NotificationType = NotificationType.NetworkError, ResponseHandler = yesNo => {}});
        }

		///<summary>
		/// Downloads the files of aDependencies
		///</summary>
		/// <param name="aDependencies">Manifest entries to download</param>
		protected IPromise FetchAssetBundles(List<AssetFileManifestVO> aDependencies, Action<float> progressHandler)
		{
			// Same counting scheme as LoadAssetBundles, but every entry is downloaded again and
			// overwrites its stored copy, even when Loaded is already set.
			return new Promise((resolve, reject) => {
				int loaded = 0;
				var numDependencies = aDependencies.Count;

				foreach (var dependency in aDependencies) {
					FetchAssetBundle(dependency, (progress) => {
						var totalProgress = (loaded + progress) / numDependencies;

						if (progressHandler != null) {
							progressHandler(totalProgress);
						}
					}).Then(() => {
						loaded++;

						if (progressHandler != null) {
							progressHandler((float)loaded / numDependencies);
						}

						if (loaded == numDependencies) {
							resolve();
						}
					}).Catch(exception => {
						reject(exception);
					});
				}
			});
		}

        private IPromise FetchAssetBundle(AssetFileManifestVO aItem, Action<float> progressHandler=null)
        {
            return new Promise((resolve, reject) => {
                Loader.GetAsset(aItem.FileURL, progressHandler).Then(data => {
                    // Accepts shortfalls up to and including 1,024 bytes; longer data always
                    // passes.
                    if (aItem.Size - data.Length > FILE_SIZE_DIFF) {
                        Debug.LogWarning("File size error: should be: " + aItem.Size + " - is: " + data.Length);
                        ReportError();
                        reject(null);
					} else {
						StoreAsset(data, aItem);
						resolve();
                    }
                }).Catch(e => {
                    reject(e);
                    SendNotification("RequestNotificationPanel", new NotificationRequestVO() {NotificationType = NotificationType.NetworkError, ResponseHandler = yesNo => {}});
                });
            });
        }

		/// <summary>
		/// Assemble all the bundles that may be required to load the desired bundle, with its direct dependency bundles.
		/// </summary>
		/// <returns>The bundles.</returns>
		/// <param name="aBundleName">A bundle name.</param>
		private List<AssetFileManifestVO> GetDependencies(string aBundleName)
		{
			// Throws when the name is absent or no manifest has been parsed.
			var theAssetFile = GetAssetFileByAssetBundleName(aBundleName);
            if (theAssetFile == null) {
                throw new System.ApplicationException("Asset File Manifest not loaded for bundle " + aBundleName);
            }
            List<AssetFileManifestVO> theAssetList = new List<AssetFileManifestVO>();
            theAssetList.Add(theAssetFile);

			// Only direct dependencies are followed; names missing from the platform-filtered list
			// are skipped. A null _AssetBundleManifest throws here, which reaches the caller's
			// error handler through the promise chain.
			foreach (var theName in _AssetBundleManifest.GetDirectDependencies(theAssetFile.AssetBundleName)) {
				var theDependency = GetAssetFileByAssetBundleName(theName);
				if (theDependency != null) {
	                theAssetList.Add(theDependency);
                }
			}

            return theAssetList;
		}

		/// <summary>
		/// Returns null before a manifest is parsed, and an empty list when no entry has the type.
		/// </summary>
		protected List<AssetFileManifestVO> GetAssetFilesByType(string aType)
		{
			if (_AssetFileManifest != null) {
				return _AssetFileManifest.FindAll(delegate(AssetFileManifestVO asset) {
						return asset.Type == aType;
				});
			}
			return null;
		}
		
		public AssetFileManifestVO GetAssetFileByAssetBundleName(string aBundleName)
		{
			if (_AssetFileManifest != null) {
				return _AssetFileManifest.Find(delegate(AssetFileManifestVO asset) {
						return asset.AssetBundleName == aBundleName;
				});
			}
			return null;
		}
		
		/// <summary>
		/// Derives the cache path and stores it on the entry as a side effect. For example,
		/// FilePath "/a/b" becomes the directory "a_b" under the cached assets path, with the file
		/// named by Hash, so a new hash writes a new file in the same directory. An empty FilePath
		/// makes Substring throw.
		/// </summary>
		protected bool IsAssetStored(AssetFileManifestVO theAsset)
		{
			var theSeparator = "/";
			var theFilePath = theAsset.FilePath;
			if (theFilePath.Substring(0,1) == theSeparator) {
				theFilePath = theFilePath.Substring(1);
			}
			var theFilePath2 = theFilePath.Replace(theSeparator, "_");

			var theStorePath = Config.GetCachedAssetsPath();
			theFilePath2 = theStorePath + theFilePath2 + Path.DirectorySeparatorChar;
			theFilePath2 += theAsset.Hash;

			theAsset.StoredFilePath = theFilePath2;
			return File.Exists(theFilePath2);
		}

		/// <summary>
		/// Empties the entry's cache directory, including files from older hashes, and keeps the
		/// directory itself. ParseVersionManifest calls it for entries that are not stored yet.
		/// </summary>
		private void ClearAsset(AssetFileManifestVO theAsset)
        {
			var theSeparator = "/";
			var theFilePath = theAsset.FilePath;
			if (theFilePath.Substring(0,1) == theSeparator) {
				theFilePath = theFilePath.Substring(1);
			} 
			var theFilePath2 = theFilePath.Replace(theSeparator, "_");
			
			var theStorePath = Config.GetCachedAssetsPath();
			theFilePath2 = theStorePath + theFilePath2 + Path.DirectorySeparatorChar;
			
			if (!IsInsideFolder(theFilePath2, theStorePath)) {
				return;
			}
			
			if (Directory.Exists(theFilePath2)) {
				DirectoryInfo theDir = new DirectoryInfo(theFilePath2);

				foreach (FileInfo file in theDir.GetFiles()) file.Delete();
				foreach (DirectoryInfo subDirectory in theDir.GetDirectories()) subDirectory.Delete(true);
			}
		}

		private static bool IsInsideFolder(string aPath, string aBaseFolder)
		{
			try {
				string theBase = Path.GetFullPath(string.IsNullOrEmpty(aBaseFolder) ? Directory.GetCurrentDirectory() : aBaseFolder);
				string theFull = Path.GetFullPath(aPath);
				// The path must resolve strictly below the base: the base itself is refused, and
				// "base/../x" normalizes outside it. Any GetFullPath error, such as invalid
				// characters, returns false.
				return theFull.StartsWith(theBase, StringComparison.Ordinal) && theFull.Length > theBase.Length;
			} catch (Exception) {
				return false;
			}
		}

		protected void StoreAsset(byte[] theData, AssetFileManifestVO aItemVO)
		{
			// StoredFilePath must already have been set by IsAssetStored; the directory is
			// everything before its last separator.
			var theStoredFile = aItemVO.StoredFilePath;
			int theIndexOfLastPathChar = theStoredFile.LastIndexOf(Path.DirectorySeparatorChar);
			string theStoreDir = theStoredFile.Substring(0, theIndexOfLastPathChar);
			
			if (!Directory.Exists(theStoreDir)) {
				Directory.CreateDirectory(theStoreDir);
			}

			File.WriteAllBytes(aItemVO.StoredFilePath, theData);
			aItemVO.Loaded = true;
		}
		
		protected List<AssetFileManifestVO> ParseVersionManifest(Hashtable theManifestData, Dictionary<string,string> aFileDictionary=null)
		{
			List<AssetFileManifestVO> theManifest = new List<AssetFileManifestVO>();
			
			try {
				if (theManifestData.ContainsKey("assets")) {
					var xList = (ArrayList)theManifestData["assets"];
					_AssetFileManifest = new List<AssetFileManifestVO>();
					var platform = PlatformUtilities.GetPlatformName();
					// Any exception, such as a missing key or a non-Hashtable element, stops
					// parsing, and the entries collected so far are returned. With no "assets"
					// key, the result is empty.
					foreach (Hashtable track in xList) {
						var thePlatform = (string)track["platform"];
						
						// A missing platform field reads as null; when GetPlatformName also
						// returns null, such entries are the only ones kept.
						if (thePlatform != platform) {
							continue;
						}
						
						AssetFileManifestVO aItemVO = new AssetFileManifestVO();
						aItemVO.AssetBundleName = (string)track["bundleName"];
						
						if (track.ContainsKey("model")) {	// for debugging only
							aItemVO.Model = (string)track["model"];
						}
						if(string.IsNullOrEmpty(aItemVO.Model)) {
							aItemVO.Model = aItemVO.AssetBundleName;
						}
						aItemVO.FilePath = (string)track["filePath"];
						aItemVO.Hash = (string)track["hash"];
						aItemVO.Type = (string)track["type"];
						// Convert.ToInt32 accepts any numeric boxing the JSON parser produces,
						// unlike a direct unboxing cast.
						aItemVO.Size =  Convert.ToInt32(track["size"]);
						aItemVO.Version = Convert.ToInt32(track["version"]);

						aItemVO.Loaded = IsAssetStored(aItemVO);
						// Must run after IsAssetStored, which sets StoredFilePath. A path that
						// escapes the cache is skipped before ClearAsset can delete anything.
						if (!IsInsideFolder(aItemVO.StoredFilePath, Config.GetCachedAssetsPath())) {
							Debug.LogWarning("Asset Manifest entry has an invalid file path: " + aItemVO.FilePath);
							continue;
						}
						if (!aItemVO.Loaded) {
							ClearAsset(aItemVO);
						}
						aItemVO.FileURL = Config.GetAssetsPath() + aItemVO.FilePath;
						// A dictionary entry keyed by FilePath overrides the default URL.
						if (aFileDictionary != null && aFileDictionary.ContainsKey(aItemVO.FilePath)) {
							aItemVO.FileURL = aFileDictionary[aItemVO.FilePath];
						}
						theManifest.Add(aItemVO);

					}			
				}
			}
			catch (Exception e)
			{
				Debug.LogWarning("Asset Manifest file corrupt or missing: " + e.Message);
			}
			return theManifest;
		}
	}
}
