/*
 * Copies a video texture into TargetTexture every frame after updates and notifies listeners
 * through TargetTextureUpdated. LateUpdate blits InputTexture to TargetTexture only when both a
 * material and a target exist. UpdateMaterial builds the material whenever Shader or Texture is
 * assigned, falls back to the ARBackground shader and takes its main texture from the Vuforia
 * camera's target texture. Setting Texture also sets InputTexture when the value is a
 * RenderTexture. Helper methods compute an orientation rotation with an aspect-fit scale, and a
 * quad whose UVs are trimmed to the image inside a padded texture.
 */
using System;
using UnityEngine;
using Vuforia;

namespace Lorneren.Bikes.View.Components.ViewController {
    public class VideoBackgroundRenderer : MonoBehaviour {
        public bool FlipHorizontally { get; set; }

        private Material _Material;
        private Mesh     _Mesh;

        private Shader _Shader;

        public Shader Shader {
            get { return _Shader; }
            set
            {
                _Shader = value;
                UpdateMaterial();
            }
        }

        private Texture _Texture;
        public Texture Texture {
            get { return _Texture; }
            set
            {
                _Texture    = value;
                // InputTexture becomes null when the value is not a RenderTexture, because `as`
                // yields null.
                InputTexture = value as RenderTexture;
                UpdateMaterial();
            }
        }

        private VuforiaRenderer.VideoTextureInfo _TextureInfo;
        private Matrix4x4                        _Transform;

        private ScreenOrientation _ScreenOrientation;
        private int               _ScreenWidth;
        private int               _ScreenHeight;
        private Camera            _Camera;
        private int TargetWidth {
            // Without a TargetTexture, the screen size is used instead.
            get { return TargetTexture != null ? TargetTexture.width : Screen.width; }
        }

        private int TargetHeight {
            get { return TargetTexture != null ? TargetTexture.height : Screen.height; }
        }

        public RenderTexture TargetTexture;
        public RenderTexture InputTexture;
        public int           Layer { get; set; }
        public EventHandler  TargetTextureUpdated;

        private void Awake()
        {
            FlipHorizontally = false;

            _Transform = Matrix4x4.identity;
        }

        private void Start()
        {
            _Camera = gameObject.GetComponent<Camera>();
        }

        private void LateUpdate()
        {
            // Nothing is drawn until UpdateMaterial has created a material and a TargetTexture has
            // been set.
            if (_Material != null && TargetTexture != null) {
                DrawToTexture(TargetTexture);

                if (TargetTextureUpdated != null)
                    TargetTextureUpdated(this, EventArgs.Empty);
            }
        }

        private void DrawToTexture(RenderTexture aTargetTexture)
        {
            Graphics.Blit(InputTexture, aTargetTexture);
        }

        private void OnDestroy()
        {
            if (_Material != null) Destroy(_Material);
        }

        private void UpdateMaterial()
        {
            // A null Shader property falls back to Shader.Find by name. If neither yields a
            // shader, any existing material is destroyed and LateUpdate stops drawing.
            var aShader = Shader ?? Shader.Find("ARBackground");
            if (aShader == null) {
                if (_Material != null) {
                    Destroy(_Material);
                    _Material = null;
                }

                Debug.LogWarning("No AR background rendering shader assigned.");
                return;
            }

            if (_Material == null) {
                _Material          = new Material(aShader);
                // HideAndDontSave keeps the material out of the hierarchy and out of scene saves,
                // so OnDestroy releases it explicitly.
                _Material.hideFlags = HideFlags.HideAndDontSave;
            } else {
                _Material.shader = aShader;
            }

            // This requires VuforiaBehaviour.Instance to exist and to carry a Camera component.
            _Material.mainTexture = VuforiaBehaviour.Instance.gameObject.GetComponent<Camera>().targetTexture;
        }

