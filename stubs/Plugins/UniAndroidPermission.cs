// Stand-in for the UniAndroidPermission plug-in (global namespace), desktop: a permission is not granted until
// it is requested; the user's answer to a request is Allow (a test sets it false to refuse): allowed grants it and
// calls onAllow, refused calls onDeny.
using System;
using System.Collections.Generic;

public enum AndroidPermission
{
    CAMERA
}

public static class UniAndroidPermission
{
    private static readonly HashSet<AndroidPermission> _Granted = new HashSet<AndroidPermission>();

    public static bool Allow = true;

    public static bool IsPermitted(AndroidPermission permission)
    {
        return _Granted.Contains(permission);
    }

    /// <summary>Spelled as the plug-in spells it.</summary>
    public static void RequestPremission(AndroidPermission permission, Action onAllow, Action onDeny)
    {
        if (!Allow)
        {
            onDeny();
            return;
        }
        _Granted.Add(permission);
        onAllow();
    }

    internal static void Reset()
    {
        _Granted.Clear();
        Allow = true;
    }
}
