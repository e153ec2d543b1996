/*
 * Captures PNG images of the children of bikeroot through this object's camera, also in edit mode.
 * Setting TakeScreenShot makes LateUpdate choose the children, ScreenShotFilter shows one at a
 * time and turns bikeroot, and DoTakeScreenshot renders and saves each view. Cnt numbers each
 * view's file and is reset per frame and after each child.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

// Captures a screenshot of the game view and stores it as a png next to the project folder.
// Note that the game view must be visible for this work (no need to click around in it, but it has
// to be visible)
[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class ScreenShotScriptReview : MonoBehaviour
{
    public GameObject bikeroot;
    public string CurrentBike;
    public int Cnt = 0;
    public bool SingleBike;
    public bool SingleShot;
    public bool Turntable;
    public bool TakeScreenShot;
    public int Width = 2731;
    public int Height = 1536;
    public int AntiAliasing = 1;
    public int Upscale = 2;   // how much to upscale captured image (eg 2 x resolution)
    public int TurntableSteps = 36;

    // Because we need to alter the camera's background color to make the background transparent, and
    // alpha blending doesn't work properly, we need to render the image twice.
    private static Material _BlitMaterial;

    void Awake()
    {
        TakeScreenShot = false;
    }

    /// <summary>
    /// The flag is cleared before capturing, so one request yields one batch. Child 0 is skipped
    /// here and in ScreenShotFilter, so only children from index 1 are captured.
    /// </summary>
    void LateUpdate()
    {
        int childCount = bikeroot.transform.childCount;
        Cnt = 0;
        if (TakeScreenShot)
        {
            TakeScreenShot = false;
            // SingleBike takes the last active child after index 0; if none is active, CurrentBike
            // keeps its earlier value. Otherwise each child from index 1 is captured in turn.
            if (SingleBike)
            {
                for (int n = 1; n < childCount; n++)
                {
                    var tr = bikeroot.transform.GetChild(n);
                    if (tr.gameObject.activeSelf)
                    {
                        CurrentBike = tr.name;
                    }
                }
                ScreenShotFilter(CurrentBike);
            }
            else
            {
                for (int n = 1; n < childCount; n++)
                {
                    CurrentBike = bikeroot.transform.GetChild(n).name;
                    ScreenShotFilter(CurrentBike);
                }
            }
        }
    }

    /// <summary>
    /// Activates each child from index 1 whose name matches and deactivates the rest, so same-named
    /// children stay visible together. SingleShot takes precedence over Turntable, and eight fixed
    /// angles are used when neither is set.
    /// </summary>
    private void ScreenShotFilter(string name)
    {
        int childCount = bikeroot.transform.childCount;
        for (int n = 1; n < childCount; n++)
        {
            var tr = bikeroot.transform.GetChild(n);
            if (tr.name == name)
            {
                tr.gameObject.SetActive(true);
            }
            else
            {
                tr.gameObject.SetActive(false);
            }
        }        

        if (SingleShot)
        { 
            DoTakeScreenshot(name);
        }
        else if (Turntable)
        {
            // With 36 steps each adds 10 degrees after a 90 degree offset: k=1 gives 100, k=36
            // gives 450, the same heading as 90. Files are numbered name_0 to name_35; zero steps
            // capture nothing.
            for (int k = 1; k <= TurntableSteps; k++)
            {
                bikeroot.transform.eulerAngles = new Vector3(0, 360f / TurntableSteps*k + 90, 0);
                DoTakeScreenshot(name);
                Cnt++;
            }
            // Both rotation modes end facing 130 degrees and reset Cnt, so the next child's files
            // start again at _0.
            bikeroot.transform.eulerAngles = new Vector3(0, 130f, 0);
            Cnt = 0;
        }
        else
        {
            bikeroot.transform.eulerAngles = new Vector3(0, 130, 0);
            DoTakeScreenshot(name);
            Cnt++;

            bikeroot.transform.eulerAngles = new Vector3(0, 90, 0);
            DoTakeScreenshot(name);
            Cnt++;

            bikeroot.transform.eulerAngles = new Vector3(0, 50, 0);
            DoTakeScreenshot(name);
            Cnt++;

            bikeroot.transform.eulerAngles = new Vector3(0, 0, 0);
            DoTakeScreenshot(name);
            Cnt++;

            bikeroot.transform.eulerAngles = new Vector3(0, 310, 0);
            DoTakeScreenshot(name);
            Cnt++;

            bikeroot.transform.eulerAngles = new Vector3(0, 270, 0);
            DoTakeScreenshot(name);
            Cnt++;

            bikeroot.transform.eulerAngles = new Vector3(0, 230, 0);
            DoTakeScreenshot(name);
            Cnt++;

            bikeroot.transform.eulerAngles = new Vector3(0, 180, 0);
            DoTakeScreenshot(name);
            Cnt++;

            bikeroot.transform.eulerAngles = new Vector3(0, 130, 0);

            Cnt = 0;
        }
    }

    /// <summary>
    /// Renders twice at Upscale times Width by Height, e.g. 2731 by 1536 with Upscale 2 gives 5462
    /// by 3072: white background into offscreenTargetBlack, then black into offscreenTargetColor.
    /// The blit material gets the white render as _WhiteTex, the black render as source.
    /// </summary>
    void DoTakeScreenshot(string aName)
    {
        Debug.Log("Capturing image...");

        Camera camera = GetComponent<Camera>();

        Color backgroundColor = camera.backgroundColor;
        int firstHeight = Upscale * this.Height;
        int firstWidth = Upscale * this.Width;

        RenderTexture offscreenTargetColor = RenderTexture.GetTemporary(firstWidth, firstHeight, 24, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default, AntiAliasing);
        RenderTexture offscreenTargetBlack = RenderTexture.GetTemporary(firstWidth, firstHeight, 24, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default, AntiAliasing);

        camera.targetTexture = offscreenTargetBlack;

        camera.backgroundColor = Color.white;
        camera.ResetAspect();
        camera.Render();

        camera.targetTexture = offscreenTargetColor;

        camera.backgroundColor = Color.black;
        camera.Render();

        if (_BlitMaterial == null)
        {
            _BlitMaterial = new Material(Shader.Find("ProductImageBlit"));
            _BlitMaterial.hideFlags = HideFlags.DontSave;     // Prevent material being serialized in scene file (which causes our shader keywords to get baked and overwrite Unity editor global state)
        }
        _BlitMaterial.SetTexture("_WhiteTex", offscreenTargetBlack);

        RenderTexture targetColor = RenderTexture.GetTemporary(firstWidth, firstHeight);
        Graphics.Blit(offscreenTargetColor, targetColor, _BlitMaterial);

        // ReadPixels copies from the active render texture, so targetColor must be active first.
        RenderTexture.active = targetColor;

        var imageWidth = Upscale * this.Width;
        var imageHeight = Upscale * this.Height;
        Texture2D newScreenshot = new Texture2D(imageWidth, imageHeight, TextureFormat.ARGB32, false);
        newScreenshot.ReadPixels(new Rect(0, 0, firstWidth, firstHeight), 0, 0);
        newScreenshot.Apply();

        SaveTexture2DToFile(newScreenshot, aName);
        DestroyImmediate(newScreenshot);

        // Clean up. Probably doesn't matter in this context, but no harm in doing it anyway.
        camera.targetTexture = null;
        // Restores the background color saved at the start and returns all three temporary
        // textures so each capture gets fresh ones.
        camera.backgroundColor = backgroundColor;
        RenderTexture.active = null;
        RenderTexture.ReleaseTemporary(offscreenTargetColor);
        RenderTexture.ReleaseTemporary(offscreenTargetBlack);
        RenderTexture.ReleaseTemporary(targetColor);
    }
        
    /// <summary>
    /// The path is one level above the working directory. Equal name and Cnt give the same path, so
    /// an earlier image is replaced, e.g. repeated SingleShot captures of one child all write
    /// name_0.png.
    /// </summary>
    public void SaveTexture2DToFile(Texture2D aTexture, string aName)
    {
        string fileName = string.Format("../{0}_{1}.png", aName, Cnt);

        File.WriteAllBytes(fileName, aTexture.EncodeToPNG());

        Debug.Log("Image written to " + fileName);
    }

    /// <summary>
    /// Instances are equal when they reference the same bikeroot; GetHashCode hashes only bikeroot,
    /// so equal instances share a hash.
    /// </summary>
    public override bool Equals(object obj)
    {
        return obj is ScreenShotScriptReview review &&
               EqualityComparer<GameObject>.Default.Equals(bikeroot, review.bikeroot);
    }

    public override int GetHashCode()
    {
        return -948081472 + EqualityComparer<GameObject>.Default.GetHashCode(bikeroot);
    }
}
