/*
 * Sets up a camera that clears only depth and carries two video background renderers sharing one
 * video texture: one draws the background and the other writes into a chain of nine lighting
 * render textures. Whenever the lighting renderer updates its target, each texture is blitted from
 * the one before, filling successively halved copies. The chain is built in Start and on later
 * re-enables, and released on disable. While this camera renders, the AR_LIGHTING shader keyword
 * is switched on globally between OnPreCull and OnPostRender.
 */
using System;
using Vuforia;
using UnityEngine;

namespace Lorneren.Bikes.View.Components.ViewController
{
    public class ARCamera : MonoBehaviour
    {
        private VideoBackgroundRenderer _BackgroundTextureRenderer;

        private VideoBackgroundRenderer _LightingTextureRenderer;

        private Camera _Camera;

        private Texture _VideoTexture;

        private RenderTexture[] _LightingTextures;

        private bool _IsStarted;

        /// <summary>
        /// Raised each time a new texture chain is built, including after a disable and re-enable.
        /// </summary>
        public EventHandler LightingTexturesCreated;

        public Camera Camera
        {
            get
            {
                return this._Camera;
            }
        }

        /// <summary>
        /// A new texture is passed to both renderers, which Awake must already have added.
        /// Assigning the same texture does nothing.
        /// </summary>
        public Texture VideoTexture
        {
            get
            {
                return this._VideoTexture;
            }
            set
            {
                if (this._VideoTexture != value)
                {
                    this._VideoTexture = value;
                    this._BackgroundTextureRenderer.Texture = this._VideoTexture;
                    this._LightingTextureRenderer.Texture = this._VideoTexture;
                }
            }
        }

        public RenderTexture[] LightingTextures
        {
            get
            {
                return this._LightingTextures;
            }
        }

        private void Awake()
        {
            this._Camera = base.gameObject.GetComponent<Camera>();
            if (this._Camera == null)
            {
                this._Camera = base.gameObject.AddComponent<Camera>();
            }
            // Clearing only depth keeps whatever earlier cameras drew into the color buffer.
            this._Camera.clearFlags = CameraClearFlags.Depth;
            this._BackgroundTextureRenderer = base.gameObject.AddComponent<VideoBackgroundRenderer>();
            this._LightingTextureRenderer = base.gameObject.AddComponent<VideoBackgroundRenderer>();
            // Only the lighting renderer's updates drive the blit chain.
            this._LightingTextureRenderer.TargetTextureUpdated += new EventHandler(this.HandleLightingTextureUpdated);
        }

        private void Start()
        {
            this._IsStarted = true;
            this.CreateRenderTextures();
        }

        /// <summary>
        /// OnEnable runs before Start on the first activation. The flag leaves that first build to
        /// Start and lets later re-enables rebuild what OnDisable released.
        /// </summary>
        private void OnEnable()
        {
            if (this._IsStarted)
            {
                this.CreateRenderTextures();
            }
        }

        private void OnDisable()
        {
            this.ReleaseRenderTextures();
        }

        private void CreateRenderTextures()
        {
            // Sizes halve from 512: 512, 256, 128, 64, 32, 16, 8, 4, 2. Only the largest gets
            // mipmaps and trilinear filtering; the rest are bilinear.
            if (this._LightingTextures == null)
            {
                this._LightingTextures = new RenderTexture[9];
                for (int i = 0, size = 512; i < 9; i++)
                {
                    RenderTexture rt = this._LightingTextures[i] = new RenderTexture(size, size, 0);
                    rt.name = "AR Lighting Texture " + size;
                    rt.hideFlags = HideFlags.DontSave;
                    if (i == 0)
                    {
                        rt.useMipMap = true;
                        rt.autoGenerateMips = true;
                        rt.filterMode = FilterMode.Trilinear;
                    }
                    else
                    {
                        rt.useMipMap = false;
                        rt.autoGenerateMips = false;
                        rt.filterMode = FilterMode.Bilinear;
                    }
                    rt.wrapMode = TextureWrapMode.Repeat;
                    size /= 2;
                }
                if (this.LightingTexturesCreated != null)
                {
                    this.LightingTexturesCreated(this, EventArgs.Empty);
                }
            }
            // Runs even when the chain already exists, reattaching level 0 as the lighting
            // renderer's target.
            if (this._LightingTextureRenderer != null)
            {
                this._LightingTextureRenderer.TargetTexture = this._LightingTextures[0];
            }
        }

        /// <summary>
        /// Detaches the target first so the renderer stops writing into textures that are about to
        /// be destroyed.
        /// </summary>
        private void ReleaseRenderTextures()
        {
            if (this._LightingTextureRenderer != null)
            {
                this._LightingTextureRenderer.TargetTexture = null;
            }
            if (this._LightingTextures != null)
            {
                for (int i = 0; i < this._LightingTextures.Length; i++)
                {
                    RenderTexture rt = this._LightingTextures[i];
                    if (rt != null)
                    {
                        rt.Release();
                        UnityEngine.Object.Destroy(rt);
                    }
                }
                this._LightingTextures = null;
            }
        }

        private void HandleLightingTextureUpdated(object aSender, EventArgs aEventArgs)
        {
            // Ascending order matters because each level is copied from the level just refreshed,
            // so level 3 reflects this frame's level 2. DiscardContents marks the old contents as
            // unneeded before they are overwritten.
            for (int i = 1; i < this._LightingTextures.Length; i++)
            {
                this._LightingTextures[i].DiscardContents();
                Graphics.Blit(this._LightingTextures[i - 1], this._LightingTextures[i]);
            }
        }

        private void OnPreCull()
        {
            // Enabled just before this camera culls and disabled after it renders, so only this
            // camera's draws see the keyword.
            Shader.EnableKeyword("AR_LIGHTING");
        }

        private void OnPostRender()
        {
            Shader.DisableKeyword("AR_LIGHTING");
        }
    }
}
