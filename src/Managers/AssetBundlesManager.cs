/*
 * Tracks the island content bundles kept as OBB files, works out which ones an island needs, and
 * downloads the missing ones with retries, backup servers and progress reporting. MapObbBundle and
 * MapObbBundlesDependencies fill the pending map and the dependency sets. GetBundlesToDownload,
 * IsBundleValid and GetValidObbFiles check files on disk and drop each verified bundle from the
 * pending map. DownloadAssetBundles and DownloadBundlesInBackground run TrackDownload, which wraps
 * DownloadAssetBundlesInternal to count running downloads, feed listeners and record in
 * CurrentError why a run stopped; the inner loop calls DownloadBundle per bundle and asks the
 * caller's callbacks whether to go on. CloudHelper builds and orders snapshots of the player's
 * totals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DoozyUI;
using Managers;
using UI;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// One shared instance, made on first use of Instance, holds all bundle state. The settings come in
/// through Deserialize, and the cache through SerializeData and DeserializeData.
/// </summary>
[ManagerSaveVersion(3)]
public class AssetBundlesManager : SerializableManager
{
  private static object lockObject = new object();

  private static AssetBundlesManager instance = null;

  /// <summary>
  /// Double-checked lock: the instance is created at most once even when several threads ask first.
  /// Load, LoadData and InitializeWeakFields then run on it in that order.
  /// </summary>
  public static AssetBundlesManager Instance
  {
    get
    {
      if (instance == null)
      {
        lock (lockObject)
        {
          if (instance == null)
          {
            instance = new AssetBundlesManager();
            instance.Load();
            instance.LoadData();
            instance.InitializeWeakFields();
          }
        }
      }
      return instance;
    }
  }

  public IEnumerator LoadGameBundle(string island, string game)
  {
    return LoadBundles(GetRequiredBundlesForGame(island, game), UnloadType.UnloadResources);
  }

  /// <summary>
  /// The game is not used. A game needs the bundles of its island, as GetBundlesForIsland works
  /// them out.
  /// </summary>
  public string[] GetRequiredBundlesForGame(string island, string game)
  {
    return GetBundlesForIsland(island);
  }

  public string[] GetRequiredBundlesForMain(string type)
  {
    return null;
  }

  /// <summary>
  /// Walks the island chain from the first island and keeps the target plus the islands listed as
  /// its dependencies. Example: chain A, B, C, target C, dependencies {A}, gives [A, C]. With no
  /// dependency entry it gives [A, B, C].
  /// </summary>
  public string[] GetBundlesForIsland(string island)
  {
    HashSet<string> dependecies = null;
    // dependecies stays null when the island has no entry, and then every island up to the target
    // is kept.
    obbDependecies.TryGetValue(island, out dependecies);

    var bundles = new List<string>();
    // The walk stops at the target. If the name is not in the chain, the whole chain is walked,
    // and with no dependency entry every island is returned.
    for (var data = IslandsManager.Instance.firstIsland; data != null; data = data.GetNextIsland())
    {
      bool needed = data.name == island;
      if (dependecies == null || needed || dependecies.Contains(data.name))
      {
        bundles.Add(data.name);
      }

      if (needed)
        break;
    }

    return bundles.ToArray();
  }

  public string[] GetBundlesForIsland(IslandsManagerTypes.IslandData islandData)
  {
    return GetBundlesForIsland(islandData.name);
  }

  public string GetBundleName(IslandsManager.GameData game)
  {
    return GetBundleName(game.island.name, game.name);
  }

  /// <summary>
  /// The bundle name is the island's name, whatever the game.
  /// </summary>
  public string GetBundleName(string island, string game)
  {
    return island;
  }

  public void UnloadGameBundle(IslandsManager.GameData game, bool unloadResources)
  {
  }

  public IEnumerator LoadCommonBundles()
  {
    yield break;
  }

  public IEnumerator LoadMainBundle(string type)
  {
    return LoadBundles(GetRequiredBundlesForMain(type), UnloadType.UnloadResources);
  }

  public void UnloadMainBundle(string type, bool unloadResources)
  {
    UnloadBundle(type, unloadResources);
  }

  private IEnumerator LoadBundle(string name)
  {
    yield break;
  }

  public void FreezeBundle(string name)
  {
  }

  public IEnumerator LoadBundles(string[] requiredBundles, UnloadType unloadType)
  {
    yield break;
  }

  private void UnloadBundle(string name, bool unloadResources)
  {
  }

  public enum UnloadType
  {
    NoUnload,
    UnloadBundles,
    UnloadResources,
  }

  [ManagerSerializableField]
  private string bundleUrl;

  /// <summary>
  /// Starts empty, so with no backups a server failure that uses up its retries ends the download.
  /// </summary>
  [ManagerSerializableField]
  private string[] backupBundleUrls = new string[0];

  /// <summary>
  /// How many times a failing server is retried before a backup takes over. The count is traced in
  /// DownloadAssetBundlesInternal.
  /// </summary>
  [ManagerSerializableField]
  private int downloadRetryCount = 3;

  /// <summary>
  /// Bundles keyed by base name that are not yet known to be valid on disk. Each entry is removed
  /// once its file verifies.
  /// </summary>
  private Dictionary<string, GameBundleData.BundleData> obbFilesToDownload = new Dictionary<string, GameBundleData.BundleData>();
  /// <summary>
  /// Maps an island name to the islands it needs. MapObbBundlesDependencies replaces the whole map.
  /// </summary>
  private Dictionary<string, HashSet<string>> obbDependecies = new Dictionary<string, HashSet<string>>();
  /// <summary>
  /// Names waiting for the background loop. Each pass takes a snapshot and clears the list.
  /// </summary>
  private List<string> backgroundDownloadQueue = new List<string>();
  /// <summary>
  /// Set while the background loop runs, so DownloadBundlesInBackground starts at most one.
  /// </summary>
  private Coroutine backgroundDownloadCouroutine = null;

  [ManagerLoadableField]
  private long cacheSizeLimit = long.MaxValue;

  /// <summary>
  /// Kept through SerializeData and DeserializeData. On load, entries are merged into this
  /// dictionary.
  /// </summary>
  [ManagerLoadableField]
  private Dictionary<string, CacheEntry> bundleCache = new Dictionary<string, CacheEntry>();

  [Serializable]
  public class CacheEntry
  {
    /// <summary>
    /// Relative to the app's persistent data folder; FullPath joins the two.
    /// </summary>
    public string fullPath;
    public long size;
    /// <summary>
    /// -1 until a version is set.
    /// </summary>
    public int version = -1;
    public byte[] assiociatedHash;
    public bool required;
    public DateTime lastAccess; // UTC
    public bool compressed = false;

    /// <summary>
    /// lastAccess starts at DateTime.MinValue, so an entry never bumped sorts before every bumped
    /// one.
    /// </summary>
    public CacheEntry()
    {
      fullPath = null;
      size = 0;
      lastAccess = DateTime.MinValue;
    }

    /// <summary>
    /// Stamps lastAccess with the current UTC time through Bump.
    /// </summary>
    public CacheEntry(string fullPath, long size)
    {
      this.fullPath = fullPath;
      this.size = size;
      Bump();
    }

    public string FullPath
    {
      get { return Path.Combine(UnityEngine.Application.persistentDataPath, fullPath); }
    }

    public FileInfo GetFileInfo()
    {
      return new FileInfo(FullPath);
    }

    public bool Exists()
    {
      return File.Exists(FullPath);
    }

    public void Bump()
    {
      lastAccess = DateTime.UtcNow;
    }
  }

  /// <summary>
  /// Reads only the three server settings. A field missing from the data keeps its current value,
  /// such as the default retry count of 3.
  /// </summary>
  public override void Deserialize(Managers.Serialization.Deserializer deserializer)
  {
    if (deserializer.EnterField("bundleUrl"))
    {
      deserializer.Read(out this.bundleUrl);
      deserializer.ExitField();
    }

    if (deserializer.EnterField("backupBundleUrls"))
    {
      var count = deserializer.EnterContainer();
      // The array is reused when the count matches. An element whose EnterElement fails keeps its
      // previous value.
      if (this.backupBundleUrls == null || this.backupBundleUrls.Length != count) { this.backupBundleUrls = new string[count]; }
      for (int i = 0; i < count; ++i)
      {
        if (deserializer.EnterElement())
        {
          deserializer.Read(out this.backupBundleUrls[i]);
          deserializer.ExitElement();
        }
      }
      deserializer.ExitContainer();
      deserializer.ExitField();
    }

    if (deserializer.EnterField("downloadRetryCount"))
    {
      deserializer.Read(out this.downloadRetryCount);
      deserializer.ExitField();
    }


  }

  /// <summary>
  /// Writes the save version first, then the cache size limit. The cache dictionary is written only
  /// when it is not null.
  /// </summary>
  public override void SerializeData(Managers.Serialization.Serializer serializer)
  {
    // serialize version
    serializer.WriteStartField("_version");
    serializer.Write(SaveVersion());
    serializer.WriteEndField();

    serializer.WriteStartField("cacheSizeLimit");
    serializer.Write(this.cacheSizeLimit);
    serializer.WriteEndField();

    if (this.bundleCache != null)

    {
      serializer.WriteStartField("bundleCache");
      serializer.WriteStartDictionary(this.bundleCache.Count);
      foreach (var item in this.bundleCache)
      {
        var dict_key = item.Key;
        var dict_value = item.Value;
        serializer.WriteStartDictionaryEntry();
        serializer.WriteStartDictionaryKey();
        serializer.Write(dict_key);
        serializer.WriteEndDictionaryKey();
        serializer.WriteStartDictionaryValue();
        { Managers.ManagersHelper.Write(serializer, dict_value); }
        serializer.WriteEndDictionaryValue();
        serializer.WriteEndDictionaryEntry();
      }
      serializer.WriteEndDictionary();
      serializer.WriteEndField();
    }
  }

  /// <summary>
  /// Reads back what SerializeData wrote, in the same field order.
  /// </summary>
  public override void DeserializeData(Managers.Serialization.Deserializer deserializer)
  {
    // deserialize version
    int version = -1;
    if (deserializer.EnterField("_version"))
    {
      deserializer.Read(out version);
      deserializer.ExitField();
    }

    // A save of any other version is refused before any field is read, so the fields keep their
    // values.
    if (version != SaveVersion())
      throw new System.IO.IOException();

    if (deserializer.EnterField("cacheSizeLimit"))
    {
      deserializer.Read(out this.cacheSizeLimit);
      deserializer.ExitField();
    }

    if (deserializer.EnterField("bundleCache"))
    {
      var count = deserializer.EnterDictionary();
      // Loaded entries are added to or replace entries in the existing dictionary. Keys found only
      // in memory stay.
      if (this.bundleCache == null) { this.bundleCache = new Dictionary<string, CacheEntry>(); }
      for (int i = 0; i < count; ++i)
      {
        if (deserializer.EnterDictionaryEntry())
        {
          if (deserializer.EnterDictionaryKey())
          {
            string dict_key;
            deserializer.Read(out dict_key);
            deserializer.ExitDictionaryKey();

            if (deserializer.EnterDictionaryValue())
            {
              CacheEntry dict_value;
              this.bundleCache.TryGetValue(dict_key, out dict_value);
              Managers.ManagersHelper.Read(deserializer, out dict_value);
              deserializer.ExitDictionaryValue();

              this.bundleCache[dict_key] = dict_value;
            }
          }
          deserializer.ExitDictionaryEntry();
        }
      }
      deserializer.ExitDictionary();
      deserializer.ExitField();
    }

  }

  public override void ClearWeakFields()
  {

  }

  public override void ClearWeakFieldsCache()
  {

  }

  /// <summary>
  /// Setting up the weak fields only clears them.
  /// </summary>
  public override void InitializeWeakFields()
  {
    ClearWeakFields();
  }


  public override void OnAwake()
  {

  }

  // --- bundles management --- //

  #region bundles management

  public IEnumerable<GameBundleData.BundleData> GetBundlesToDecompress(IEnumerable<string> bundlesToCheck)
  {
    return Enumerable.Empty<GameBundleData.BundleData>();
  }

  public IEnumerator DecompressBundle(GameBundleData.BundleData data)
  {
    yield break;
  }

  /// <summary>
  /// Registers one OBB as a required pending bundle. The last four characters are cut from the
  /// name, e.g. "forest.obb" becomes "forest"; a name shorter than four characters makes Substring
  /// throw.
  /// </summary>
  public void MapObbBundle(string bundleBaseName, ObbData bundleData, string obbPath)
  {
    bundleBaseName = bundleBaseName.Substring(0, bundleBaseName.Length - 4);

    var data = new GameBundleData.BundleData();
    data.fileName = Path.Combine(obbPath, bundleData.fileName);
    data.name = bundleBaseName;
    data.fileSize = bundleData.size;
    data.version = bundleData.version;
    data.downloadHash = bundleData.fileHash;
    data.flags = GameBundleData.BundleFlags.Required;

    // A later mapping of the same name replaces the earlier one.
    obbFilesToDownload[bundleBaseName] = data;
  }

  public void MapObbBundlesDependencies(Dictionary<string, HashSet<string>> dependencies)
  {
    obbDependecies = dependencies;
  }

  /// <summary>
  /// Returns the paths of the pending bundles whose files verify, and drops them from the pending
  /// map. Files that fail are deleted and stay pending.
  /// </summary>
  public string[] GetValidObbFiles()
  {
    // ToArray ends the pass over Values before entries are removed, because changing a Dictionary
    // while enumerating it throws.
    var obbFiles = obbFilesToDownload.Values.Where(bundle => ValidateObb(bundle)).ToArray();
    var names = obbFiles.Select(x => x.name);
    foreach (var name in names)
    {
      obbFilesToDownload.Remove(name);
    }
    return obbFiles.Select(x => x.fileName).ToArray();
  }

  /// <summary>
  /// A file that fails verification is deleted, so a later download starts from nothing.
  /// </summary>
  private static bool ValidateObb(GameBundleData.BundleData obbData)
  {
    var file = new FileInfo(obbData.fileName);
    if (!ObbData.VerifyObb(file, obbData.fileSize, obbData.downloadHash))
    {
      if (file.Exists) file.Delete();
      return false;
    }

    return true;
  }

  public enum BundleDownloadStatus
  {
    Downloaded,
    Downloading,
    NotDownloaded,
  }

  /// <summary>
  /// A name not in the pending map, or a bundled one, counts as Downloaded. An active download is
  /// checked before the file is examined.
  /// </summary>
  public BundleDownloadStatus GetBundleDownloadStatus(string bundleName)
  {
    GameBundleData.BundleData data = GetBundleData(bundleName);
    if (data != null && !data.Bundled)
    {
      if (SimpleManager<DownloadManager>.Instance.IsDownloading(GetBundleDownloadId(bundleName, data.version)))
      {
        return BundleDownloadStatus.Downloading;
      }

      if (!IsBundleValid(data))
      {
        return BundleDownloadStatus.NotDownloaded;
      }
    }

    return BundleDownloadStatus.Downloaded;
  }

  /// <summary>
  /// Example: "forest", version 5 gives "Bundle.forest.5". DownloadBundle uses the same ID, so the
  /// status check can find it.
  /// </summary>
  public string GetBundleDownloadId(string bundleName, int version)
  {
    return string.Format("Bundle.{0}.{1}", bundleName, version);
  }

  /// <summary>
  /// Example: server "s", version 5, name "forest" gives "s/5/forest.obb".
  /// </summary>
  public string GetBundleUrl(string server, string bundleName, int version)
  {
    return string.Format("{0}/{1}/{2}.obb", server, version, bundleName);
  }
  /// <summary>
  /// Names not in the pending map are skipped. Bundles that verify are dropped from it, and only
  /// the others are returned.
  /// </summary>
  public IEnumerable<GameBundleData.BundleData> GetBundlesToDownload(IEnumerable<string> bundles)
  {
    var filter = new List<GameBundleData.BundleData>();
    foreach (var bundle in bundles)
    {
      GameBundleData.BundleData data;
      if (obbFilesToDownload.TryGetValue(bundle, out data))
      {
        if (!ValidateObb(data))
        {
          filter.Add(data);
        }
        else
        {
          obbFilesToDownload.Remove(data.name);
        }
      }
    }
    return filter;
  }

  public IEnumerable<GameBundleData.BundleData> GetBundlesToDownload(bool required)
  {
    return Enumerable.Empty<GameBundleData.BundleData>();
  }

  public delegate IEnumerator ValidateConnectivityDelegate(long remainingDownloadSize);
  public delegate IEnumerator OnDownloadErrorDelegate(Exception exception, long remainingDownloadSize);

  public ManagerCouroutine DownloadAssetBundles(IEnumerable<GameBundleData.BundleData> bundlesToLoad, ValidateConnectivityDelegate validateConnectivity, OnDownloadErrorDelegate onDownloadError, Action<float> progress = null)
  {
    // The list is copied to an array before the coroutine starts, so later changes to the caller's
    // sequence do not reach it.
    return StartManagerCoroutine(TrackDownload(bundlesToLoad.ToArray(), validateConnectivity, onDownloadError, progress));
  }

  public void DownloadBundlesInBackground(IEnumerable<string> bundlesToDownload, ValidateConnectivityDelegate validateConnectivity, OnDownloadErrorDelegate onDownloadError)
  {
    // Names queued while a pass runs are picked up by the loop's next pass.
    backgroundDownloadQueue.AddRange(bundlesToDownload);
    if (backgroundDownloadCouroutine == null)
    {
      backgroundDownloadCouroutine = StartCoroutine(DownloadBundlesInBackgroundInternal(validateConnectivity, onDownloadError));
    }
  }

  private IEnumerator DownloadBundlesInBackgroundInternal(ValidateConnectivityDelegate validateConnectivity, OnDownloadErrorDelegate onDownloadError)
  {
    // Waits a frame first: a pass that ended before its first yield would clear
    // backgroundDownloadCouroutine before StartCoroutine returned and set it, leaving it set for good.
    yield return null;
    bool canceled = false;
    while (backgroundDownloadQueue.Count > 0 && !canceled)
    {
      // Names with no pending data, or whose file already verifies, are left out.
      var pogress = TrackDownload(backgroundDownloadQueue.Select(name => GetBundleData(name)).Where(bundle => bundle != null && !IsBundleValid(bundle)).ToArray(), validateConnectivity, onDownloadError, null, true);
      // Cleared right after the snapshot, so names added during this pass stay queued for the next
      // one.
      backgroundDownloadQueue.Clear();
      while (pogress.MoveNext())
      {
        yield return null;
      }
    }
    backgroundDownloadCouroutine = null;
  }

  /// <summary>
  /// Downloads one bundle into the folder of its target file, renames the result to the bundle's
  /// file name and mounts it. An unknown or already valid bundle finishes at once.
  /// </summary>
  public IEnumerator DownloadBundle(string server, string name, Action<long, long> progressReport = null)
  {
    GameBundleData.BundleData data = GetBundleData(name);
    if (data == null || IsBundleValid(data))
      yield break;

    var downloader = SimpleManager<DownloadManager>.Instance;
    string url = GetBundleUrl(server, name, data.version);
    string downloadId = GetBundleDownloadId(name, data.version);
    string folder = new FileInfo(data.fileName).Directory.FullName;

    Debug.LogFormat("Downloading url: {0}", url);

    // The progress callback gets the bytes so far and the bundle's expected size.
    var download = downloader.DownloadFile(url, folder, DownloadManager.TargetDir.Custom, (int bytesDownloaded) =>
    {
      if (progressReport != null)
      {
        progressReport(bytesDownloaded, data.fileSize);
      }
    }, data.fileSize, downloadId);

    string targetFileName = null;
    // Each step's value is kept if it is a string, so the value of the last step names the
    // downloaded file.
    while (download.MoveNext())
    {
      targetFileName = download.Current as string;
      yield return null;
    }

    if (targetFileName != null)
    {
      // file was downloaded, rename it to the original name
      if (targetFileName != data.fileName)
      {
        string finalName = data.fileName;
        if (File.Exists(targetFileName))
        {
          if (File.Exists(finalName))
          {
            File.Delete(finalName);
          }
          File.Move(targetFileName, finalName);
        }
      }

      if (File.Exists(data.fileName))
      {
        ObbData.MountObb(data.fileName);
      }
      else
      {
        // Thrown from inside the iterator, so it reaches the caller at MoveNext, where
        // DownloadAssetBundlesInternal catches it.
        throw new DownloadManager.DownloadException(null);
      }
    }
  }

  /// <summary>
  /// Downloads the bundles one at a time and yields the overall progress as a float. A false from
  /// either callback ends the whole run; other callback values are passed up as progress.
  /// </summary>
  private IEnumerator DownloadAssetBundlesInternal(GameBundleData.BundleData[] bundlesToLoad, ValidateConnectivityDelegate validateConnectivity, OnDownloadErrorDelegate onDownloadError, Action<float> progressAction)
  {
    // The total of all bundle sizes. The remaining size passed to the callbacks is this minus what
    // has finished.
    long totalDownloadedSize = bundlesToLoad.Sum(bundle => bundle.fileSize);
    long downloadedSize = 0;
    var url = bundleUrl;
    int downloadRetry = downloadRetryCount;
    int currentBackupStorage = 0;

    float progress = 0.0f;

    foreach (var bundle in bundlesToLoad)
    {
      // Connectivity is checked again before each bundle.
      IEnumerator validateCouroutine = validateConnectivity(totalDownloadedSize - downloadedSize);
      while (validateCouroutine.MoveNext())
      {
        if (validateCouroutine.Current is bool)
        {
          bool result = (bool)validateCouroutine.Current;
          if (!result)
            yield break;
        }

        yield return progress;
      }

      Debug.LogFormat("Start downloading bundle: {0}", bundle.name);

      Exception lastDownloadException = null;
      // The same bundle is tried again until one attempt ends without an exception, or a callback
      // or the retry limit ends the run.
      do
      {
        lastDownloadException = null;
        long bundleDownloadProgress = 0;
        IEnumerator download = null;
        try
        {
          download = DownloadBundle(url, bundle.name, (long downloaded, long total) =>
          {
            bundleDownloadProgress = downloaded;
            // Example: total 150, finished bundles 100, 20 bytes of the current one gives 120 /
            // 150 = 0.8.
            progress = (downloadedSize + downloaded) / (float)totalDownloadedSize;
            if (progressAction != null)
            {
              progressAction(progress);
            }
          });
        }
        catch (Exception e)
        {
          lastDownloadException = e;
        }

        if (download != null && lastDownloadException == null)
        {
          while (true)
          {
            try
            {
              if (!download.MoveNext())
              {
                break;
              }
            }
            catch (Exception e)
            {
              lastDownloadException = e;
              break;
            }


            yield return progress;
          }
        }

        if (lastDownloadException != null)
        {
          Debug.LogErrorFormat("Exception: {0}\n{1}", lastDownloadException.Message, lastDownloadException.StackTrace);
          // The error callback decides first. A false from it ends the run before any retry
          // counting.
          IEnumerator error = onDownloadError(lastDownloadException, totalDownloadedSize - downloadedSize);

          while (error.MoveNext())
          {
            if (error.Current is bool)
            {
              bool result = (bool)error.Current;
              if (!result)
                yield break;
            }

            yield return progress;
          }
          var e = lastDownloadException as DownloadManager.DownloadException;
          // Retries are counted only when nothing of the bundle arrived, the failure may be the
          // server's, and a network is reachable. Other failures retry without limit while the
          // callback allows.
          if (bundleDownloadProgress == 0 && e != null && e.IsPossibleServerError && Application.internetReachability != NetworkReachability.NotReachable)
          {
            // Post-decrement: with a count of 3, failures leave 2, 1, 0, and the fourth failure
            // finds 0. That resets the count and moves to a backup.
            if (downloadRetry-- == 0)
            {

              downloadRetry = this.downloadRetryCount;

              if (this.backupBundleUrls != null && this.backupBundleUrls.Length > 0)
              {
                // With 2 backups, the first two switches pass (0 and 1 are below 2) and the third
                // (2) ends the run.
                if (currentBackupStorage++ >= this.backupBundleUrls.Length)
                  yield break;
                // The backup is picked with RandomElement, so the same server may be picked again.
                url = this.backupBundleUrls.RandomElement();
              }
              else
              {
                yield break;
              }
            }
          }
        }

      } while (lastDownloadException != null);


      downloadedSize += bundle.fileSize;
      progress = downloadedSize / (float)totalDownloadedSize;
      Debug.LogFormat("Finished downloading bundle: {0}", bundle.name);
    }
  }

  /// <summary>
  /// Null for names not in the pending map, either because they were never mapped or because they
  /// already verified.
  /// </summary>
  public GameBundleData.BundleData GetBundleData(string name)
  {
    GameBundleData.BundleData result;
    obbFilesToDownload.TryGetValue(name, out result);
    return result;
  }
  public bool IsBundleValid(string name)
  {
    return IsBundleValid(GetBundleData(name));
  }

  /// <summary>
  /// A null bundle counts as valid, since there is nothing to download. A file that verifies is
  /// dropped from the pending map; one that fails is deleted.
  /// </summary>
  private bool IsBundleValid(GameBundleData.BundleData data)
  {
    if (data == null)
      return true;

    var file = new FileInfo(data.fileName);
    if (file.Exists)
    {
      if (ObbData.VerifyObb(file, data.fileSize, data.downloadHash))
      {
        obbFilesToDownload.Remove(data.name);
        return true;
      }
      file.Delete();
    }

    return false;
  }
  #endregion //bundles management

  #region download state

  /// <summary>
  /// Why the last download stopped before all its bundles were there.
  /// </summary>
  public enum Error
  {
    NoError,
    /// <summary>No network was reachable.</summary>
    NoInternet,
    /// <summary>Only the carrier's data network was reachable and downloading over it was not allowed.</summary>
    NoGSMPermission,
    /// <summary>The bundle could not be written: any failure that is not a DownloadException, as the download callers take it.</summary>
    NoDiskSpaceError,
    /// <summary>A broken download, or the servers' retries ran out.</summary>
    UnknownError,
  }

  /// <summary>
  /// Raised and lowered by TrackDownload, so background and scene downloads together count here.
  /// </summary>
  private int runningDownloads = 0;
  private readonly List<IDownloadStatusUpdate> downloadListeners = new List<IDownloadStatusUpdate>();
  /// <summary>
  /// Starts as an empty group, so AddListener has a group to join before any download has run.
  /// </summary>
  private DownloadListenerGroup downloadGroup = new DownloadListenerGroup(new DownloadItemData[0]);

  // The bundles a background download left when an error stopped it, and the callbacks it ran
  // with, so ClearDownloadError can start it again.
  private List<string> stoppedBackgroundBundles = null;
  private ValidateConnectivityDelegate stoppedValidateConnectivity;
  private OnDownloadErrorDelegate stoppedOnDownloadError;

  /// <summary>
  /// The error that stopped the last download; NoError once a download starts or ends well, or after
  /// ClearDownloadError.
  /// </summary>
  public Error CurrentError { get; private set; }

  /// <summary>
  /// Set when the player accepts downloading over the carrier's data network. While it is set, a
  /// download's connectivity check passes on that network without asking. Kept for this run of the
  /// game only.
  /// </summary>
  public bool AllowGSMDownload { get; set; }

  /// <summary>
  /// True while a download (in the background or for a scene) runs.
  /// </summary>
  public bool IsDownloading
  {
    get { return runningDownloads > 0; }
  }

  /// <summary>
  /// The listener is told of the download that runs now (at once, with its size) and of every later
  /// one, until removed. Adding it again does nothing.
  /// </summary>
  public void AddListener(IDownloadStatusUpdate listener)
  {
    if (!downloadListeners.Contains(listener))
    {
      downloadListeners.Add(listener);
    }
    downloadGroup.AddListener(listener);
  }

  public void RemoveListener(IDownloadStatusUpdate listener)
  {
    downloadListeners.Remove(listener);
    downloadGroup.RemoveListener(listener);
  }

  /// <summary>
  /// Forgets the error, and starts again the background download that it stopped, with the bundles
  /// it had left.
  /// </summary>
  public void ClearDownloadError()
  {
    CurrentError = Error.NoError;
    if (stoppedBackgroundBundles != null)
    {
      var bundles = stoppedBackgroundBundles;
      // Cleared before the restart, so the list is used once and a later stop can store its own.
      stoppedBackgroundBundles = null;
      DownloadBundlesInBackground(bundles, stoppedValidateConnectivity, stoppedOnDownloadError);
    }
  }

  /// <summary>
  /// Runs DownloadAssetBundlesInternal while keeping the download state: it counts as running, its
  /// listeners hear the size, the progress and the end, and the reason it stopped early becomes
  /// CurrentError. The connectivity check passes on the carrier's network when AllowGSMDownload is
  /// set. A download that ends without all its bundle files in place, when no callback stopped it,
  /// ran out of server retries.
  /// </summary>
  private IEnumerator TrackDownload(GameBundleData.BundleData[] bundlesToLoad, ValidateConnectivityDelegate validateConnectivity, OnDownloadErrorDelegate onDownloadError, Action<float> progressAction, bool background = false)
  {
    // One item per bundle, in download order, with its dependencies and its index.
    var items = new DownloadItemData[bundlesToLoad.Length];
    for (int i = 0; i < items.Length; ++i)
    {
      items[i] = new DownloadItemData(bundlesToLoad[i], GetBundleDependencies(bundlesToLoad[i].name), i);
      items[i].Index = i;
    }

    var group = new DownloadListenerGroup(items);
    // Replaces the current group, so a listener added during this run joins it.
    downloadGroup = group;
    foreach (var listener in downloadListeners.ToArray())
    {
      group.AddListener(listener);
    }

    CurrentError = Error.NoError;
    // Set by the callbacks wrapped below when a false ends the run, so it holds the first reason
    // known.
    Error failure = Error.NoError;
    runningDownloads++;

    var download = DownloadAssetBundlesInternal(bundlesToLoad,
      remainingDownloadSize => TrackConnectivity(validateConnectivity, remainingDownloadSize, error => failure = error),
      (exception, remainingDownloadSize) => TrackDownloadError(onDownloadError, exception, remainingDownloadSize, error => failure = error),
      progress =>
      {
        ReportDownloadProgress(group, items, progress);
        if (progressAction != null)
        {
          progressAction(progress);
        }
      });

    // Each float step also updates the listeners, alongside the progress callback.
    while (download.MoveNext())
    {
      if (download.Current is float)
      {
        ReportDownloadProgress(group, items, (float)download.Current);
      }
      yield return download.Current;
    }

    runningDownloads--;

    // When every callback allowed the run to go on, missing files mean the run ended after the
    // server retries ran out.
    if (failure == Error.NoError && !bundlesToLoad.All(bundle => File.Exists(bundle.fileName)))
    {
      failure = Error.UnknownError;
    }

    if (failure == Error.NoError)
    {
      foreach (var item in items)
      {
        item.DownloadedData = item.DownloadSize;
        item.Started = true;
      }
      group.OnDownloadFinished();
    }
    else
    {
      CurrentError = failure;
      if (background)
      {
        // Keeps only the bundles whose files are still missing, so a restart does not fetch again
        // what arrived.
        stoppedBackgroundBundles = bundlesToLoad.Where(bundle => !File.Exists(bundle.fileName)).Select(bundle => bundle.name).ToList();
        stoppedValidateConnectivity = validateConnectivity;
        stoppedOnDownloadError = onDownloadError;
      }
      Debug.LogFormat("Bundle download stopped: {0}", failure);
      group.OnError(failure);
    }
  }

  /// <summary>
  /// Passes the caller's check through, except on the carrier network with AllowGSMDownload set,
  /// where it passes at once with true. When the check answers false, the reason is taken from the
  /// current reachability.
  /// </summary>
  private IEnumerator TrackConnectivity(ValidateConnectivityDelegate validateConnectivity, long remainingDownloadSize, Action<Error> onStopped)
  {
    if (AllowGSMDownload && Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
    {
      yield return true;
      yield break;
    }

    IEnumerator check = validateConnectivity(remainingDownloadSize);
    while (check.MoveNext())
    {
      // A false ends the download, which is why it stopped.
      if (check.Current is bool && !(bool)check.Current)
      {
        switch (Application.internetReachability)
        {
          case NetworkReachability.NotReachable:
            onStopped(Error.NoInternet);
            break;
          case NetworkReachability.ReachableViaCarrierDataNetwork:
            onStopped(Error.NoGSMPermission);
            break;
          default:
            onStopped(Error.UnknownError);
            break;
        }
      }
      yield return check.Current;
    }
  }

  /// <summary>
  /// Passes the caller's error handler through. On a false, a failure that is not a
  /// DownloadException counts as a disk error, and a DownloadException is classed by reachability
  /// and GSM permission.
  /// </summary>
  private IEnumerator TrackDownloadError(OnDownloadErrorDelegate onDownloadError, Exception exception, long remainingDownloadSize, Action<Error> onStopped)
  {
    IEnumerator handler = onDownloadError(exception, remainingDownloadSize);
    while (handler.MoveNext())
    {
      if (handler.Current is bool && !(bool)handler.Current)
      {
        if (!(exception is DownloadManager.DownloadException))
          onStopped(Error.NoDiskSpaceError);
        else if (Application.internetReachability == NetworkReachability.NotReachable)
          onStopped(Error.NoInternet);
        else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork && !AllowGSMDownload)
          onStopped(Error.NoGSMPermission);
        else
          onStopped(Error.UnknownError);
      }
      yield return handler.Current;
    }
  }

  /// <summary>
  /// Spreads the bytes done (progress of the whole download) over the bundles in download order, so
  /// earlier bundles are full, then tells the listeners.
  /// </summary>
  private static void ReportDownloadProgress(DownloadListenerGroup group, DownloadItemData[] items, float progress)
  {
    long total = items.Sum(item => item.DownloadSize);
    // Progress is clamped to 0..1 first, so no item is given more than its size.
    long done = (long)Math.Round(Mathf.Clamp01(progress) * (double)total);
    foreach (var item in items)
    {
      long part = Math.Min(item.DownloadSize, Math.Max(0, done));
      item.DownloadedData = part;
      // Once an item is marked as started, it stays started.
      item.Started = item.Started || part > 0;
      done -= part;
    }
    group.Update();
  }

  /// <summary>
  /// Gives an empty array when the bundle has no dependency entry or its set is null.
  /// </summary>
  private string[] GetBundleDependencies(string bundleName)
  {
    HashSet<string> dependencies;
    if (obbDependecies != null && obbDependecies.TryGetValue(bundleName, out dependencies) && dependencies != null)
      return dependencies.ToArray();
    return new string[0];
  }

  #endregion //download state

  #region manager boilerplate 

  /// <summary>
  /// Read-only views of the server settings loaded by Deserialize.
  /// </summary>
  public string[] BackupBundlesURLs { get { return this.backupBundleUrls; } }
  public string BundleURL { get { return this.bundleUrl; } }
  public int DownloadRetries { get { return this.downloadRetryCount; } }

  #endregion //manager boilerplate 
}

namespace Managers
{
  public static class CloudHelper
  {
    /// <summary>
    /// A fresh snapshot of PlayerManager's totals on each read.
    /// </summary>
    public static CloudDescription CurrentSaveDesctiption
    {
      get
      {
        var description = new CloudDescription();
        var manager = PlayerManager.Instance;
        description.totalPurchases = manager.TotalPurchases;
        description.totalSpentGold = manager.TotalSpentGold;
        description.TotalStars = manager.TotalStars;
        description.totalGameTime = manager.TotalGameTime;

        return description;
      }
    }

    /// <summary>
    /// Save summaries ordered by progress, compared on their totals.
    /// </summary>
    public class CloudDescription : IComparable<CloudDescription>, IEquatable<CloudDescription>
    {
      public ulong totalPurchases;
      public ulong totalSpentGold;
      public int TotalStars;
      public TimeSpan totalGameTime;

      /// <summary>
      /// A field missing from the data keeps its current value.
      /// </summary>
      public void Deserialize(Managers.Serialization.Deserializer deserializer)
      {
        if (deserializer.EnterField("totalPurchases"))
        {
          deserializer.Read(out this.totalPurchases);
          deserializer.ExitField();
        }

        if (deserializer.EnterField("totalSpentGold"))
        {
          deserializer.Read(out this.totalSpentGold);
          deserializer.ExitField();
        }

        if (deserializer.EnterField("TotalStars"))
        {
          deserializer.Read(out this.TotalStars);
          deserializer.ExitField();
        }

        if (deserializer.EnterField("totalGameTime"))
        {
          deserializer.Read(out this.totalGameTime);
          deserializer.ExitField();
        }

      }

      public void Serialize(Managers.Serialization.Serializer serializer)
      {
        serializer.WriteStartField("totalPurchases");
        serializer.Write(this.totalPurchases);
        serializer.WriteEndField();

        serializer.WriteStartField("totalSpentGold");
        serializer.Write(this.totalSpentGold);
        serializer.WriteEndField();

        serializer.WriteStartField("TotalStars");
        serializer.Write(this.TotalStars);
        serializer.WriteEndField();

        serializer.WriteStartField("totalGameTime");
        serializer.Write(this.totalGameTime);
        serializer.WriteEndField();

      }

      /// <summary>
      /// Compares purchases first, then gold spent, stars and game time; the first difference
      /// decides. Example: 5 purchases beats 4 whatever the other totals.
      /// </summary>
      public int CompareTo(CloudDescription other)
      {
        int result;
        result = totalPurchases.CompareTo(other.totalPurchases);
        if (result != 0)
        {
          return result;
        }

        result = totalSpentGold.CompareTo(other.totalSpentGold);
        if (result != 0)
        {
          return result;
        }

        result = TotalStars.CompareTo(other.TotalStars);
        if (result != 0)
        {
          return result;
        }

        result = totalGameTime.CompareTo(other.totalGameTime);
        if (result != 0)
        {
          return result;
        }

        return 0;
      }

      public bool Equals(CloudDescription other)
      {
        // The null check comes first because CompareTo reads the other summary's fields.
        if (other == null) { return false; }
        return CompareTo(other) == 0;
      }
    }

  }
}
