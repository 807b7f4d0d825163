// The start on the device's stand-in (stubs/UnityEngine/Android): the preloader's expansion files,
// its install check's own dialog, and the downloadable parts that the game's server (its stand-in,
// on a free loopback port) serves. The map opens behind the check, as in the other tests.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Status = AssetBundlesManager.BundleDownloadStatus;

namespace Game.Tests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so the constructor and Dispose frame every test.
    /// The constructor clears the device. Dispose puts back the global settings a test may change
    /// and restarts the host, so objects and singletons do not carry over into the next test.
    /// </summary>
    public class DeviceStartTests : IDisposable
    {
        /// <summary>
        /// The server lives only for this test and is disposed in Dispose. Its Address is the base
        /// of the bundle URL set in StartDevice.
        /// </summary>
        readonly GameServer.Server server = new GameServer.Server();
        /// <summary>
        /// Captured before any test repoints GameServer.Server.DataFolder, so Dispose can restore
        /// it after the broken-download test serves from a copy.
        /// </summary>
        readonly string serverData = GameServer.Server.DataFolder;

        public DeviceStartTests()
        {
            // FreshInstall restarts the host and empties the save folder, so every test starts
            // without a save.
            GameHost.FreshInstall();
            Host.BuildScene = Start.Scenes.Build;
            // A new device: its storage holds the install's expansion file; no part is downloaded.
            Directory.Delete(AndroidDevice.ExternalStorageDirectory, true);
            // Downloaded parts live in SplitFolder. Removing it makes every island start as
            // NotDownloaded. The Exists check is needed because Directory.Delete throws on a
            // missing folder.
            if (Directory.Exists(SplitFolder)) Directory.Delete(SplitFolder, true);
        }

        public void Dispose()
        {
            server.Dispose();
            GameServer.Server.DataFolder = serverData;
            // Tests set carrier data or NotReachable. Reachability goes back to the local network,
            // which counts as Wi-Fi in these tests.
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            GameHost.Restart();
        }

        /// <summary>
        /// The expansion file's name is built from the bundle identifier: for an identifier a.b it
        /// is main.1.a.b.obb inside ExpansionFolder.
        /// </summary>
        static string BaseFile { get { return Path.Combine(AndroidDevice.ExpansionFolder, "main.1." + Application.bundleIdentifier + ".obb"); } }

        static string SplitFolder { get { return Path.Combine(Application.persistentDataPath, "Obb"); } }

        /// <summary>
        /// For example, Part(3) is SplitFolder/1.island3.obb. Tests compare mounted paths against
        /// these names.
        /// </summary>
        static string Part(int island) { return Path.Combine(SplitFolder, "1.island" + island + ".obb"); }

        /// <summary>
        /// Looks the status up by bundle name, so island 3 is asked for as "island3".
        /// </summary>
        static Status StatusOf(int island) { return AssetBundlesManager.Instance.GetBundleDownloadStatus("island" + island); }

        /// <summary>The first scene, its managers' bundles served by the test's server.</summary>
        AssetBundlesPreloader StartDevice()
        {
            var preloader = Start.Scenes.BuildFirstScene();
            // bundleUrl is a private instance field, so it is set by reflection on the manager the
            // first scene just created. This points every bundle request at the test server's
            // "bundles" path before any frame runs in this method.
            typeof(AssetBundlesManager).GetField("bundleUrl", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(AssetBundlesManager.Instance, server.Address + "bundles");
            return preloader;
        }

        /// <summary>Runs frames until the condition holds, giving the server's answers real time to come.</summary>
        static bool Await(Func<bool> condition, int maxFrames = 500)
        {
            // The condition is checked before each frame. The 10 ms sleep gives the server's
            // threads real time to answer, so the default 500 frames allow about five seconds. The
            // final check lets a condition that turned true after the last frame still count.
            for (int i = 0; i < maxFrames && !condition(); i++)
            {
                Host.Frame();
                Thread.Sleep(10);
            }
            return condition();
        }

        [Fact]
        public void TheFirstSceneMountsTheVerifiedBaseFileAndTheFailedInstallChecksDialogSendsThePlayerToTheStore()
        {
            var preloader = StartDevice();
            // Waits up to 20 frames for the preloader's first mount.
            Assert.True(Host.RunUntil(() => AndroidDevice.mounted.Count > 0, 20));

            Assert.Equal(BaseFile, AndroidDevice.mounted[0]);
            // Islands 3 to 7 have a known status but nothing downloaded at the start.
            for (int i = 3; i <= 7; i++) Assert.Equal(Status.NotDownloaded, StatusOf(i)); // mapped, not downloaded
            Assert.True(preloader.warningMessageObject.activeSelf);
            // The warning text is the "drm" translation, which shows the install check failed.
            Assert.Equal(TranslationManager.Instance.GetTranslation("drm", "drm"), preloader.warningMessageText.GetComponent<Text>().text);

            // The clicked Button is the parent of the warning's button text. Two frames let the
            // click close the dialog.
            MinigameScene.Click(preloader.buttonText.GetComponentInParent<Button>());
            Host.Frames(2);
            Assert.False(preloader.warningMessageObject.activeSelf);
            // The store page is built from the bundle identifier. The player then quits, and no
            // scene becomes active, so the map never opens.
            Assert.Equal("https://play.google.com/store/apps/details?id=" + Application.bundleIdentifier, Application.lastOpenedURL);
            Assert.True(Application.quitRequested);
            Assert.Equal("", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void ABrokenBaseFileIsFetchedAgainAndTheStartGoesOn()
        {
            // Three bytes in place of the base file make its verification fail at start.
            File.WriteAllBytes(BaseFile, new byte[] { 1, 2, 3 });

            StartDevice();
            Assert.True(Host.RunUntil(() => AndroidDevice.mounted.Count > 0, 20));

            Assert.Equal(BaseFile, AndroidDevice.mounted[0]);
            // After the start, the device file is byte for byte the packaged copy under
            // dataPath/obb with the same name, so it was fetched again.
            Assert.Equal(File.ReadAllBytes(Path.Combine(Application.dataPath, "obb", Path.GetFileName(BaseFile))), File.ReadAllBytes(BaseFile));
            // Repairing the base file does not download any island part.
            Assert.Equal(Status.NotDownloaded, StatusOf(3));
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void OnWiFiThePartsThatTheCurrentAndNextIslandsNeedAreDownloadedVerifiedAndMounted()
        {
            StartDevice();
            MinigameScene.Reach(IslandsManager.Instance.GetIslandData("island2"));

            // Three mounts means the base file plus two parts. IsDownloading turning false shows
            // the queue has drained.
            Assert.True(Await(() => AndroidDevice.mounted.Count == 3 && !AssetBundlesManager.Instance.IsDownloading));
            // Skip(1) drops the base file. OrderBy makes the check independent of which part
            // finished first.
            Assert.Equal(new[] { Part(2), Part(3) }, AndroidDevice.mounted.Skip(1).OrderBy(p => p));
            Assert.Equal(Status.Downloaded, StatusOf(2));
            Assert.Equal(Status.Downloaded, StatusOf(3));
            Assert.Equal(Status.NotDownloaded, StatusOf(4));

            // Behind the check: the map's download indicator rests; the pre-game popup shows the part there.
            MinigameScene.OpenMap();
            // With nothing left to download, the map's indicator image is disabled.
            Assert.False(UnityEngine.Object.FindObjectOfType<DownloadIndicator>().GetComponent<Image>().enabled);
            MinigameScene.Click(MinigameScene.ButtonOfGame("CF"));
            Host.Frames(20);
            var display = MinigameScene.PreGame.bundleStatus;
            // statusIcons is indexed by the status cast to int. The Downloaded icon being shown
            // proves the popup read the status.
            Assert.Same(display.statusIcons[(int)Status.Downloaded], display.targetImage.sprite);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void OffWiFiNothingDownloadsABrokenDownloadIsRetriedOnWiFiAndStopsOffIt()
        {
            // The server's part of island2 is cut short.
            string data = Path.Combine(GameHost.DataFolder, "server");
            // The server's bundles/1 folder is copied into the test's own data folder, so altering
            // island2's part leaves the shared server data untouched.
            Directory.CreateDirectory(Path.Combine(data, "bundles", "1"));
            foreach (var file in Directory.GetFiles(Path.Combine(serverData, "bundles", "1")))
                File.Copy(file, Path.Combine(data, "bundles", "1", Path.GetFileName(file)), true);
            string part2 = Path.Combine(data, "bundles", "1", "island2.obb");
            // 512 zero bytes make every download of island2's part fail verification.
            File.WriteAllBytes(part2, new byte[512]);
            // The server now serves from the copy. Dispose restores the original folder.
            GameServer.Server.DataFolder = data;

            // On carrier data, no part may download at start.
            Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
            StartDevice();
            MinigameScene.Reach(IslandsManager.Instance.GetIslandData("island2"));
            Assert.True(Host.RunUntil(() => AndroidDevice.mounted.Count > 0, 20));
            // Awaiting with 30 frames is expected to fail: no part file appears in SplitFolder.
            Assert.False(Await(() => Directory.EnumerateFiles(SplitFolder).Any(), 30));
            Assert.Single(AndroidDevice.mounted);

            // Behind the check, on the map, on Wi-Fi: the player buys the next island, whose parts
            // and the ones around it download; island2's breaks again and again.
            MinigameScene.OpenMap();
            var ui = UnityEngine.Object.FindObjectOfType<MainUI>();
            var indicator = UnityEngine.Object.FindObjectOfType<DownloadIndicator>();
            // Switching to the local network before the purchase allows the downloads it triggers.
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            // 1000 gold is enough to pay for island3.
            PlayerManager.Instance.AddGold(1000);
            MinigameScene.Click(UnityEngine.Object.FindObjectsOfType<Island>().First(i => i.name == "island3").lockObject.GetComponentInChildren<UnityEngine.EventSystems.EventTrigger>());
            Host.Frame();
            MinigameScene.Click(MinigameScene.ButtonOf(ui.messageBox, "yes"));
            // Parts 3 and 4 mount. island2's part keeps failing, so the work indicator stays
            // active.
            Assert.True(Await(() => AndroidDevice.mounted.Count == 3 && indicator.workIndicator.activeSelf));
            Assert.Equal(new[] { Part(3), Part(4) }, AndroidDevice.mounted.Skip(1).OrderBy(p => p));
            Host.Frames(100);
            // After 100 more frames the manager is still downloading, retrying island2.
            Assert.True(AssetBundlesManager.Instance.IsDownloading);

            // Off Wi-Fi the next break stops it; the indicator tells why, and the player allows mobile data.
            Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
            // The next failure on carrier data shows the indicator's error image.
            Assert.True(Await(() => indicator.GetComponent<Image>().sprite == indicator.errorImage));
            Assert.Equal(AssetBundlesManager.Error.NoGSMPermission, AssetBundlesManager.Instance.CurrentError);
            MinigameScene.Click(indicator.GetComponent<Button>());
            Assert.True(indicator.hintPopup.IsVisible);
            // The real island2 part goes back into the copy before mobile data is allowed, so the
            // next attempt verifies.
            File.Copy(Path.Combine(serverData, "bundles", "1", "island2.obb"), part2, true);
            MinigameScene.Click(indicator.hintPopup.actionObject.GetComponent<Button>());
            // The fourth mount is island2's part, after parts 3 and 4, and the indicator image
            // turns off once nothing remains.
            Assert.True(Await(() => AndroidDevice.mounted.Count == 4 && !indicator.GetComponent<Image>().enabled));
            Assert.Equal(Part(2), AndroidDevice.mounted[3]);
            Assert.Equal(Status.Downloaded, StatusOf(2));
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void WithNoNetworkAGameWhosePartIsMissingWarnsOnTheLoadingScreenAndItsCancelGoesBackToTheMap()
        {
            // Carrier data at start keeps island2's part undownloaded.
            Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
            StartDevice();
            MinigameScene.Reach(IslandsManager.Instance.GetIslandData("island2"));
            Assert.True(Host.RunUntil(() => AndroidDevice.mounted.Count > 0, 20));
            MinigameScene.OpenMap();

            // The network is cut only after the map opens, so starting CF must fail on the loading
            // screen.
            Application.internetReachability = NetworkReachability.NotReachable;
            MinigameScene.Click(MinigameScene.ButtonOfGame("CF"));
            Host.Frames(20);
            MinigameScene.Click(MinigameScene.PreGame.playButton);
            Loading loading = null;
            // The lambda stores the found Loading object so the next lines can read its warning.
            Assert.True(Host.RunUntil(() => (loading = UnityEngine.Object.FindObjectOfType<Loading>()) != null && loading.WarningMessageObject.activeSelf, 300));
            // The warning's entry key names the reachability state.
            Assert.Equal("NotReachable", loading.WarningMessage.entry);
            MinigameScene.Click(MinigameScene.ButtonOf(loading, "cancel"));
            Assert.True(Host.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "main", 300));
            // Cancelling returns to "main" without downloading the part.
            Assert.Equal(Status.NotDownloaded, StatusOf(2));
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void TheUnpackerWritesTheWholeUnpackedFileOrLeavesTheOldOne()
        {
            string folder = Path.Combine(GameHost.DataFolder, "unpack");
            Directory.CreateDirectory(folder);
            string input = Path.Combine(folder, "bundle.gz"), output = Path.Combine(folder, "bundle");
            // Bytes follow i*7%251: for example, i=40 gives 280%251=29. This 20000-byte pattern is
            // repetitive but not uniform.
            var content = Enumerable.Range(0, 20000).Select(i => (byte)(i * 7 % 251)).ToArray();
            using (var gz = new System.IO.Compression.GZipStream(File.Create(input), System.IO.Compression.CompressionLevel.Optimal))
                gz.Write(content, 0, content.Length);

            // The third argument is the expected unpacked size.
            var job = new AssetBundleFileUnpacker(input, output, content.Length);
            // Start begins the job. Update is polled every millisecond until it reports it is
            // done.
            job.Start();
            while (!job.Update()) Thread.Sleep(1);
            Assert.Null(job.Exception);
            Assert.Equal(1f, job.Progress);
            Assert.Equal(content, File.ReadAllBytes(output));

            var broken = File.ReadAllBytes(input);
            // XOR with 0x5a over bytes 20 to 59 corrupts the deflate data beyond gzip's 10-byte
            // header, so decompression fails.
            for (int i = 20; i < 60; i++) broken[i] ^= 0x5a;
            File.WriteAllBytes(input, broken);
            job = new AssetBundleFileUnpacker(input, output, content.Length);
            job.Start();
            while (!job.Update()) Thread.Sleep(1);
            Assert.NotNull(job.Exception);
            // A failed unpack leaves the first run's output unchanged, and the test expects no
            // output+".tmp" file left behind.
            Assert.Equal(content, File.ReadAllBytes(output));
            Assert.False(File.Exists(output + ".tmp"));
        }
    }
}
