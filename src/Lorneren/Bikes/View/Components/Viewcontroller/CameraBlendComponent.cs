/*
 * Cross-fades from one camera to another. The destination camera renders into a temporary render
 * texture, which a TextureOverlayComponent on the source camera draws over its image with rising
 * alpha. Update advances the blend each frame and calls StopBlend once it passes the duration.
 * StopBlend deactivates the source, hands its target texture to the destination and releases the
 * temporary texture. Reversing a blend midway resumes from the complement of the current blend
 * instead of restarting at zero.
 */
using UnityEngine;

namespace Lorneren.Bikes.View.Components.ViewController
{
    public class CameraBlendComponent : MonoBehaviour
    {
        private Camera _FromCamera;

        private Camera _ToCamera;

        private RenderTexture _RenderTexture;

        private TextureOverlayComponent _TextureOverlayComponent;

        private float _Fraction;

        private float _Duration;

        private float _StartBlend;

        private float _CurrentBlend;

        /// <summary>
        /// Source camera of the running blend; null once StopBlend has run.
        /// </summary>
        public Camera ActiveCamera
        {
            get
            {
                return this._FromCamera;
            }
        }

        public void StartBlend(Camera aFrom, Camera aTo, float aDuration)
        {
            if (aFrom == this._FromCamera && aTo == this._ToCamera)
            {
                return;
            }
            // A blend from A to B at 0.3, reversed with StartBlend(B, A), starts at 0.7; any other
            // pair starts at 0. This must be computed before StopBlend clears the cameras.
            this._StartBlend = ((aFrom == this._ToCamera && aTo == this._FromCamera) ? (1f - this._CurrentBlend) : 0f);
            this.StopBlend();
            this._FromCamera = aFrom;
            this._ToCamera = aTo;
            this._Fraction = 0f;
            this._CurrentBlend = this._StartBlend;
            this._Duration = aDuration;
            this._TextureOverlayComponent = this._FromCamera.gameObject.GetComponent<TextureOverlayComponent>();
            if (this._TextureOverlayComponent == null)
            {
                this._TextureOverlayComponent = this._FromCamera.gameObject.AddComponent<TextureOverlayComponent>();
            }
            this._TextureOverlayComponent.Color = new Color(1f, 1f, 1f, Mathf.Clamp01(this._CurrentBlend));
            // The temporary texture matches the source camera's pixel size and has a 24-bit depth
            // buffer.
            this._TextureOverlayComponent.Texture = (this._ToCamera.targetTexture = (this._RenderTexture = RenderTexture.GetTemporary(this._FromCamera.pixelWidth, this._FromCamera.pixelHeight, 24) as RenderTexture));
            float theSourceDepth = this._ToCamera.depth;
            float theDestDepth = this._FromCamera.depth;
            // Makes the destination render before the source so the overlay shows its current
            // frame. A higher destination depth is swapped with the source's, and an equal one is
            // lowered by one.
            if (theSourceDepth >= theDestDepth)
            {
                if (theSourceDepth > theDestDepth)
                {
                    this._FromCamera.depth = theSourceDepth;
                    this._ToCamera.depth = theDestDepth;
                }
                else
                {
                    this._ToCamera.depth = theDestDepth - 1f;
                }
            }
            this._ToCamera.gameObject.SetActive(true);
            this._FromCamera.gameObject.SetActive(true);
        }

        public void StopBlend()
        {
            RenderTexture theCameraTargetTexture = null;
            if (this._FromCamera != null)
            {
                theCameraTargetTexture = this._FromCamera.targetTexture;
                this._FromCamera.gameObject.SetActive(false);
                this._FromCamera = null;
            }
            if (this._ToCamera != null)
            {
                // The destination takes over the source's original target, so if the source drew
                // to the screen, the destination now does too.
                this._ToCamera.targetTexture = theCameraTargetTexture;
                this._ToCamera = null;
            }
            if (this._TextureOverlayComponent != null)
            {
                this._TextureOverlayComponent.Texture = null;
                this._TextureOverlayComponent = null;
            }
            if (this._RenderTexture != null)
            {
                RenderTexture.ReleaseTemporary(this._RenderTexture);
                this._RenderTexture = null;
            }
        }

        private void Update()
        {
            if (this._TextureOverlayComponent == null)
            {
                return;
            }
            // With a 0.5 s duration at 0.02 s per frame, the fraction grows by 0.04 per frame and
            // the blend ends after about 25 frames.
            this._Fraction += Time.deltaTime / this._Duration;
            this._CurrentBlend = Mathf.Lerp(this._StartBlend, 1f, this._Fraction);
            this._TextureOverlayComponent.Color = new Color(1f, 1f, 1f, Mathf.SmoothStep(0f, 1f, this._CurrentBlend));
            if (this._Fraction > 1f)
            {
                this.StopBlend();
            }
        }
    }
}
