/*
 * Shows the asset-bundle download state as an icon button with a hint popup. Every sixth frame,
 * and whenever the manager reports a connection, UpdateState maps the manager's current error and
 * downloading flag to a visible state. Only when the state or the error kind changes does it hide
 * the popup and redraw the icon. Clicks toggle a popup whose text depends on that state, and the
 * popup's action button clears the error so polling picks up the new state. The manager listener
 * and popup subscriptions are held only while the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

using Commons.Active;

public class DownloadIndicator : MonoBehaviour, IDownloadStatusUpdate 
{
    /// <summary>
    /// None is the value before the first UpdateState; UpdateIcon has no case for it.
    /// </summary>
    private enum DownloadState
    {
        None,
        Finished,
        Downloading,
        Error
    }

    public Sprite workingImage;
    public Sprite errorImage;
    public GameObject workIndicator;
    public HintPopup hintPopup;

    private Image targetImage;
    private Button targetButton;

    /// <summary>
    /// Byte count from OnConnected, shown in megabytes as the default popup parameter.
    /// </summary>
    private long totalDownloadSize;
    private DownloadState currentState;

    /// <summary>
    /// Kept so a switch between two different errors still redraws, even though the state stays
    /// Error.
    /// </summary>
    private AssetBundlesManager.Error lastError;
    /// <summary>
    /// Holds a percentage from 0 to 100, not a fraction; set by OnProgressUpdate.
    /// </summary>
    private float progress;

    /// <summary>
    /// Frames left before the next poll in Update.
    /// </summary>
    private int count = 0;

    public void Awake()
    {
        targetImage = GetComponent<Image>();
        targetButton = GetComponent<Button>();
    }

    public void Start()
    {
        UpdateState();
    }

    public void OnEnable()
    {
        hintPopup.OnAction += HintPopup_OnAction;
        AssetBundlesManager.Instance.AddListener(this);
    }

    public void OnDisable()
    {
        hintPopup.OnAction -= HintPopup_OnAction;
        AssetBundlesManager.Instance.RemoveListener(this);
    }

    public void Update()
    {
        // The poll runs when the counter hits zero and then waits five more frames, so starting
        // from 0 it runs on frames 1, 7, 13 and so on.
        if (count == 0)
        {
            UpdateState();
            count = 5;
        }
        else
        {
            count--;
        }
    }

    private void UpdateState()
    {
        var previousState = currentState;
        var instance = AssetBundlesManager.Instance;
        if (instance.CurrentError == AssetBundlesManager.Error.NoError)
        {
            currentState = instance.IsDownloading ? DownloadState.Downloading : DownloadState.Finished;
        }
        else
        {
            currentState = DownloadState.Error;
        }

        // Any change closes the popup so it never shows text belonging to an old state.
        if (previousState != currentState || lastError != instance.CurrentError)
        {
            lastError = instance.CurrentError;

            if (hintPopup.IsVisible)
            {
                hintPopup.Hide();
            }

            UpdateIcon();
        }
    }

    void UpdateIcon()
    {
        // Resets to a neutral look first, so each case only sets what differs from it.
        targetImage.enabled = true;
        workIndicator.SetActive(false);
        switch (currentState)        
        {
            case DownloadState.Finished:
                targetImage.enabled = false;
                break;
            case DownloadState.Downloading:
                workIndicator.SetActive(true);
                targetImage.sprite = workingImage;
                targetButton.interactable = true;
                break;
            case DownloadState.Error:
                targetImage.sprite = errorImage;
                targetButton.interactable = true;
                break;
        }
    }

    private void ToggleInformation(string translationEntry, string action = null, string[] parameters = null)
    {
        // Error popups pass no parameters, so they get the total size in megabytes: 5242880 bytes
        // gives 5, written with the "F" fixed-point format.
        if (parameters == null)
        {
            var result = totalDownloadSize / (1024.0f * 1024.0f);
            parameters = new [] {result.ToString("F")};
        }
        // Repeated calls alternate between showing and hiding the popup.
        if (hintPopup.IsVisible)
        {
            hintPopup.Hide();
        }
        else
        {
            hintPopup.Show(translationEntry, action, parameters);
        }
    }

    public void OnClicked()
    {
        if (currentState == DownloadState.Error)
        {
            var assetManager = AssetBundlesManager.Instance;
            switch (assetManager.CurrentError)
            {
                case AssetBundlesManager.Error.NoGSMPermission:
                    ToggleInformation("ReachableViaCarrierDataNetwork", "ReachableViaCarrierDataNetworkBtn");
                    break;
                case AssetBundlesManager.Error.NoDiskSpaceError:
                    ToggleInformation("nospace", "nospaceBtn");
                    break;
                case AssetBundlesManager.Error.NoInternet:
                    ToggleInformation("NotReachable", "NotReachableBtn");
                    break;
                case AssetBundlesManager.Error.UnknownError:
                    ToggleInformation("brokendownload", "brokendownloadBtn");
                    break;
            }
        }
        else if (currentState == DownloadState.Downloading)
        {
            // progress already holds a percentage, so a manager value of 0.375 reads as 37.50.
            ToggleInformation("downloading", parameters: new [] {string.Format("{0:F}", progress)});
        }
    }

    private void HintPopup_OnAction()
    {
        // The action only matters in the error state; for a missing carrier-network permission it
        // grants that permission before clearing, then refreshes at once instead of waiting for
        // the next poll.
        if (currentState == DownloadState.Error)
        {
            var assetManager = AssetBundlesManager.Instance;
            if (assetManager.CurrentError == AssetBundlesManager.Error.NoGSMPermission)
            {
                assetManager.AllowGSMDownload = true;
            }
            assetManager.ClearDownloadError();
            UpdateState();
        }
    }

    public void OnConnected(long totalDownloadSize)
    {
        this.totalDownloadSize = totalDownloadSize;
        UpdateState();
    }

    public void OnProgressUpdate(float progress)
    {
        // While the downloading popup is open it is shown again with the new figure, so its text
        // follows the download.
        this.progress = progress * 100.0f;
        if (currentState == DownloadState.Downloading && hintPopup.IsVisible)
        {
            hintPopup.Show("downloading", parameters: new [] {string.Format("{0:F}", this.progress)});
        }
    }

    public void OnDownloadFinished()
    {

    }

    public void OnDownloadError(AssetBundlesManager.Error error)
    {

    }
}
