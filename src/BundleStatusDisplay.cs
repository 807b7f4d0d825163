/*
 * Shows a single icon that sums up the download state of every asset bundle a game needs.
 */
using UnityEngine;
using UnityEngine.UI;

public class BundleStatusDisplay : MonoBehaviour
{
    public Sprite[] statusIcons;
    public Image targetImage;

    public void SetStatus(IslandsManager.GameData gameData)
    {
        var overall = AssetBundlesManager.BundleDownloadStatus.Downloaded;
        var abm = AssetBundlesManager.Instance;
        var requiredBundles = abm.GetRequiredBundlesForGame(gameData.island.name, gameData.name);
        // Downloading outranks NotDownloaded, which outranks Downloaded. For example, statuses
        // Downloaded, NotDownloaded, Downloading give Downloading. A game with no bundles stays
        // Downloaded.
        foreach (var bundle in requiredBundles)
        {
            var localStatus = abm.GetBundleDownloadStatus(bundle);
            switch (localStatus)
            {
                case AssetBundlesManager.BundleDownloadStatus.Downloaded:
                    break;
                case AssetBundlesManager.BundleDownloadStatus.Downloading:
                    overall = localStatus;
                    break;
                case AssetBundlesManager.BundleDownloadStatus.NotDownloaded:
                {
                    if (overall == AssetBundlesManager.BundleDownloadStatus.Downloaded)
                        overall = localStatus;
                    break;
                }
            }
        }
        // The enum's integer value indexes statusIcons, so the sprites must follow the enum order.
        targetImage.sprite = statusIcons[(int)overall];
    }
}
