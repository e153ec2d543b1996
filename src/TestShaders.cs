using UnityEngine;

/// <summary>
/// Changes shader parameters/keywords based on in-editor tweakable public members.
///  - If AR mode is on, enables the 'AR_LIGHTING' shader keyword and sets the global AR lighting and reflection textures; otherwise disables the keyword.
///  - If the platform is mobile, sets the shader 'Maximum LOD' to a low value. This is useful for gracefully degrading a complex shader for lower powered platforms (For example, the UI Standard shader has two code paths: One for mobile and one for desktop, with the high quality code path disabled for mobile).
/// </summary>
public class TestShaders : MonoBehaviour
{
    /// <summary>
    /// Last applied values; comparing them with the public fields lets Update react to Inspector
    /// and toggle changes.
    /// </summary>
    private bool _MobileShaders;
    private bool _ARMode;
    public bool MobileShaders;
    public bool ARMode;
    public UnityEngine.Texture LightingTexture;
    public UnityEngine.Texture ReflectionTexture;

    public void ToggleMobile()
    {
        MobileShaders = !MobileShaders;
    }
    
    public void ToggleAR()
    {
        ARMode = !ARMode;
    }

    void Start()
    {
        // Starts from the real platform, so a value set in the Inspector before play is replaced.
        _MobileShaders = MobileShaders = Application.isMobilePlatform;
        SetMobileShaders(_MobileShaders);
    }

    void Update()
    {
        // Globals are set only on change, not every frame.
        if (_MobileShaders != MobileShaders)
        {
            _MobileShaders = MobileShaders;
            SetMobileShaders(_MobileShaders);
        }

        if (_ARMode != ARMode)
        {
            _ARMode = ARMode;
            SetARMode(_ARMode);
        }
    }

    /// <summary>
    /// Shader settings are global and outlive this object, so they are reset to desktop quality
    /// without AR lighting.
    /// </summary>
    void OnDestroy()
    {
        SetMobileShaders(false);
        SetARMode(false);
    }

    private void SetMobileShaders(bool aIsMobile)
    {
        Debug.Log("Set mobile: " + aIsMobile.ToString());
        if (aIsMobile)
            Shader.globalMaximumLOD = 250;
        else
            Shader.globalMaximumLOD = int.MaxValue;
    }
    
    private void SetARMode(bool aIsARMode)
    {
        Debug.Log("Set AR: " + aIsARMode.ToString());
        if (aIsARMode)
        {
            Shader.EnableKeyword("AR_LIGHTING");
            Shader.SetGlobalTexture("_ARLightingTex", LightingTexture);
            Shader.SetGlobalTexture("_ARReflectionTex", ReflectionTexture);
            // The base reflection slot gets the same texture as the reflection slot.
            Shader.SetGlobalTexture("_ARBaseReflectionTex", ReflectionTexture);
        }
        else
            Shader.DisableKeyword("AR_LIGHTING");
    }
}
