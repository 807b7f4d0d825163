/*
 * Tracks the combined download progress of a set of items and passes it to registered listeners.
 * The total size is summed once when the items are set. Each Update sums the downloaded bytes
 * again, and listeners get a progress fraction, an error or a finish notice.
 */
using System.Collections.Generic;
using System.Linq;

/* This class is used to manage the download listeners of an Asset Bundle.
 */
public class DownloadListenerGroup
{
    private List<IDownloadStatusUpdate> listeners = new List<IDownloadStatusUpdate>();
    private DownloadItemData[] itemsOfInterest;
    private long lastDownloadProgress;
    private long totalDownloadSize;
    public DownloadListenerGroup(DownloadItemData[] itemsOfInterest)
    {
        this.ChangeItems(itemsOfInterest);
    }
    public DownloadItemData[] Items { get { return itemsOfInterest; } }
    public void ChangeItems(DownloadItemData[] itemsOfInterest)
    {
        this.itemsOfInterest = itemsOfInterest;
        // The total is fixed here, and listeners that are already connected keep the total they
        // were given in OnConnected.
        this.totalDownloadSize = itemsOfInterest.Sum(item => item.DownloadSize);
    }
    public void AddListener(IDownloadStatusUpdate listener)
    {
        // Duplicates are ignored, so a listener is connected and told the total only once.
        if (!listeners.Contains(listener))
        {
            listeners.Add(listener);
            listener.OnConnected(totalDownloadSize);
        }
    }
    public void RemoveListener(IDownloadStatusUpdate listener)
    {
        listeners.Remove(listener);
    }
    public void OnError(AssetBundlesManager.Error error)
    {
        foreach (IDownloadStatusUpdate listener in listeners)
            listener.OnDownloadError(error);
    }
    public void OnDownloadFinished()
    {
        foreach (IDownloadStatusUpdate listener in listeners)
            listener.OnDownloadFinished();
    }
    /// <summary>
    /// Returns true when the summed bytes reach the total, without sending progress. Otherwise it
    /// sends listeners the fraction, for example 50 of 200 bytes gives 0.25.
    /// </summary>
    public bool Update()
    {
        long newDownloadProgress = itemsOfInterest.Sum(item => item.DownloadedData);

        if (newDownloadProgress != this.lastDownloadProgress)
        {
            //all items download finished
            if (newDownloadProgress == this.totalDownloadSize)
                return true;

            float progress = (float)newDownloadProgress / ((float)this.totalDownloadSize);
 
            foreach (IDownloadStatusUpdate downloader in listeners)
                downloader.OnProgressUpdate(progress);
        }
        return false;
    }
}
