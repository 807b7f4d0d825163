/*
 * Shows the cloud-save status as a clickable icon. Each frame, Update advances stateTime, and
 * UpdateState maps CloudSaveManager's flags to a local CloudState. A change of state resets the
 * timer, hides the hint and redraws through UpdateIcon. Clicks open or close a hint through
 * ToggleInformation, and the hint's action button is routed to HintPopup_OnAction for a retry or a
 * cloud save.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SyncStatusIndicator : MonoBehaviour {
	public Sprite disconnectedStatus;
    public Sprite workingStatus;
    public Sprite errorStatus;
    public Sprite warningStatus;
    public Sprite okStatus;

    public GameObject workIndicator;

    public HintPopup hintPopup;

    private Image targetImage;
    private Button targetButton;

    private enum CloudState {
        OK,
        Working,
        Error,
        NewerVersion,
        Broken,
        Disconnected,
        NoInternet,
    };

    /// <summary>
    /// Starts as Disconnected, and Start matches this by setting the disconnected sprite itself,
    /// because UpdateState redraws only on a change.
    /// </summary>
    private CloudState currentState = CloudState.Disconnected;

    /// <summary>
    /// Seconds spent in the current state; it drives the fade of the OK icon.
    /// </summary>
    private float stateTime;

    /// <summary>
    /// The OK icon stays opaque for okStartFadeTime seconds and then fades out over okFadeTime.
    /// </summary>
    public float okStartFadeTime = 5.0f;
    public float okFadeTime = 1.0f;

    public void Awake() {
        targetImage = GetComponent<Image>();
        targetButton = GetComponent<Button>();
    }

    public void Start() {
        stateTime = 0.0f;

        targetImage.sprite = disconnectedStatus;
        UpdateState();
    }

    public void OnEnable() {
        hintPopup.OnAction += HintPopup_OnAction;
    }

    public void OnDisable() {
        hintPopup.OnAction -= HintPopup_OnAction;
    }

    public void UpdateState() {
        CloudState oldState = currentState;

        var csm = CloudSaveManager.Instance;
        // The first matching condition wins, so a download in progress shows Working even when an
        // error flag is set. Without a valid cloud system the indicator deactivates itself, which
        // also stops Update.
        if (!csm.HasValidCloudSystem) {
            gameObject.SetActive(false);
        } else if (!csm.IsCloudAvaible) {
            currentState = CloudState.Disconnected;
        } else if (csm.State == CloudSaveManager.CloudState.DownloadingFile) {
            currentState = CloudState.Working;
        } else if (csm.IsCloudErrror) {
            currentState = CloudState.Error;
        } else if (csm.State == CloudSaveManager.CloudState.NewerVersion) {
            currentState = CloudState.NewerVersion;
        } else if (csm.State == CloudSaveManager.CloudState.Broken && csm.IsCloudDisabled) {
            currentState = CloudState.Broken;
        } else if (csm.IsWorking) {
            currentState = CloudState.Working;
        } else if (csm.MaybeNoInternet) {
            currentState = CloudState.NoInternet;
        } else {
            currentState = CloudState.OK;
        }

        if (oldState != currentState) {
            stateTime = 0.0f;

            if (hintPopup.IsVisible) {
                hintPopup.Hide();
            }

            UpdateIcon();
        } else if (currentState == CloudState.OK && stateTime > okStartFadeTime) {
            // Alpha falls from 1 to 0 after the delay: with the defaults, 5.5 s gives 0.5, and 6 s
            // or more gives 0.
            targetImage.color = targetImage.color.SetA(
                1.0f - Mathf.Clamp01((stateTime - okStartFadeTime) / okFadeTime)
            );
        }
    }

    public void Update() {
        stateTime += Time.deltaTime;

        UpdateState();
    }

    private void UpdateIcon() {
        workIndicator.SetActive(false);
        // Resets any fade and hides the work spinner. Only Working turns the spinner back on, and
        // the button is interactable in every state except OK and Working.
        targetImage.color = targetImage.color.SetA(1.0f);

        switch (currentState) {
            case CloudState.OK:
                targetImage.sprite = okStatus;
                targetButton.interactable = false;
                break;
            case CloudState.Working:
                targetImage.sprite = workingStatus;
                targetButton.interactable = false;
                workIndicator.SetActive(true);
                break;
            case CloudState.Error:
            case CloudState.NewerVersion:
            case CloudState.Broken:
                targetImage.sprite = errorStatus;
                targetButton.interactable = true;
                break;
            case CloudState.Disconnected:
                targetImage.sprite = disconnectedStatus;
                targetButton.interactable = true;
                break;
            case CloudState.NoInternet:
                targetImage.sprite = warningStatus;
                targetButton.interactable = true;
                break;
        }
    }

    public void OnClicked() {
        switch (currentState) {
            case CloudState.Error:
                ToggleInformation("error_info", "retry_action");
                break;
            case CloudState.NewerVersion:
                ToggleInformation("newer_version");
                break;
            case CloudState.Broken:
                ToggleInformation("broken_info", "overwrite_action");
                break;
            case CloudState.Disconnected:
                var csm = CloudSaveManager.Instance;
                // Disconnected either starts a login when one is offered or shows
                // platform-specific help, e.g. Android_info.
                if (csm.HaveLoginAction) {
                    csm.Login();
                } else {
                    ToggleInformation((Application.platform.ToString() + "_info"));
                }
                break;
            case CloudState.NoInternet:
                ToggleInformation("no_internet_info");
                break;
        }
    }

    private void HintPopup_OnAction() {
        // Only Error (Retry) and Broken (SaveCloud) have hint actions; the action is ignored in
        // other states.
        switch (currentState) {
            case CloudState.Error:
                CloudSaveManager.Instance.Retry();
                break;
            case CloudState.Broken:
                CloudSaveManager.Instance.SaveCloud();
                break;
        }
    }

    private void ToggleInformation(string translationEntry, string action = null) {
        // A second click while the hint is visible closes it.
        if (hintPopup.IsVisible) {
            hintPopup.Hide();
        } else {
            hintPopup.Show(translationEntry, action);
        }
    }
}
