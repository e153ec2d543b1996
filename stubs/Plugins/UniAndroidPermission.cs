// Stand-in for the UniAndroidPermission plug-in (global namespace), desktop: a permission is not granted until
// it is requested; a request grants it and calls onAllow.
using System;
using System.Collections.Generic;

public enum AndroidPermission
{
    CAMERA
}

public static class UniAndroidPermission
{
    private static readonly HashSet<AndroidPermission> _Granted = new HashSet<AndroidPermission>();

    public static bool IsPermitted(AndroidPermission permission)
    {
        return _Granted.Contains(permission);
    }

    /// <summary>Spelled as the plug-in spells it.</summary>
    public static void RequestPremission(AndroidPermission permission, Action onAllow, Action onDeny)
    {
        _Granted.Add(permission);
        onAllow();
    }
}
