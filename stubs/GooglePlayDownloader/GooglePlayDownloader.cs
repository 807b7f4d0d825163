// Stand-in for the Google Play expansion-file downloader plugin: the store's copy of this install's
// expansion files is the install's own (beside it, in obb/), so a fetch places them in the device's
// expansion folder at once, as the store's download would. It holds no licensing key of the app.
public static class GooglePlayDownloader
{
    /// <summary>The app's Play licensing key, which only the store console issues: none here.</summary>
    public static readonly string PublicKey = string.Empty;

    /// <summary>Has the store download the expansion files into the device's expansion folder.</summary>
    public static void FetchOBB()
    {
        UnityEngine.AndroidDevice.PlaceExpansionFiles(UnityEngine.AndroidDevice.ExpansionFolder);
    }
}
