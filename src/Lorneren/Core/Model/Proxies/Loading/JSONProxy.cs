/*
 * Loads JSON documents as Hashtables backed by a local file cache. GetJSON serves a stored copy
 * younger than CachedFilesExpireTime hours; otherwise it downloads through Loader, stores the raw
 * text and resolves the parsed table. When download or parsing fails, it falls back to
 * GetCachedJSON and then to a bundled resource. Cache file names come from ConvertToCachedName
 * applied to the request path. OnRegister creates the cache folder and picks up staging, which
 * adds a cache-busting query and expires stored copies at once.
 */
using System.Collections;
using System;
using System.IO;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using Alsanex.UnityLib.Utilities.Parsers;
using Alsanex.UnityLib.Utilities.Loading;
using Alsanex.UnityLib.Utilities.Logging;
using Lorneren.Core.Configuration;
using RSG;

namespace Lorneren.Core.Model.Proxies.Loading
{
    public class JSONProxy : Proxy
    {
        public new const string NAME = "JSONProxy";
        /// <summary>
        /// Hours a cached file stays fresh for HasCachedData; staging sets it to 0.
        /// </summary>
        protected const int CACHE_EXPIRE_TIME = 1;

        protected bool isStaging;
        protected int CachedFilesExpireTime = CACHE_EXPIRE_TIME;

        protected bool logEvents = true;

        public JSONProxy() : base(NAME)
        {
        }

        public override void OnRegister()
        {
            base.OnRegister();
            CheckAndCreatePaths();

            // With expiry at 0 hours, any file written before the current moment counts as
            // expired, so each GetJSON downloads again.
            if (Config.IsStaging)
            {
                isStaging = true;
                CachedFilesExpireTime = 0;
            }
        }


        public void SetCachedFilesExpireTime(int aTime)
        {
            CachedFilesExpireTime = aTime;
        }

        public void SetEventLogging(bool aEnabled)
        {
            logEvents = aEnabled;
            // Each call with true subscribes one more handler; false does not unsubscribe, but
            // LogEvent then sends nothing.
            if (logEvents)
            {
                Loader.GetLoaderInstance().OnLog += new LogHandler(OnLoaderLog);
            }
        }
        

        /// <summary>
        /// On any failure it hands back GetCachedJSON, which ignores expiry and may end in the
        /// bundled resource; with neither, the promise rejects.
        /// </summary>
        public IPromise<Hashtable> GetJSON(string filePath, bool cache = true, string aFileId = null)
        {
            return new Promise<Hashtable>(
            (resolve, reject) =>
            {
                string url = filePath;

                // Relative paths are resolved against the static data root; any string containing
                // http anywhere counts as a full URL.
                if (url.IndexOf("http") == -1)
                    url = Path.Combine(Config.GetDefaultDataPath(), filePath);

                if (isStaging)
                {
                    // Ticks make each staging request URL unique; the cache is keyed on filePath,
                    // so the query never reaches the cache name.
                    url += (url.IndexOf("?") == -1 ? "?" : "&") + "t=" + DateTime.Now.Ticks;
                }

                Debug.Log("JSONProxy::GetJSON: " + url);

                // This is a fresh-only check: a copy older than CachedFilesExpireTime is
                // downloaded again, though GetCachedJSON can still use it after a failure.
                if (HasCachedData(filePath, true))
                {
                    resolve(GetCachedJSON(filePath));
                }
                else
                {
                    if (logEvents)
                    {
                        // Loader.GetLog also takes the file id. This branch additionally sends
                        // dataError or loaderError events; otherwise it parses, caches and falls
                        // back like the Loader.Get branch.
                        Loader.GetLog(url, aFileId).Then(str =>
                        {
                            // A line break followed by a space is collapsed to one space before
                            // parsing.
                            str = str.Replace("\r\n ", " ");
                            // A top-level JSON array makes this cast throw, which lands in the
                            // Catch below and falls back the same way.
                            Hashtable rootHash = (Hashtable) MiniJSON.jsonDecode(str, false);

                            if (rootHash != null)
                            {
                                // Only text that parses to an object is stored, so a failed
                                // response never overwrites a good cached copy.
                                if (cache) StoreCachedFile(filePath, str);
                                resolve(rootHash);
                            }
                            else
                            {
                                LogEvent(aFileId, "dataError", string.IsNullOrEmpty(str) ? "No content" : str);
                                resolve(GetCachedJSON(filePath));
                            }

                        }).Catch(e =>
                        {
                            Debug.LogError("JSONProxy::GetJSON: error loading JSON: " + url + " error: " + e.Message);
                            LogEvent(aFileId, "loaderError", e.Message);
                            resolve(GetCachedJSON(filePath));
                        // With no stored copy the fallback throws; the caller's Catch then gets it.
                        }).Catch(reject);
                    }
                    else
                    {
                        Loader.Get(url).Then(str =>
                        {
                            str = str.Replace("\r\n ", " ");
                            Hashtable rootHash = (Hashtable) MiniJSON.jsonDecode(str, false);
                            if (rootHash != null)
                            {
                                if (cache) StoreCachedFile(filePath, str);
                                resolve(rootHash);
                            }
                            else
                            {
                                resolve(GetCachedJSON(filePath));
                            }
                        }).Catch(e =>
                        {
                            Debug.LogError("JSONProxy::GetJSON: error loading JSON: " + url + " error: " + e.Message);
                            resolve(GetCachedJSON(filePath));
                        }).Catch(reject);
                    }
                }
            });
        }

