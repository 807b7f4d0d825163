/// <summary>
/// Told by AssetBundlesManager (through a DownloadListenerGroup) how a bundle download goes: the
/// total size when the listener connects to it, the progress, the end, and the error that stopped it.
/// </summary>
public interface IDownloadStatusUpdate
{
    /// <summary>
    /// Called when the listener is added to a download, with the download's total size in bytes
    /// (0 when nothing is being downloaded).
    /// </summary>
    void OnConnected(long totalDownloadSize);

    /// <summary>
    /// Called as bytes arrive, with the part downloaded so far, from 0 to 1.
    /// </summary>
    void OnProgressUpdate(float progress);

    void OnDownloadFinished();

    void OnDownloadError(AssetBundlesManager.Error error);
}
