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
}
