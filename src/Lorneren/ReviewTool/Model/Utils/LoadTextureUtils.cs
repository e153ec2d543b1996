/*
 * Loads a thumbnail texture through the shared TexturesProxy and shows it in a UI Image,
 * optionally scaling it first to the Image's width. LoadImage wraps the proxy's promise in one
 * that always resolves. Resize does the scaling on the GPU by blitting into a RenderTexture and
 * reading the pixels back.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Lorneren.Core.Model.Proxies.Loading;
using RSG;
using Lorneren.Bikes.Model.Enums;

namespace Lorneren.ReviewTool.Model.Utils
{
    public class LoadTextureUtils
    {
        protected static TexturesProxy _Proxy;

        /// <summary>
        /// Looks the proxy up from the facade on first use and caches it. While no proxy named
        /// TexturesProxy is registered, the result stays null and the next call tries again.
        /// </summary>
        public static TexturesProxy GetProxy()
        {
            if (_Proxy == null)
            {
                _Proxy = ApplicationFacade.GetInstance().RetrieveProxy("TexturesProxy") as TexturesProxy;
            }

            return _Proxy;
        }

        public static IPromise LoadImage(string aImageUrl, Image aImage, bool aResizeToImageComponent = true)
        {
            Promise promise = new Promise((resolve, reject) =>
            {
                // The progress callback is left empty, so load progress is ignored.
                GetProxy().GetTexture(aImageUrl, TextureType.Thumbnail, false, (progress) =>
                {
                }).Then((texture) =>
                {
                    if (aImage != null)
                    {
                        // Width is matched exactly and height follows the texture's aspect ratio,
                        // so the result can be taller or shorter than the rect. A 200x100 rect and
                        // a 400x300 texture give ratio 0.5 and a 200x150 texture.
                        if (aResizeToImageComponent)
                        {
                            RectTransform rt = aImage.rectTransform;
                            float width = rt.rect.width;
                            float height = rt.rect.height;

                            // A zero or negative rect size skips resizing, and the texture is used
                            // as loaded.
                            if (width > 0 && height > 0 && texture != null)
                            {
                                float ratio = width / texture.width;
                                int targetX = (int)Math.Round(width);
                                int targetY = (int)Math.Round(ratio * texture.height);

                                texture = Resize(texture, targetX, targetY);
                            }
                        }

                        // The sprite covers the whole texture with a centred pivot.
                        aImage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                    }

                    resolve();
                }).Catch((e) => {
                    Debug.LogWarning("No media loaded for :" + aImageUrl);
                    resolve();
                });
            });

            return promise;
        }

        public static Texture2D Resize(Texture2D texture2D, int targetX, int targetY)
        {
            // Blit stretches the source to fill rt, so the output's aspect ratio is whatever
            // targetX and targetY give.
            RenderTexture rt = new RenderTexture(targetX, targetY, 24);
            RenderTexture.active = rt;
            Graphics.Blit(texture2D, rt);

            Texture2D result = new Texture2D(targetX, targetY);
            // ReadPixels copies from whichever RenderTexture is active, which is why rt is made
            // active before this call. Apply then uploads the copied pixels so the texture can be
            // drawn.
            result.ReadPixels(new Rect(0, 0, targetX, targetY), 0, 0);
            result.Apply();

            // Clears the active target and frees the RenderTexture's GPU memory; the result
            // texture holds its own copy.
            RenderTexture.active = null;
            rt.Release();

            return result;
        }
    }
}
