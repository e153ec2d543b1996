/*
 * Draws its texture over the whole viewport after its camera renders, tinted by Color, through a
 * material built from Shader or else from the shader named "AlphaBlend". Texture and Color go
 * straight to an existing material, while setting Shader rebuilds it. Before Start, values are
 * only stored and are applied when Start builds the material. CameraBlendComponent uses this
 * component, setting the texture and raising the alpha of Color.
 */
using System;
using UnityEngine;

namespace Lorneren.Bikes.View.Components.ViewController
{
    public class TextureOverlayComponent : MonoBehaviour
    {
        private Texture _Texture;

        private Color _Color = Color.white;

        private Shader _Shader;

        private Material _Material;

        public Texture Texture
        {
            get
            {
                return this._Texture;
            }
            set
            {
                if (this._Texture != value)
                {
                    this._Texture = value;
                    if (this._Material != null)
                    {
                        this._Material.mainTexture = this._Texture;
                    }
                }
            }
        }

        public Color Color
        {
            get
            {
                return this._Color;
            }
            set
            {
                this._Color = value;
                if (this._Material != null)
                {
                    this._Material.color = this._Color;
                }
            }
        }

        public Shader Shader
        {
            get
            {
                return this._Shader;
            }
            set
            {
                this._Shader = value;
                this.UpdateMaterial();
            }
        }

        private void Start()
        {
            this.UpdateMaterial();
        }

        private void OnPostRender()
        {
            // Nothing is drawn unless there is both a texture and a material.
            if (this.Texture != null && this._Material != null)
            {
                this._Material.SetPass(0);
                GL.PushMatrix();
                // Orthographic 0..1 coordinates let the four corners cover the viewport, with
                // texture coordinates matching each corner. Pushing and popping restores the
                // matrices for later drawing.
                GL.LoadOrtho();
                GL.Begin(7);
                GL.TexCoord2(0f, 1f);
                GL.Vertex3(0f, 1f, 0.1f);
                GL.TexCoord2(1f, 1f);
                GL.Vertex3(1f, 1f, 0.1f);
                GL.TexCoord2(1f, 0f);
                GL.Vertex3(1f, 0f, 0.1f);
                GL.TexCoord2(0f, 0f);
                GL.Vertex3(0f, 0f, 0.1f);
                GL.End();
                GL.PopMatrix();
            }
        }

        private void OnDestroy()
        {
            if (this._Material != null) UnityEngine.Object.Destroy(this._Material);
        }

        private void UpdateMaterial()
        {
            // Without any shader, the material is destroyed and OnPostRender draws nothing.
            Shader theShader = this.Shader ?? Shader.Find("AlphaBlend");
            if (theShader == null)
            {
                if (this._Material != null)
                {
                    UnityEngine.Object.Destroy(this._Material);
                    this._Material = null;
                }
                Debug.LogWarning("No shader available.");
                return;
            }
            if (this._Material == null)
            {
                this._Material = new Material(theShader);
                // HideAndDontSave keeps the material out of the scene and from being unloaded
                // automatically, which is why OnDestroy destroys it explicitly.
                this._Material.hideFlags = HideFlags.HideAndDontSave;
            }
            else
            {
                this._Material.shader = theShader;
            }
            this._Material.mainTexture = this.Texture;
            this._Material.color = this.Color;
        }
    }
}
