/*
 * Drives the loading screen for the scene SceneManager has queued. Start sets the orientation and
 * either runs LoadBundles or loads the scene directly. LoadBundles downloads missing bundles
 * first, then decompresses, then loads them; the download and decompress coroutines each start
 * LoadBundles again, which queries the bundles anew until nothing is left. The scene load begins
 * with activation held off, and LateUpdate releases it once minimumLoadingTime has passed and
 * progress exceeds 0.85, capturing a transition texture first when needed. currentState links the
 * warning coroutines and the button handlers: coroutines wait while it is Downloading, and the
 * buttons set Accepted or Rejected.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using UnityEngine.SceneManagement;
using Managers;
using Satsuma;
using DG.Tweening;
using UnityQuery;

public class Loading : MonoBehaviour
{

    /// <summary>
    /// Seconds, compared with elapsedTime, which Update accumulates.
    /// </summary>
    public float minimumLoadingTime = 0.5f;
    public GameObject LoadingCircle;
    public GameObject OrientationAnimator;
    public TextMesh Text;

    public GameObject WarningMessageObject;
    public ParametrizedTranslateText WarningMessage;
    public TranslateText AcceptButtonText;

    public RenderCamera renderCamera;

    private State currentState;
    private Error lastError;

    private AsyncOperation loadingOperation;
    /// <summary>
    /// Kept so AcceptButtonPressed can show the warning again with the same size.
    /// </summary>
    private long lastRemainingDownload;
    private float elapsedTime;

    /// <summary>
    /// True only when the next scene is "main"; only then does LateUpdate wait for a rendered
    /// transition texture.
    /// </summary>
    bool renderTexture;
    bool isCanceled;
    /// <summary>
    /// Set once the user accepts a download over the carrier network, so later checks in this
    /// screen skip that warning.
    /// </summary>
    bool allowGSMDOwnload;

    NetworkReachability lastReachability;

    /// <summary>
    /// Counts silent retries in CheckError; reset when a download starts and after a warning is
    /// shown.
    /// </summary>
    int tries;

    #region Monobehaviour methods
    public void Start()
    {
        isCanceled = false;
        currentState = State.Downloading;

        IslandsManager.Instance.ResetCurrentGameObject();
        SceneManager sceneManager = SceneManager.Instance;
        if (sceneManager.NextSceneOrientation == ScreenOrientation.LandscapeLeft)
        {
            Animator loadingAnimator = OrientationAnimator.GetComponent<Animator>();
            loadingAnimator.Play("LoadingHorizontal");
            // Update(0) applies the horizontal state at once instead of on the next animator tick.
            loadingAnimator.Update(0);
        }
        else
        {
            Utils.SetupCameraForHorizontallCliping(9f / 16f);
        }
        allowGSMDOwnload = false;
        renderTexture = sceneManager.NextScene == "main";

        SetLoadingText();
        if (LoadingCircle != null)
        {
            // Spins forever at one turn per 2 seconds; LateUpdate kills it before rendering the
            // transition texture.
            LoadingCircle.transform.DORotate(Vector3.forward * 360, 2f, RotateMode.FastBeyond360).SetLoops(-1, LoopType.Restart).SetEase(Ease.Linear);
        }
        StartCoroutine(ChangeOrientation());

        //LOAD NEW SCENE
        string[] bundles = sceneManager.NextSceneBundles;
        if (bundles != null && bundles.Length > 0)
        {
            StartCoroutine(LoadBundles());
        }
        else
        {
            LoadLevel();
        }

        elapsedTime = 0;

        SocialManager.Instance.CleaOnPlayerScoresSynchronized();
    }

    void SetLoadingText()
    {
        Text.text = TranslationManager.Instance.GetTranslation("common", "loading");
    }

    IEnumerator ChangeOrientation()
    {
        yield return new WaitForEndOfFrame();
        SceneManager sceneManager = SceneManager.Instance;
        Resolution sceneResolution = sceneManager.NextSceneResolution;

        sceneManager.ChangeResolution(sceneResolution, sceneManager.NextSceneOrientation);
    }

    IEnumerator LoadBundles()
    {

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        SceneManager sceneMgr = SceneManager.Instance;
        AssetBundlesManager bundlesMgr = AssetBundlesManager.Instance;
        // Downloads come first; decompressing is checked only when nothing needs downloading, and
        // loading only when neither is needed.
        GameBundleData.BundleData[] needingDownload = bundlesMgr.GetBundlesToDownload(sceneMgr.NextSceneBundles).ToArray();
        if (needingDownload.Length > 0)
        {
            StartCoroutine(DownloadBundles(needingDownload));
        }
        else
        {
            GameBundleData.BundleData[] needingDecompressing = bundlesMgr.GetBundlesToDecompress(sceneMgr.NextSceneBundles).ToArray();
            if (needingDecompressing.Length > 0)
            {
                StartCoroutine(DecompressBundles(needingDecompressing));
            }
            else
            {
                IEnumerator action = bundlesMgr.LoadBundles(sceneMgr.NextSceneBundles, AssetBundlesManager.UnloadType.UnloadResources);
                while (action.MoveNext())
                {
                    yield return null;
                }
                // Cleared after the bundles load and before the scene load starts.
                sceneMgr.NextSceneBundles = null;
                LoadLevel();
            }
        }
    }

    /// <summary>
    /// Passed to DownloadAssetBundles as its connectivity check; every yielded value is forwarded,
    /// and the final one is a bool for continue or not.
    /// </summary>
    IEnumerator CheckConnectivity(long remainingDownload)
    {
        IEnumerator action = ShowWarningMessageAction(Application.internetReachability, remainingDownload);
        while (action.MoveNext())
        {
            yield return action.Current;
        }
    }

    void ShowWarningMessage(string errorMessage, long remainingDownload)
    {
        lastRemainingDownload = remainingDownload;
        WarningMessageObject.SetActive(true);
        WarningMessage.entry = errorMessage;
        // Integer division happens before formatting, so 5,500,000 bytes becomes 5 and shows as
        // "5.00".
        WarningMessage.parameters = new string[] { ((remainingDownload / (1024 * 1024))).ToString("F") };
        WarningMessage.TranslationChanged();
        // The button label key is the message key plus "Btn".
        AcceptButtonText.entry = errorMessage + "Btn";
        AcceptButtonText.TranslationChanged();
    }

    void ShowWarningMessage(NetworkReachability internetReachability, long remainingDownload)
    {
        lastError = Error.ConnectivityError;
        lastReachability = internetReachability;
        ShowWarningMessage(internetReachability.ToString(), remainingDownload);
    }

    IEnumerator ShowWarningMessageAction(NetworkReachability internetReachability, long remainingDownload)
    {
        currentState = State.Downloading;
        // A LAN connection, or the carrier network once approved, is accepted with true and no
        // message.
        if (internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork
            || (internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork && allowGSMDOwnload))
        {
            currentState = State.Accepted;
            yield return true;
            yield break;
        }

        ShowWarningMessage(internetReachability, remainingDownload);

        while (currentState == State.Downloading)
        {
            yield return null;
        }

        // Accepting on the carrier network approves it for the rest of this screen.
        if (internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork && currentState == State.Accepted)
        {
            allowGSMDOwnload = true;
        }

        WarningMessageObject.SetActive(false);
        yield return currentState == State.Accepted;
    }

    /// <summary>
    /// A DownloadException counts as a broken download and any other exception as lack of space.
    /// Lack of space and no internet always show a warning. A broken download with a connection
    /// retries silently while tries++ is at most DownloadRetries: with 3 that gives four silent
    /// retries before the warning, and tries then resets.
    /// </summary>
    IEnumerator CheckError(Exception exc, long remainingDownload)
    {
        Debug.LogErrorFormat("Exception type: {0} {1}", exc.Message, exc.GetType().Name);
        if (exc is DownloadManager.DownloadException)
        {
            lastError = Error.BrokenDownload;
        }
        else
        {
            lastError = Error.NoSpace;
        }

        currentState = State.Downloading;
        string message = "brokendownload";
        if (lastError == Error.NoSpace)
        {
            message = "nospace";
        }
        else if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            message = "nointernet";
        }
        else if (tries++ <= AssetBundlesManager.Instance.DownloadRetries)
        {
            yield return true;
            yield break;
        }
        tries = 0;
        ShowWarningMessage(message, remainingDownload);
        while (currentState == State.Downloading)
        {
            yield return null;
        }
        WarningMessageObject.SetActive(false);
        yield return currentState == State.Accepted;
    }

    /// <summary>
    /// Background downloads just continue while any connection exists, with no prompt.
    /// </summary>
    static IEnumerator ContinueInBackgroundConnectivity(long r)
    {
        yield return !(Application.internetReachability == NetworkReachability.NotReachable);
    }

    IEnumerator DownloadBundles(GameBundleData.BundleData[] bundlesToDownload)
    {
        tries = 0;
        AssetBundlesManager bundlesMgr = AssetBundlesManager.Instance;
        float progress = 0;
        UpdateProgress("downloading", 0);
        // Float values from the download are read as a 0 to 1 fraction; UpdateProgress turns them
        // into percent.
        var downloadProgress = bundlesMgr.DownloadAssetBundles(bundlesToDownload, CheckConnectivity, CheckError);

        while (downloadProgress.MoveNext())
        {
            if (downloadProgress.Current is float)
            {
                progress = (float)downloadProgress.Current;
                UpdateProgress("downloading", progress);
            }

            // On cancel, a download that has started keeps going in the background only over LAN
            // or an approved carrier network; the screen returns to the map either way.
            if (isCanceled)
            {
                NetworkReachability reachability = Application.internetReachability;
                if (progress > 0 && (reachability == NetworkReachability.ReachableViaCarrierDataNetwork && allowGSMDOwnload ||
                    reachability == NetworkReachability.ReachableViaLocalAreaNetwork))
                {
                    bundlesMgr.DownloadBundlesInBackground(bundlesToDownload.Select(bundle => bundle.name),
                        ContinueInBackgroundConnectivity, AssetBundlesPreloader.CheckBackgroundErrors);
                }
                SceneManager.Instance.ReturnToMap();
                yield break;
            }
            yield return null;
        }

        SetLoadingText();

        // Rejected here means the user declined a warning during the download.
        if (currentState == State.Rejected)
        {
            SceneManager.Instance.ReturnToMap();
        }
        else
        {
            StartCoroutine(LoadBundles());
        }
    }

    IEnumerator DecompressBundles(GameBundleData.BundleData[] needingDecompressing)
    {
        AssetBundlesManager bundlesMgr = AssetBundlesManager.Instance;

        UpdateProgress("decompressing", 0);
        for (int i = 0; i < needingDecompressing.Length; i++)
        {
            GameBundleData.BundleData bundle = needingDecompressing[i];
            var decompressProgress = bundlesMgr.DecompressBundle(bundle);
            // MoveNext sits inside try because C# forbids yield inside a try that has a catch, so
            // the error coroutine is stored and run outside it.
            while (true)
            {
                IEnumerator error = null;
                try
                {
                    if (!decompressProgress.MoveNext())
                    {
                        break;
                    }
                }
                catch (Exception e)
                {
                    error = CheckError(e, 0);
                }
                
                if (error != null)
                {
                    while (error.MoveNext())
                    {
                        yield return null;
                    }
                    if (currentState == State.Rejected)
                    {
                        SceneManager.Instance.ReturnToMap();
                    }
                    i--;
                    continue;
                }
                if (decompressProgress.Current is float)
                {
                    // Overall progress is (i + step)/count: with four bundles, the second at 0.5
                    // gives 0.375, shown as "37.50".
                    UpdateProgress("decompressing", (i + (float)decompressProgress.Current) / needingDecompressing.Length);
                }
                yield return null;
            }

            UpdateProgress("decompressing", (i + 1) / (float)needingDecompressing.Length);
        }

        SetLoadingText();

        if (currentState == State.Rejected)
        {
            SceneManager.Instance.ReturnToMap();
        }
        else
        {
            StartCoroutine(LoadBundles());
        }
    }

    void UpdateProgress(string action, float progress)
    {
        Text.text = TranslationManager.Instance.GetTranslationFormat("preloader", action, (progress * 100).ToString("F"));
    }

    void LoadLevel()
    {
        SceneManager sceneMgr = SceneManager.Instance;

        // A null operation means the scene could not be loaded, so the player goes back to the
        // map.
        loadingOperation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneMgr.NextScene);
        if (loadingOperation == null)
        {
            sceneMgr.ReturnToMap();
            return;
        }

        SceneManager.MapSceneType? type = sceneMgr.MapTypeFromSceneName(sceneMgr.NextScene);
        // Map scenes are recorded as both the return target and the last map.
        if (type != null)
        {
            sceneMgr.ReturnMapType = (SceneManager.MapSceneType)type;
            IslandsManager.Instance.LastMap = (SceneManager.MapSceneType)type;
        }

        // Held off until LateUpdate; while activation is off, Unity stops progress at 0.9, which
        // is why the 0.85 threshold is enough.
        loadingOperation.allowSceneActivation = false;
    }

    public void Update()
    {
        elapsedTime += Time.deltaTime;
    }

    public void LateUpdate()
    {
        if (elapsedTime >= minimumLoadingTime && loadingOperation != null && !loadingOperation.allowSceneActivation && loadingOperation.progress > 0.85f)
        {
            // Time to stop loading animation
            if (renderCamera.resultTexture != null || !SystemInfo.supportsRenderTextures || !renderTexture)
            {
                SceneManager.Instance.transitionTexture = renderCamera.resultTexture;
                loadingOperation.allowSceneActivation = true;
            }
            else if (!renderCamera.isRendering)
            {
                LoadingCircle.transform.DOKill();
                renderCamera.RenderToTexture();
            }
        }
    }
    #endregion

    #region Button handlers
    public void CancelLoading()
    {
        // isCanceled tells DownloadBundles to leave, and Rejected ends any warning wait.
        isCanceled = true;
        this.BackButtonPressed();
    }

    public void BackButtonPressed()
    {
        currentState = State.Rejected;
    }

    public void AcceptButtonPressed()
    {
        NetworkReachability internetReachability = Application.internetReachability;
        // After a no-reachability warning or any non-connectivity error, Accept works only over
        // LAN; on any other network the warning is shown again for the current connection, which
        // also switches lastError to ConnectivityError.
        if ((lastError == Error.ConnectivityError && lastReachability == NetworkReachability.NotReachable)
            || (lastError != Error.ConnectivityError))
        {
            if (internetReachability != NetworkReachability.ReachableViaLocalAreaNetwork)
            {
                ShowWarningMessage(internetReachability, lastRemainingDownload);
                return;
            }
        }
        currentState = State.Accepted;
    }
    #endregion

    /// <summary>
    /// Downloading doubles as "waiting for the user"; the buttons move it to Accepted or Rejected.
    /// </summary>
    private enum State
    {
        Downloading,
        Accepted,
        Rejected
    }

    private enum Error
    {
        ConnectivityError,
        BrokenDownload,
        NoSpace
    }
}
