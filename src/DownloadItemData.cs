using System;
using System.Linq;

/* This class is used to define an item to be downloaded from AssetBundles. This class
*  also contains the availability and dependecy information.
*/
public class DownloadItemData
{
    public GameBundleData.BundleData BundleData;
    public DownloadItemData(GameBundleData.BundleData bundle, string[] dependecies, int priority)

    {
        this.BundleData = bundle;
        this.Dependecies = dependecies;
        // Every item starts with nothing downloaded.
        this.DownloadedData = 0;
        this.Priority = priority;
    }
    public int Index { get; set; }
    public int Priority { get; set; }
    public string Name { get { return this.BundleData.name; } }
    public string[] Dependecies { get; private set; }
    public long DownloadedData { get; set; }
    public long DownloadSize { get { return this.BundleData.fileSize; } }
    public byte[] Hash { get { return this.BundleData.downloadHash; } }
    /// <summary>
    /// Finished compares exact byte counts, so a zero-size bundle counts as finished from the
    /// start.
    /// </summary>
    public bool Finished { get { return this.DownloadedData == this.DownloadSize; } }
    public bool Started { get; set; }
}
