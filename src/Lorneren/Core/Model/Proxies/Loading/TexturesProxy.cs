/*
 * Loads remote images as Texture2D, cached on disk in a textures folder under the cache path.
 * GetTexture returns a stored copy younger than CachedFilesExpireTime hours unless forceUpdate is
 * set. Otherwise it downloads through Loader, writes the image back as PNG or JPG and resolves it.
 * When a download fails it uses any stored copy regardless of age, or else a bundled fallback
 * image chosen by TextureType or file name. The cache folder is created in the constructor;
 * staging shortens freshness to six hours and adds a cache-busting query.
 */
using System;
using UnityEngine;
using PureMVC.Patterns;
using Alsanex.UnityLib.Utilities.Loading;
using Lorneren.Core.Configuration;
using Alsanex.UnityLib.Utilities.Logging;
using Lorneren.Bikes.Model.Enums;
using System.IO;
using RSG;

namespace Lorneren.Core.Model.Proxies.Loading
{
    public class TexturesProxy : Proxy
    {
        public new const string NAME = "TexturesProxy";
        protected const int CACHE_EXPIRE_TIME = 24; // hours

        protected bool isStaging;
        protected int CachedFilesExpireTime = CACHE_EXPIRE_TIME;

        public TexturesProxy() : base(NAME)
        {
            CheckAndCreatePaths();
        }

        public override void OnRegister()
        {
            base.OnRegister();

            if (Config.IsStaging)
            {
                isStaging = true;
                CachedFilesExpireTime = 6; // hours
            }
        }

        public void SetCachedFilesExpireTime(int aTime)
        {
            CachedFilesExpireTime = aTime;
        }

        public IPromise<Texture2D> GetTexture(string filePath,
            TextureType aTextureType = TextureType.Other, bool forceUpdate = false, Action<float> progressHandler = null)
        {
            return new Promise<Texture2D>(
            (resolve, reject) =>
            {
                // forceUpdate only skips the cache read; a successful download still overwrites
                // the stored file.
                if (!forceUpdate && IsTextureStored(filePath, true))
                {
                    Texture2D texture = GetStoredTexture(filePath, aTextureType);

                    // GetStoredTexture substitutes a bundled fallback when nothing is stored, so
                    // this rejection needs that resource to be missing too.
                    if (texture)
                    {
                        texture.name = filePath;
                        resolve(texture);
                    }
                    else
                    {
                        reject(new ApplicationException("texture not available : " + filePath));
                    }
                }
                else
                {
                    string url = filePath;

                    if (isStaging)
                    {
                        // Ticks make each staging URL unique; the cache is keyed on filePath, so
                        // the query never reaches the stored name.
                        url += (url.IndexOf("?") == -1 ? "?" : "&") + "t=" + DateTime.Now.Ticks;
                    }

                    Debug.LogWarning("Load texture: " + url);

                    Loader.GetTexture(url, progressHandler).Then(texture =>
                    {
                        // The texture is stored before resolving, so the next call within the
                        // freshness window reads it from disk.
                        StoreTexture(filePath, (texture as Texture2D));

                        texture.name = filePath;

                        resolve((texture as Texture2D));

                    }).Catch(e =>
                    {
                        // Age is not checked here, so an expired copy still comes ahead of the
                        // fallback; texture is null only if the fallback resource is missing as
                        // well.
                        Texture2D texture = GetStoredTexture(filePath, aTextureType);
                        Debug.LogWarning("GetTexture failed: " + e.Message + " - filepath: "+ filePath + " - texture: " + texture);

                        if (texture != null)
                        {
                            resolve(texture);
                        }
                        else
                        {
                            reject(new ApplicationException("texture not available : " + filePath));
                        }
                    });
                }
            });
        }


        private Texture2D GetStoredTexture(string theFileName, TextureType aType, bool aShowFallback = true)
        {
            Texture2D texture = null;
            string filename = GetCachedPath(theFileName);

            if (File.Exists(filename))
            {
                Byte[] bufferData = File.ReadAllBytes(filename);
                // LoadImage replaces the size and contents with the decoded image, so 1024×1024
                // applies only until it runs.
                texture = new Texture2D(1024, 1024, TextureFormat.ARGB32, false);
                texture.LoadImage(bufferData);
            }

            if (aShowFallback && texture == null)
            {
                string fallbackName = "fallback-image";
                switch (aType)
                {
                    case TextureType.Logo:
                    	fallbackName = "default_title";
                        break;
                    case TextureType.Swatch:
                        fallbackName = "fallback-swatch";
                        break;
                    default:
                        // Other types still get the swatch fallback when the name contains
                        // colour_swatches; anything else gets fallback-image from
                        // Resources/Textures.
                        if (!string.IsNullOrEmpty(theFileName) && theFileName.Contains("colour_swatches"))
                        {
                            fallbackName = "fallback-swatch";
                        }
                        break;
                }

                texture = Resources.Load<Texture2D>("Textures/" + fallbackName);

                Debug.LogWarning("Fallback image for " + theFileName + " - " + fallbackName);
            }

            return texture;
        }

        private void StoreTexture(string theFileName, Texture2D texture)
        {
            string filePath = GetCachedPath(theFileName);

            DebugLogger.LogWarning("StoreTexture -> " + filePath);

            byte[] pngData;

            // png anywhere in the name, even in a folder name, selects PNG; the match is
            // case-sensitive, so "a.PNG" is saved as JPG at quality 100.
            if (theFileName.IndexOf("png") != -1)
            {
                pngData = texture.EncodeToPNG();
            }
            else
            {
                pngData = texture.EncodeToJPG(100);
            }

            // Create the directory if it doesn't exist
            var fileInfo = new FileInfo(filePath);
            // Recreates the folder if it was removed after construction.
            fileInfo.Directory.Create();

            File.WriteAllBytes(filePath, pngData);
        }


        protected string ConvertToCachedName(string url)
        {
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
            url = url.Replace(":443", "");

            var qs = url.LastIndexOf("?");

            if (qs == -1)
            {
                qs = url.LastIndexOf("\\");
            }

            if (qs != -1)
            {
                url = url.Substring(0, qs);
            }
            url.Replace('\\', '/');

            url = String.Join("_", url.Split('/'));
            return url.ToLowerInvariant();
        }


        protected void CheckAndCreatePaths()
        {
            // A null name returns the textures folder itself, which is created here.
            string path = GetCachedPath(null);

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        protected bool IsTextureStored(string aFileName, bool aCheckExpireDate = false)
        {
            string path = GetCachedPath(aFileName);

            if (File.Exists(path))
            {
                if (aCheckExpireDate)
                {
                    FileInfo fileInfo = new FileInfo(path);
                    DateTime now = DateTime.UtcNow;

                    // Example: with 24 hours, a file written at 09:00 UTC counts as expired from
                    // 09:00 UTC the next day.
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

        protected string GetCachedPath(string fileName)
        {
            string dataPath = Path.Combine(Config.GetCachedFilesPath(), "textures");
            if (fileName == null)
            {
                return dataPath;
            }
            return Path.Combine(dataPath, ConvertToCachedName(fileName));
        }
    }
}
