// Stand-in for the Google Play expansion-file downloader plugin: there is no store on this machine,
// so it fetches nothing, and it holds no licensing key of the app.
public static class GooglePlayDownloader
{
    /// <summary>The app's Play licensing key, which only the store console issues: none here.</summary>
    public static readonly string PublicKey = string.Empty;

    /// <summary>Asks the store to download the expansion files: there is no store here.</summary>
    public static void FetchOBB()
    {
        UnityEngine.Debug.LogWarning("GooglePlayDownloader: no store here, no expansion files fetched.");
    }
}
