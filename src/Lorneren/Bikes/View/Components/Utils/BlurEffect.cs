using UnityEngine;

namespace Lorneren.Bikes.View.Components.Utils
{
    /// <summary>
    /// This class implements a blur effect.
    /// 
    /// Caveats: The material that is supposed to be used by this class has an issue when used with
    /// Occlusion culling. This is fixed for Unity 2017.2 but it appears there are still other issues
    /// with the blur effect. See https://issuetracker.unity3d.com/issues/blur-image-effect-distorts-video-texture
    /// </summary>
    public class BlurEffect
    {
        private Material _Material;

        public int Iterations = 3;

        public float Spread = 0.6f;

        public BlurEffect()
        {
            // Without the shader or its support _Material stays null, and DoBlur then leaves the
            // target untouched.
            var theShader = Shader.Find("BlurEffectConeTap");
            if (theShader == null)
            {
                Debug.Log("Could not find blur shader");
            }
            else
            {
                if (!theShader.isSupported)
                {
                    Debug.Log("Blur shader is not supported");
                }
                else
                {
                    _Material = new Material(theShader);
                    // The material is not saved with the scene or unloaded with it, and nothing in
                    // this class destroys it.
                    _Material.hideFlags = HideFlags.HideAndDontSave;
                }
            }
        }

        public void DoBlur(Texture aSource, RenderTexture aTarget)
        {
            if (_Material == null)
            {
                return;
            }

            // The target is fully overwritten, so its old contents can be dropped.
            aTarget.DiscardContents();
            DownSample4x(aSource, aTarget);

            // Same size as the target, so the two textures can be swapped in each pass.
            var theTemporaryRenderTexture = RenderTexture.GetTemporary(aTarget.width, aTarget.height);

            var theRenderTexture1 = aTarget;
            var theRenderTexture2 = theTemporaryRenderTexture;

            // The passes ping-pong between target and temporary texture. With an odd Iterations
            // the last result is left in the temporary texture and is copied to aTarget after
            // the loop.
            for (var theIndex = 0; theIndex < Iterations; theIndex++)
            {
                FourTapCone(theRenderTexture1, theRenderTexture2, theIndex);
                var theTemp = theRenderTexture1;
                theRenderTexture1 = theRenderTexture2;
                theRenderTexture2 = theTemp;
                theRenderTexture2.DiscardContents();
            }

            if (theRenderTexture1 != aTarget)
            {
                Graphics.Blit(theRenderTexture1, aTarget);
            }

            // Note: With Occlusion Culling enabled on the scene, the render texture has to be released
            // in OnPostRender() to avoid strange effects to the result.
            RenderTexture.ReleaseTemporary(theTemporaryRenderTexture);
        }

        private void DownSample4x(Texture aSource, RenderTexture aDestination)
        {
            float theOffset = 1.0f;
            Graphics.BlitMultiTap(aSource, aDestination, _Material,
                new Vector2(-theOffset, -theOffset),
                new Vector2(-theOffset, theOffset),
                new Vector2(theOffset, theOffset),
                new Vector2(theOffset, -theOffset)
            );
        }

        private void FourTapCone(RenderTexture aSource, RenderTexture aDestination, int aIteration)
        {
            float theOffset = 0.5f + aIteration * Spread;
            // Scales the horizontal offset by the aspect ratio; for a 1024 by 512 texture at
            // iteration 1, 0.5 plus 0.6 gives 1.1 vertically and 2.2 horizontally.
            float theWidth = theOffset * aSource.width / aSource.height;
            
            Graphics.BlitMultiTap(aSource, aDestination, _Material,
                new Vector2(-theWidth, -theOffset),
                new Vector2(-theWidth, theOffset),
                new Vector2(theWidth, theOffset),
                new Vector2(theWidth, -theOffset));
        }
    }
}