        protected void OnLoaderLog(string aFileId, string aType, string aMessage)
        {
            LogEvent(aFileId, aType, aMessage);
        }

        public Hashtable GetCachedJSON(string filePath)
        {
            DebugLogger.Log("GetCachedJSON: " + filePath);
            // The stored copy is used at any age; the bundled TextAsset is loaded only when no
            // stored copy exists.
            string str = GetCachedData(filePath);
            Hashtable rootHash = null;

            if (str != null)
            {
                rootHash = (Hashtable) MiniJSON.jsonDecode(str, false);
            }
            else
            {
                // The path up to .json, in any case, names a resource under
                // Config.GetResourcePath; for example, "ranges/index.JSON" maps to
                // "Data/4.6/ranges/index" for API version 4.6.
                var i = filePath.ToLower().IndexOf(".json");
                filePath = filePath.Substring(0, i);
                rootHash = (Hashtable) MiniJSON.jsonDecode(((TextAsset) Resources.Load(Path.Combine(Config.GetResourcePath(), filePath))).text, false);
            }

            return rootHash;
        }

        /// <summary>
        /// Converts an url to a valid cached name
        /// e.g. 
        /// https://static-assets.example/mc-app-assets/dist/Data/4.6/kf3k7/ind_GB/index.JSON
        /// to
        /// static-assets.example_mc-app-assets_dist_Data_4.6_kf3k7_ind_GB.JSON
        /// </summary>
        protected string ConvertToCachedName(string url)
        {
            // For a relative path like "Data/4.6/x/index.JSON", the cut at /index.JSON and the
            // join give "Data_4.6_x", and ".JSON" is then appended.
            int protocolIndex = url.IndexOf("//");
            
            if (protocolIndex == -1)
            {
                protocolIndex = 0;
            }
            else
            {
                protocolIndex += 2;
            }

            url = url.Substring(protocolIndex);
            // Drops an explicit HTTPS port, so both forms of a URL share one cache file.
            url = url.Replace(":443", "");

            // Cut order: before /index.JSON, else at the last ?, else at the last backslash; with
            // none of these found, nothing is cut.
            int theCutIndex = url.LastIndexOf("/" + Config.DATA_FILE_EXTENTION);

            if (theCutIndex == -1)
            {
                theCutIndex = url.LastIndexOf("?");
            }

            if (theCutIndex == -1)
            {
                theCutIndex = url.LastIndexOf("\\");
            }

            if (theCutIndex != -1)
            {
                url = url.Substring(0, theCutIndex);
            }
            url.Replace('\\', '/');

            url = String.Join("_", url.Split('/'));

            // Names that still contain .json, such as "a/data.json" turning into "a_data.json",
            // keep their own extension.
            if (url.ToLower().IndexOf(".json") == -1)
            {
                url += ".JSON";
            }
            
            return url;
        }

        /// <summary>
        /// Returns null when the file is missing or, with aCheckExpireDate, older than
        /// CachedFilesExpireTime hours; GetCachedJSON calls it without the check.
        /// </summary>
        protected string GetCachedData(string aFileName, bool aCheckExpireDate = false)
        {
            string str = null;
            string path = GetCachedPath(aFileName);

            if (File.Exists(path))
            {
                if (aCheckExpireDate)
                {
                    FileInfo fileInfo = new FileInfo(path);
                    DateTime now = DateTime.UtcNow;

                    // Example: with 1 hour, a file written at 09:30 UTC counts as expired from
                    // 10:30 UTC on.
                    if (fileInfo != null && fileInfo.LastWriteTimeUtc < now.AddHours(-CachedFilesExpireTime))
                    {
                        return null;
                    }
                }
                str = File.ReadAllText(path);
            }
            return str;
        }

        protected void StoreCachedFile(string aFileName, string aData)
        {
            // Overwrites any existing copy and needs the cache folder created in OnRegister.
            if (aData != null)
            {
                File.WriteAllText(GetCachedPath(aFileName), aData);
            }
        }

        protected void CheckAndCreatePaths()
        {
            string path = Config.GetCachedFilesPath();
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
        }

        protected string GetCachedPath(string aFileName)
        {
            return Path.Combine(Config.GetCachedFilesPath(), ConvertToCachedName(aFileName));
        }

        protected bool HasCachedData(string aFileName, bool aCheckExpireDate = false)
        {
            string path = GetCachedPath(aFileName);

            if (File.Exists(path))
            {
                if (aCheckExpireDate)
                {
                    FileInfo fileInfo = new FileInfo(path);
                    DateTime now = DateTime.UtcNow;

                    if (fileInfo != null && fileInfo.LastWriteTimeUtc < now.AddHours(-CachedFilesExpireTime))
                    {
                        Debug.LogWarning("Cache expired for file: " + path + " - date: " +
                                         fileInfo.LastWriteTimeUtc.ToShortDateString() + " : " +
                                         fileInfo.LastWriteTimeUtc.ToShortTimeString());
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        protected void LogEvent(string aFileId, string aType, string aMessage)
        {
            // The event carries the file id passed to GetJSON, which may be null.
            if(!logEvents) { return; }
            
            JSONProxyEvent theEvent = new JSONProxyEvent
            {
                FileId = aFileId,
                Type = aType,
                Message = aMessage
            };
            SendNotification("JSONProxyLogEvent", theEvent);
        }
    }
}
