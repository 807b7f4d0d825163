// Stand-in for the UniAndroidPermission device plugin (Android runtime permissions): on this device external storage is granted, so every check passes and a request answers "allowed" at once.
using System;

public enum AndroidPermission
{
    WRITE_EXTERNAL_STORAGE
}

public static class UniAndroidPermission
{
    public static bool IsPermitted(AndroidPermission permission)
    {
        return true;
    }

    /// <summary>The plugin's own spelling. The permission is already granted, so onAllow runs before this returns.</summary>
    public static void RequestPremission(AndroidPermission permission, Action onAllow = null, Action onDeny = null)
    {
        if (onAllow != null) onAllow();
    }
}
