/*
 * Runs app startup. Start keeps the screen awake and launches two coroutines that run side by
 * side. ValidateSystem checks the signing certificate and the installer, and sets
 * finishedValidation only if both pass. DownloadObbFiles reads expansion-file metadata from inside
 * the APK, verifies the base file or fetches it again, deletes stray files, and registers
 * dependencies and downloadable bundles with AssetBundlesManager. It then mounts the files and
 * waits for finishedValidation before LoadCommonBundles opens the first scene. One warning panel
 * is shared by validation, permission prompts and download errors, and coroutines wait frame by
 * frame while it is active.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

using BestHTTP.JSON;
using System.Security.Cryptography;

public class AssetBundlesPreloader : MonoBehaviour
{
    /// <summary>
    /// Compared with the string returned by Android's getExternalStorageState. Any other state
    /// makes GetExpansionFilePath return null.
    /// </summary>
    private const string Environment_MEDIA_MOUNTED = "mounted";

	public Image progress;
	public ParametrizedTranslateText status;
    public GameObject warningMessageObject;
	public ParametrizedTranslateText warningMessageText;
	public TranslateText buttonText;

	/// <summary>
	/// Kind of the warning last shown. ButtonClicked reads it to decide between granting cellular
	/// download and simply re-checking the connection.
	/// </summary>
	private enum Error
	{
		ConnectivityError,
		BrokenDownload,
		NoSpace
	}

	/// <summary>
	/// The ShowMessage overload that takes a reachability sets this to ConnectivityError on every
	/// call, even when no panel is shown.
	/// </summary>
	private Error lastError;
	/// <summary>
	/// Set once the user confirms the cellular warning. After that, ShowMessage stays silent while
	/// the device is on carrier data.
	/// </summary>
	private bool allowCellularDownload;
	/// <summary>
	/// Megabytes from the last message, reused when ButtonClicked shows a message again.
	/// </summary>
	private float lastDownloadSize;
	private NetworkReachability lastReachability;
    /// <summary>
    /// Written only by ValidateSystem. DownloadObbFiles and LoadCommonBundles both wait until it
    /// becomes true.
    /// </summary>
    private bool finishedValidation;
    /// <summary>
    /// True while the permission flow owns the warning panel, so ButtonClicked only hides the panel
    /// and does nothing else.
    /// </summary>
    private bool checkingPermissions;

	public void Start()
	{
		// Keeps the device awake during long downloads. OnDestroy restores the system setting.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Debug.LogFormat("Download path: {0}", Application.persistentDataPath);

        // Both coroutines start in the same frame. Validation is awaited later, so the download
        // work does not depend on it finishing first.
        StartCoroutine(ValidateSystem());
        StartCoroutine(DownloadObbFiles());
	}

    public void OnDestroy()
    {
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
    }

	private IEnumerator CheckConnectivity(long remainingDownload)
	{
		// Converts bytes to megabytes by dividing by 1048576 (1024 × 1024). For example, 5242880
		// bytes is shown as "5.00".
		ShowMessage(Application.internetReachability, remainingDownload / 1048576f);

        // Yields every frame until a click hides the panel. If ShowMessage chose not to show it,
        // the loop ends at once.
        while (warningMessageObject.activeSelf)
            yield return null;

        yield return true;
	}

    private IEnumerator CheckError(Exception exc, long remainingDownload)
	{
        Debug.LogErrorFormat("Exception type: {0} {1}", exc.Message, exc.GetType().Name);

        // A DownloadException means a broken download. Any other exception type is treated as lack
        // of space, which picks the "nospace" message key.
        if (exc is DownloadManager.DownloadException)
			lastError = Error.BrokenDownload;
		else
			lastError = Error.NoSpace;

		ShowMessage(lastError == Error.NoSpace ? "nospace" : "brokendownload", remainingDownload / 1048576f);

        while (warningMessageObject.activeSelf)
            yield return null;

        yield return true;
	}

    /// <summary>
    /// Background variant with no UI: it yields true only on a local-area network, so background
    /// downloads stop on cellular data or when offline.
    /// </summary>
    public static IEnumerator CheckBackgroundConnectivity(long remainingDownload)
    {
        yield return Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    public static IEnumerator CheckBackgroundErrors(Exception exc, long remainingDownload)
    {
        // Lets a background download continue only for a DownloadException while on a local-area
        // network. Every other case yields false.
        if (exc is DownloadManager.DownloadException && Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
            yield return true;
        else
            yield return false;
    }

    /// <summary>
    /// Builds the background list in three steps: the current island unless it is the first island,
    /// then the next island if it has games, then each ancestor up to but not including the first
    /// island. Duplicates are kept. Example: current C, parent B, B's parent is the first island →
    /// C's bundles, the next island's bundles, then B's bundles.
    /// </summary>
    public static List<string> GetBundlesToDownloadInBackground()
    {
        var assetBundleManager = AssetBundlesManager.Instance;
        var islandsManager = IslandsManager.Instance;

        var bundlesToDownload = new List<string>();

        // current island
        var currentIsland = islandsManager.GetCurrentIsland();
        if (currentIsland != islandsManager.firstIsland)
        {
            bundlesToDownload.AddRange(assetBundleManager.GetBundlesForIsland(currentIsland.name));
        }

        // next island
        var nextIsland = currentIsland.GetNextIsland();
        if (nextIsland != null && nextIsland.games.Count > 0)
        {
            bundlesToDownload.AddRange(assetBundleManager.GetBundlesForIsland(nextIsland.name));
        }
        
        // parent islands
        var parentIsland = currentIsland.GetParentIsland();
        while (parentIsland != null && parentIsland != islandsManager.firstIsland)
        {
            bundlesToDownload.AddRange(assetBundleManager.GetBundlesForIsland(parentIsland.name));
            parentIsland = parentIsland.GetParentIsland();
        }


        return bundlesToDownload;
    }

    public IEnumerator ValidateSystem()
    {
        using (AndroidJavaClass unity_player = new AndroidJavaClass("com.obvodor.gamespack.GameActivity"))
        {
            var current_activity = unity_player.GetStatic<AndroidJavaObject>("sInstance");

            var packageName = Application.bundleIdentifier;
            var packageManager = current_activity.Call<AndroidJavaObject>("getPackageManager");
            // The returned package info is read next for its signatures array.
            var packageInfo = packageManager.Call<AndroidJavaObject>("getPackageInfo", packageName, 64);
            var signatures = packageInfo.Get<AndroidJavaObject[]>("signatures");


            // Only a single signer is checked. With zero or several signatures, finishedValidation
            // stays false.
            if (signatures != null && signatures.Length == 1)
            {
                string sigHash = null;

                var signatureBytes = signatures[0].Call<byte[]>("toByteArray");
                using (SHA1 sha = SHA1.Create())
                {
                    // SHA-1 of the certificate bytes, Base64-encoded so it can be compared as a
                    // string with the allowed list.
                    sigHash = Convert.ToBase64String(sha.ComputeHash(signatureBytes));
                }

                string[] allowedHashes = new string[]
                {
                    "TjzpYGoWdL0q1CgFgWr11KBDhew=",
                };

                Debug.LogFormat("Current hash: {0} -> {1}", sigHash, allowedHashes[0]);

                if (allowedHashes.Contains(sigHash))
                {
                    var installerPackageName = packageManager.Call<string>("getInstallerPackageName", packageName);
                    // Passes only when the installer package name is non-null and starts with the
                    // given prefix.
                    finishedValidation = (installerPackageName != null && installerPackageName.StartsWith("com.android.vending"));
                }
            }
        }

        // On failure the shared panel shows the "drm" text. The button's first persistent listener
        // is switched off and its runtime listeners are replaced, so a click only hides the panel.
        if (!finishedValidation)
        {
            warningMessageObject.SetActive(true);
            warningMessageText.entry = "drm";
            warningMessageText.group = "drm";
            warningMessageText.TranslationChanged();
            buttonText.group = "common";
            buttonText.entry = "ok";
            buttonText.TranslationChanged();

            var button = buttonText.GetComponentInParent<Button>();
            button.onClick.SetPersistentListenerState(0, UnityEngine.Events.UnityEventCallState.Off);
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                warningMessageObject.SetActive(false);
            });

            while(warningMessageObject.activeSelf)
                yield return null;

            // Runs after the panel closes: opens the store page for this bundle identifier and
            // quits. finishedValidation stays false, so the loading coroutines never continue.
            Application.OpenURL("https://play.google.com/store/apps/details?id="+Application.bundleIdentifier);
            Application.Quit();
        }
    }

    public static void DownloadBundlesInBackground()
    {
        // Starts only on a local-area network, and passes the static callbacks above so the
        // download keeps to that network.
        if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            Debug.Log("Downloading additional bundles from server");
            AssetBundlesManager.Instance.DownloadBundlesInBackground(GetBundlesToDownloadInBackground(), CheckBackgroundConnectivity, CheckBackgroundErrors);
        }
    }

    public IEnumerator DownloadObbFiles()
    {
        Debug.Log("DownloadObbFiles");

        // Progress moves 0.1 → 0.3 → 0.4 → 0.7 → 1 as the stages below finish.
        UpdateProgress(0.1f);

        string apkPath = Application.dataPath;
        AndroidJavaObject current_activity = null;

        using(AndroidJavaClass unity_player = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) 
        {
            current_activity = unity_player.GetStatic<AndroidJavaObject>("currentActivity");

            var applicationInfo = current_activity.Call<AndroidJavaObject>("getApplicationInfo");
            // sourceDir is the path of the installed APK. Files inside it are read through a
            // jar:file URL, where "!/" separates the archive from the entry inside it.
            apkPath = applicationInfo.Get<string>("sourceDir");
        }


        string obbInfoFile = "jar:file://" + apkPath + "!/assets/obb.json";
        Debug.LogFormat("Obb info path: {0}", obbInfoFile);

        Dictionary<string, ObbData> obbInfo = null;
        using (WWW www = new WWW(obbInfoFile))
        {
            while (!www.isDone)
                yield return null;

            Debug.LogFormat("Read from www: {0}", www.text);

            // A read error is only logged, and parsing still runs on whatever text came back.
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogErrorFormat("WWW error: {0}", www.error);
            }

            var jsonData = Json.Decode(www.text) as Dictionary<string, object>;
            obbInfo = jsonData.ToDictionary(entry => entry.Key, entry => ObbData.FromJsonDict(entry.Key, entry.Value as Dictionary<string, object>));

            foreach(var obb in obbInfo.Values)
            {
                // Downloadable entries get a version prefix on their file name. For example,
                // version 3 with "islands.obb" becomes "3.islands.obb". The base entry keeps its
                // name.
                obb.fileName = GetObbName(obb);
            }
        }

        var obbPackage = current_activity.Call<string>("getPackageName");
        current_activity.Dispose();

        var obbPath = GetExpansionFilePath(obbPackage);
        Debug.LogFormat("Obb path: {0}", obbPath);

        UpdateProgress(0.3f);
        yield return null;

        // The base file is the first entry with downloadable false. First throws if no such entry
        // exists.
        var baseObb = obbInfo.Values.First(data => !data.downloadable);
        bool obbVerified = false;
        bool missingPermissions = false;
        // Any exception from Verify is taken to mean storage access is missing, and starts the
        // permission flow below.
        try
        {
            obbVerified = baseObb.Verify(obbPath);
        }
        catch
        {
            missingPermissions = true;
        }

        if (missingPermissions)
        {
            // Explains the request on the panel, then asks for the permission in a loop until it
            // is granted. After each denial, shown by the second callback, it displays
            // "permissionError" and asks again.
            if (!UniAndroidPermission.IsPermitted(AndroidPermission.WRITE_EXTERNAL_STORAGE))
            {
                checkingPermissions = true;

                //Display custom UI to get user intent.
                warningMessageObject.SetActive(true);
                warningMessageText.entry = "permissionReason";
                warningMessageText.TranslationChanged();
                buttonText.entry = "permissionButton";
                buttonText.TranslationChanged();

                while (warningMessageObject.activeSelf)
                    yield return null;

                bool waiting;
                bool showError;
                do
                {
                    waiting = true;
                    showError = false;

                    UniAndroidPermission.RequestPremission(AndroidPermission.WRITE_EXTERNAL_STORAGE, () =>
                    {
                        waiting = false;
                    }, () =>
                    {
                        showError = true;
                        waiting = false;
                    });

                    while (waiting)
                        yield return null;

                    if (showError)
                    {
                        warningMessageObject.SetActive(true);
                        warningMessageText.entry = "permissionError";
                        warningMessageText.TranslationChanged();
                        buttonText.entry = "permissionButton";
                        buttonText.TranslationChanged();

                        while (warningMessageObject.activeSelf)
                            yield return null;
                    }
                }
                while (!UniAndroidPermission.IsPermitted(AndroidPermission.WRITE_EXTERNAL_STORAGE));
                checkingPermissions = false;
            }

            // Verified again, now outside the try, once permission is available.
            obbVerified = baseObb.Verify(obbPath);
        }

        if (!obbVerified)
        {
            // Calls FetchOBB, waits one frame and verifies again, repeating until the base file
            // verifies.
            do
            {
                Debug.Log("Base obb needs redownload");
                GooglePlayDownloader.FetchOBB();
                yield return null;
            }
            while (!baseObb.Verify(obbPath));
        }

        Debug.Log("Base obb downloaded!");

        string obbSplitPath = Path.Combine(Application.persistentDataPath, "Obb");
        // Split bundles live in persistentDataPath/Obb. Any file there whose name is not a
        // fileName from the metadata, base name included, is deleted.
        var validBundles = obbInfo.Values.Select(entry => entry.fileName).ToArray();

        var obbSplitPathInfo = new DirectoryInfo(obbSplitPath);
        if (obbSplitPathInfo.Exists)
        {
            foreach(var entry in obbSplitPathInfo.GetFiles())
            {
                if (Array.IndexOf(validBundles, entry.Name) < 0)
                {
                    entry.Delete();
                }
            }
        }
        else
        {
            try
            {
                obbSplitPathInfo.Create();
            }
            catch { }
        }

        var obbPathInfo = new DirectoryInfo(obbPath);
        if (obbPathInfo.Exists)
        {
            // Only the base file is kept in the expansion folder; every other file there is
            // deleted.
            foreach (var entry in obbPathInfo.GetFiles())
            {
                if (entry.Name != baseObb.fileName)
                {
                    entry.Delete();
                }
            }
        }
        else
        {
            try
            {
                obbPathInfo.Create();
            }
            catch { }
        }


        UpdateProgress(0.4f);
        yield return null;

        var assetBundleManager = AssetBundlesManager.Instance;

        // Keys and listed files are reduced to names without extension, so "x/forest.bundle"
        // becomes "forest". If the file cannot be read, no dependencies are registered.
        string obbDependencies = "jar:file://" + apkPath + "!/assets/dependecy.json";
        using (var www = new WWW(obbDependencies))
        {
            while (!www.isDone)
                yield return null;

            if (string.IsNullOrEmpty(www.error))
            {
                var deps = new Dictionary<string, HashSet<string>>();
                var data = Json.Decode(www.text) as Dictionary<string, object>;
                foreach(var entry in data)
                {
                    var islandName = Path.GetFileNameWithoutExtension(entry.Key);
                    var dependecies = entry.Value as List<object>;
                    var islandDeps = new HashSet<string>();
                    foreach(string depFile in dependecies)
                    {
                        islandDeps.Add(Path.GetFileNameWithoutExtension(depFile));
                    }

                    deps[islandName] = islandDeps;
                }

                assetBundleManager.MapObbBundlesDependencies(deps);
            }
        }

        foreach (var bundleData in obbInfo.Where(data => data.Value.downloadable))
        {
            // Each downloadable entry is registered under its metadata key, with files expected in
            // the split folder.
            assetBundleManager.MapObbBundle(bundleData.Key, bundleData.Value, obbSplitPath);
        }

        var verifiedBundles = assetBundleManager.GetValidObbFiles();

        UpdateProgress(0.7f);
        yield return null;

        // Starts background downloads only after all bundles are mapped, so the manager knows
        // where each one lives.
        DownloadBundlesInBackground();

        // The base file is listed as a full path. The manager's valid files are appended after it.
        var bundlesToMount = new List<string> {
            Path.Combine(obbPath, baseObb.fileName)
        };

        if (verifiedBundles.Length > 0)
        {
            bundlesToMount.AddRange(verifiedBundles);
        }


        using (AndroidJavaClass activity = new AndroidJavaClass("com.obvodor.gamespack.GameActivity"))
        {
            var unityPlayer = activity.GetStatic<AndroidJavaObject>("sUnityPlayer");

            foreach (var obb in bundlesToMount)
            {
                // Path.Combine returns the second argument unchanged when it is rooted, so
                // absolute entries pass straight through and bare names resolve against obbPath.
                // Missing files are logged and skipped.
                string obbPartPath = Path.Combine(obbPath, obb);
                if (File.Exists(obbPartPath))
                {
                    Debug.LogFormat("Mount obb: {0}", obbPartPath);
                    ObbData.MountObb(obbPartPath, unityPlayer);
                }
                else
                {
                    Debug.LogFormat("Obb file does not exists: {0}", obbPartPath);
                }
            }
        }

                // Mounting does not wait for validation, but loading does.
                while (!finishedValidation)
                    yield return null;

        UpdateProgress(1f);
        Debug.Log("Load game");

        StartCoroutine(LoadCommonBundles());
    }

    private static string GetObbName(ObbData data)
    {
        // Must match the names produced in DownloadObbFiles, because the cleanup pass deletes any
        // file whose name differs.
        if (data.downloadable)
        {
            return string.Format("{0}.{1}", data.version, data.fileName);
        }
        return data.fileName;
    }

    /// <summary>
    /// Returns "&lt;external storage&gt;/Android/obb/&lt;package&gt;", or null when external
    /// storage is not mounted.
    /// </summary>
    private static string GetExpansionFilePath(string obbPackage)
    {
        using (AndroidJavaClass environment = new AndroidJavaClass("android.os.Environment"))
        {
            if (environment.CallStatic<string>("getExternalStorageState") != Environment_MEDIA_MOUNTED)
                return null;

            using (var directory = environment.CallStatic<AndroidJavaObject>("getExternalStorageDirectory"))
            {
                var path = directory.Call<string>("getPath");
                return string.Format("{0}/{1}/{2}", path, "Android/obb", obbPackage);
            }
        }
    }

    private static string GetOBBPath(string expansionFilePath, string name, int obbVersion, string obbPackage)
    {
        // Example: name "main", version 5, package "a.b" gives "<dir>/main.5.a.b.obb".
        return string.Format("{0}/{3}.{1}.{2}.obb", expansionFilePath, obbVersion, obbPackage, name);
    }

    private void UpdateProgress(float totalPercent)
    {
        progress.fillAmount = totalPercent;
		// Fill amount runs from 0 to 1. The status shows the percentage in fixed-point format, so
		// 0.4 becomes "40.00".
		status.parameters[0] = (totalPercent*100f).ToString("F");
        status.TranslationChanged();
    }

    public IEnumerator LoadCommonBundles()
    {
        // Steps the manager's enumerator once per frame until it finishes, then also waits for
        // validation.
        var progress = AssetBundlesManager.Instance.LoadCommonBundles();
        while (progress.MoveNext())
            yield return null;

        while (!finishedValidation)
            yield return null;

        // A pending notification goes straight to the map it targets and clears the flag, so the
        // splash screen is skipped only once.
        if (NotificationsManager.Instance.SkipSplashScreen)
        {
            NotificationsManager.Instance.SkipSplashScreen = false;
            Managers.SimpleManager<SceneManager>.Instance.ReturnMapType = NotificationsManager.Instance.TargetMapScene;

            StartCoroutine(LoadMainMap());
        }
        else
        {
            StartCoroutine(LoadSplashScreen());
        }
    }

    private IEnumerator LoadSplashScreen()
    {
        var progress = AssetBundlesManager.Instance.LoadMainBundle("splash");
        while (progress.MoveNext())
            yield return null;

        UnityEngine.SceneManagement.SceneManager.LoadScene("splash_screen");
    }

    private IEnumerator LoadMainMap()
    {
        ServerManager.Instance.TweakManagers();

        var cloud = CloudSaveManager.Instance;
        var bundleProgress = AssetBundlesManager.Instance.LoadMainBundle("mainmap");
        IEnumerator cloudProgress = null;

        if (cloud.IsCloudAvaible)
        {
            cloudProgress = cloud.SyncSave(false);
        }


        // Steps both enumerators once each frame and loads the scene only when neither has more
        // work. The cloud sync is absent when cloud is unavailable.
        while (true)
        {
            bool cloudWorking = cloudProgress != null && cloudProgress.MoveNext();
            bool bundleWorking = bundleProgress.MoveNext();

            if (bundleWorking || cloudWorking)
                yield return null;
            else
                break;
        }

        UnityEngine.SceneManagement.SceneManager.LoadScene("main");
    }

    private void ShowMessage(NetworkReachability reachability, float dataToDownload)
	{
		lastReachability = reachability;
		lastError = Error.ConnectivityError;
		// A panel is shown unless on a local-area network, or on carrier data after the user has
		// allowed it. Example: carrier data before consent shows the key
		// "ReachableViaCarrierDataNetwork"; NotReachable always shows.
		bool msg = reachability != NetworkReachability.ReachableViaLocalAreaNetwork && !(allowCellularDownload && reachability == NetworkReachability.ReachableViaCarrierDataNetwork);

        if (!msg)
            return;

        ShowMessage(lastReachability.ToString(), dataToDownload);
	}

	private void ShowMessage(string text, float dataToDownload)
	{
		lastDownloadSize = dataToDownload;

        warningMessageObject.SetActive(true);
		warningMessageText.entry = text;
		warningMessageText.parameters = new string[] { dataToDownload.ToString("F") };
		warningMessageText.TranslationChanged();
		// The button key is the message key plus "Btn", for example "nospaceBtn".
		buttonText.entry = text+"Btn";
		buttonText.TranslationChanged();
	}

    /// <summary>
    /// Always hides the panel. On the carrier-data warning it grants cellular download and lets the
    /// waiting coroutine go on. When offline, or after a download error, it checks the current
    /// reachability again, which may show the panel at once.
    /// </summary>
    public void ButtonClicked()
	{
        warningMessageObject.SetActive(false);
        if (checkingPermissions)
            return;

        if (lastError == Error.ConnectivityError)
        {
            if (lastReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
            {
                allowCellularDownload = true;

                if (GoogleAnalyticsV4.instance != null)
                {
                    GoogleAnalyticsV4.instance.LogEvent(new EventHitBuilder()
                                                        .SetEventCategory("Technical events")
                                                        .SetEventAction("GSM Bundle download")
                                                        .SetEventLabel("Required bundles"));
                }
            }
            else if (lastReachability == NetworkReachability.NotReachable)
            {
                if (GoogleAnalyticsV4.instance != null)
                {
                    GoogleAnalyticsV4.instance.LogEvent(new EventHitBuilder()
                                                        .SetEventCategory("Technical events")
                                                        .SetEventAction("No internet")
                                                        .SetEventLabel("Required bundles"));
                }
                ShowMessage(Application.internetReachability, lastDownloadSize);
            }
        }
        else
        {
            ShowMessage(Application.internetReachability, lastDownloadSize);
        }
    }
}
