using System;
using UnityEngine;

public static partial class Utils
{
    /// <summary>
    /// Opens this application's page in the device's store app.
    /// </summary>
    public static void OpenAppStore()
    {
        Application.OpenURL(string.Format("market://details?id={0}", Application.bundleIdentifier));
    }

    /// <summary>
    /// Whether the Facebook app is installed on the device, asked of Android's package manager; off
    /// Android, or when the question fails, it is not.
    /// </summary>
    public static bool IsFacebookInstalled()
    {
        try
        {
            using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                var activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                var packageManager = activity.Call<AndroidJavaObject>("getPackageManager");
                packageManager.Call<AndroidJavaObject>("getPackageInfo", "com.facebook.katana", 0);
                return true;
            }
        }
        catch (Exception)
        {
            return false;
        }
    }
}