        private void UpdateTransform()
        {
            // Caches the orientation and target size that ShouldFitWidth reads.
            _ScreenOrientation = VuforiaRuntimeUtilities.ScreenOrientation;
            _ScreenWidth       = TargetWidth;
            _ScreenHeight      = TargetHeight;

            var aRotationMat       = Quaternion.identity;
            // Rotation by orientation is 270 degrees for portrait, 180 for landscape right and 90
            // for upside-down portrait. Any other orientation gets no rotation.
            if (_ScreenOrientation == ScreenOrientation.Portrait) {
                aRotationMat = Quaternion.AngleAxis(270, Vector3.forward);
            } else if (_ScreenOrientation == ScreenOrientation.LandscapeRight) {
                aRotationMat = Quaternion.AngleAxis(180, Vector3.forward);
            } else if (_ScreenOrientation == ScreenOrientation.PortraitUpsideDown) {
                aRotationMat = Quaternion.AngleAxis(90, Vector3.forward);
            } else {
                aRotationMat = Quaternion.identity;
            }

            var aScale = Vector3.one;

            // Only runs when the image size is known. One axis is stretched by screen aspect times
            // image aspect. For example, a 1920x1080 landscape screen with a 640x480 image has
            // screen aspect 1.778, at least the video's 1.333, so it fits width and scale.y =
            // 1.778 * 0.75 = 1.333.
            if (_TextureInfo.imageSize.x > 0 && _TextureInfo.imageSize.y > 0) {
                if (ShouldFitWidth()) {
                    if (VuforiaRuntimeUtilities.IsPortraitOrientation) {
                        aScale.x = (((float)_ScreenWidth / (float)_ScreenHeight) * ((float)_TextureInfo.imageSize.x / (float)_TextureInfo.imageSize.y));
                    } else {
                        aScale.y = (((float)_ScreenWidth / (float)_ScreenHeight) * ((float)_TextureInfo.imageSize.y / (float)_TextureInfo.imageSize.x));
                    }
                } else {
                    if (VuforiaRuntimeUtilities.IsPortraitOrientation) {
                        aScale.y = ((float)_ScreenHeight / (float)_ScreenWidth) * ((float)_TextureInfo.imageSize.y / (float)_TextureInfo.imageSize.x);
                    } else {
                        aScale.x = ((float)_ScreenHeight / (float)_ScreenWidth) * ((float)_TextureInfo.imageSize.x / (float)_TextureInfo.imageSize.y);
                    }
                }
            }

            // Stored in _Transform, which Awake initialises to identity.
            _Transform = Matrix4x4.TRS(Vector3.zero, aRotationMat, aScale);
        }

        private void UpdateVideoMesh()
        {
            if (_Mesh == null) {
                _Mesh = new Mesh();

                // The quad spans -1 to 1 in x and y and is built from two triangles.
                _Mesh.vertices = new[] {
                    new Vector3(-1f, +1f, 0f), new Vector3(+1f, +1f, 0f), new Vector3(-1f, -1f, 0f), new Vector3(+1f, -1f, 0f)
                };

                _Mesh.triangles = new[] { 0, 3, 2, 3, 0, 1 };

                _Mesh.normals = new Vector3[_Mesh.vertices.Length];
                _Mesh.RecalculateNormals();

                // The large bounds keep the quad from being culled.
                _Mesh.bounds = new Bounds(Vector3.zero, 1000 * Vector3.one);
            }

            var aMaxU = 1f;
            var aMaxV = 1f;

            // When the image fills only part of a larger texture, U stops half a texel short of
            // the image edge. For example, a 640-wide image in a 1024 texture gives 639.5 / 1024,
            // about 0.6245.
            if (_TextureInfo.imageSize.x != _TextureInfo.textureSize.x) {
                aMaxU = (_TextureInfo.imageSize.x - 0.5f) / _TextureInfo.textureSize.x;
            }

            if (_TextureInfo.imageSize.y != _TextureInfo.textureSize.y) {
                aMaxV = (_TextureInfo.imageSize.y - 0.5f) / _TextureInfo.textureSize.y;
            }

            // Flipping mirrors U, so the left vertices sample U = 1 and the right vertices sample
            // 1 - aMaxU.
            if (FlipHorizontally) {
                _Mesh.uv = new[] {
                           new Vector2(1, 0),
                           new Vector2(1 - aMaxU, 0),
                           new Vector2(1, aMaxV),
                           new Vector2(1 - aMaxU, aMaxV)
                       };
            } else {
                _Mesh.uv = new[] {
                           new Vector2(0, 0),
                           new Vector2(aMaxU, 0),
                           new Vector2(0, aMaxV),
                           new Vector2(aMaxU, aMaxV)
                       };
            }
        }

        private bool ShouldFitWidth()
        {
            // The video aspect is taken as rotated in portrait. The method returns true when the
            // screen is at least as wide, relative to its height, as the video.
            var aScreenAspect = (float)_ScreenWidth / (float)_ScreenHeight;
            float aVideoAspect;

            if (VuforiaRuntimeUtilities.IsPortraitOrientation) {
                aVideoAspect = (float) _TextureInfo.imageSize.y / (float) _TextureInfo.imageSize.x;
            } else {
                aVideoAspect = (float) _TextureInfo.imageSize.x / (float) _TextureInfo.imageSize.y;
            }

            return (aScreenAspect >= aVideoAspect);
        }
    }
}
