using UnityEngine;
using System;
using System.IO;

// Captures a screenshot of the game view and stores it as a png next to the project folder.
// Note that the game view must be visible for this work (no need to click around in it, but it has
// to be visible)
[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class ScreenShotScript : MonoBehaviour
{
    /// <summary>
    /// Set from the Inspector; it is consumed in LateUpdate and cleared at once, so each set
    /// captures exactly one image.
    /// </summary>
    public bool TakeScreenShot;
    public int Width = 2731;
    public int Height = 1536;
    public int AntiAliasing = 1;
    public int Upscale = 2;   // how much to upscale captured image (eg 2 x resolution)

    // Because we need to alter the camera's background color to make the background transparent, and
    // alpha blending doesn't work properly, we need to render the image twice.
    private static Material _BlitMaterial;

    /// <summary>
    /// Clearing the flag on load keeps a value saved in the scene from capturing as soon as the
    /// script runs.
    /// </summary>
    void Awake()
    {
        TakeScreenShot = false;
    }

    void LateUpdate()
    {
        if (TakeScreenShot)
        {
            TakeScreenShot = false;
            DoTakeScreenshot();
        }
    }

    void DoTakeScreenshot()
    {
        Debug.Log("Capturing image...");

        Camera camera = GetComponent<Camera>();

        Color backgroundColor = camera.backgroundColor;
        // Output size is the base size times Upscale, e.g. 2731 x 1536 at Upscale 2 gives 5462 x
        // 3072.
        int firstHeight = Upscale * this.Height;
        int firstWidth = Upscale * this.Width;

        // Both targets must share size, depth and AntiAliasing so the blit can pair their pixels
        // one to one.
        RenderTexture offscreenTargetColor = RenderTexture.GetTemporary(firstWidth, firstHeight, 24, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default, AntiAliasing);
        RenderTexture offscreenTargetBlack = RenderTexture.GetTemporary(firstWidth, firstHeight, 24, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default, AntiAliasing);

        // The texture named Black receives the white-background render and is bound as _WhiteTex
        // below; the swapped names are intentional.
        camera.targetTexture = offscreenTargetBlack;

        camera.backgroundColor = Color.white;
        // ResetAspect makes the camera take its aspect from the new target rather than keeping the
        // game view's.
        camera.ResetAspect();
        camera.Render();

        camera.targetTexture = offscreenTargetColor;

        camera.backgroundColor = Color.black;
        camera.Render();

        // The blit material is static and created once, then reused by every capture.
        if (_BlitMaterial == null)
        {
            _BlitMaterial = new Material(Shader.Find("ProductImageBlit"));
            _BlitMaterial.hideFlags = HideFlags.DontSave;     // Prevent material being serialized in scene file (which causes our shader keywords to get baked and overwrite Unity editor global state)
        }
        // The shader reads the white-background pass through _WhiteTex and the black-background
        // pass as the main texture.
        _BlitMaterial.SetTexture("_WhiteTex", offscreenTargetBlack);

        RenderTexture targetColor = RenderTexture.GetTemporary(firstWidth, firstHeight);
        Graphics.Blit(offscreenTargetColor, targetColor, _BlitMaterial);

        // ReadPixels reads from the active render texture, so this must be set before the read.
        RenderTexture.active = targetColor;

        var imageWidth = Upscale * this.Width;
        var imageHeight = Upscale * this.Height;
        Texture2D newScreenshot = new Texture2D(imageWidth, imageHeight, TextureFormat.ARGB32, false);
        newScreenshot.ReadPixels(new Rect(0, 0, firstWidth, firstHeight), 0, 0);
        // Apply uploads the read pixels; PNG encoding uses the CPU copy that ReadPixels filled.
        newScreenshot.Apply();

        SaveTexture2DToFile(newScreenshot);
        DestroyImmediate(newScreenshot);

        // Clean up. Probably doesn't matter in this context, but no harm in doing it anyway.
        camera.targetTexture = null;
        // Restores the background colour saved before the two renders changed it.
        camera.backgroundColor = backgroundColor;
        RenderTexture.active = null;
        RenderTexture.ReleaseTemporary(offscreenTargetColor);
        RenderTexture.ReleaseTemporary(offscreenTargetBlack);
        RenderTexture.ReleaseTemporary(targetColor);
    }

    public void SaveTexture2DToFile(Texture2D aTexture)
    {
        // The name holds the time to the second, so two captures in the same second share a file
        // and the later one overwrites.
        string fileName = string.Format("../Screen Shot {0}.png", DateTime.Now.ToString("yyyy-MM-dd a\\t HH.mm.ss"));

        File.WriteAllBytes(fileName, aTexture.EncodeToPNG());

        Debug.Log("Image written to " + fileName);
    }
}
