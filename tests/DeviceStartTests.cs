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
    public class DeviceStartTests : IDisposable
    {
        readonly GameServer.Server server = new GameServer.Server();
        readonly string serverData = GameServer.Server.DataFolder;

        public DeviceStartTests()
        {
            GameHost.FreshInstall();
            // The downloader's singleton, which GameHost.Restart leaves (its field is of the derived type).
            typeof(Managers.SimpleManager<DownloadManager>).GetField("instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
            Host.BuildScene = Start.Scenes.Build;
            // A new device: its storage holds the install's expansion file; no part is downloaded.
            Directory.Delete(AndroidDevice.ExternalStorageDirectory, true);
            if (Directory.Exists(SplitFolder)) Directory.Delete(SplitFolder, true);
        }

        public void Dispose()
        {
            server.Dispose();
            GameServer.Server.DataFolder = serverData;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            GameHost.Restart();
        }

        static string BaseFile { get { return Path.Combine(AndroidDevice.ExpansionFolder, "main.1." + Application.bundleIdentifier + ".obb"); } }

        static string SplitFolder { get { return Path.Combine(Application.persistentDataPath, "Obb"); } }

        static string Part(int island) { return Path.Combine(SplitFolder, "1.island" + island + ".obb"); }

        static Status StatusOf(int island) { return AssetBundlesManager.Instance.GetBundleDownloadStatus("island" + island); }

        /// <summary>The first scene, its managers' bundles served by the test's server.</summary>
        AssetBundlesPreloader StartDevice()
        {
            var preloader = Start.Scenes.BuildFirstScene();
            typeof(AssetBundlesManager).GetField("bundleUrl", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(AssetBundlesManager.Instance, server.Address + "bundles");
            return preloader;
        }

        /// <summary>Runs frames until the condition holds, giving the server's answers real time to come.</summary>
        static bool Await(Func<bool> condition, int maxFrames = 500)
        {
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
            Assert.True(Host.RunUntil(() => AndroidDevice.mounted.Count > 0, 20));

            Assert.Equal(BaseFile, AndroidDevice.mounted[0]);
            for (int i = 3; i <= 7; i++) Assert.Equal(Status.NotDownloaded, StatusOf(i)); // mapped, not downloaded
            Assert.True(preloader.warningMessageObject.activeSelf);
            Assert.Equal(TranslationManager.Instance.GetTranslation("drm", "drm"), preloader.warningMessageText.GetComponent<Text>().text);

            MinigameScene.Click(preloader.buttonText.GetComponentInParent<Button>());
            Host.Frames(2);
            Assert.False(preloader.warningMessageObject.activeSelf);
            Assert.Equal("https://play.google.com/store/apps/details?id=" + Application.bundleIdentifier, Application.lastOpenedURL);
            Assert.True(Application.quitRequested);
            Assert.Equal("", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void ABrokenBaseFileIsFetchedAgainAndTheStartGoesOn()
        {
            File.WriteAllBytes(BaseFile, new byte[] { 1, 2, 3 });

            StartDevice();
            Assert.True(Host.RunUntil(() => AndroidDevice.mounted.Count > 0, 20));

            Assert.Equal(BaseFile, AndroidDevice.mounted[0]);
            Assert.Equal(File.ReadAllBytes(Path.Combine(Application.dataPath, "obb", Path.GetFileName(BaseFile))), File.ReadAllBytes(BaseFile));
            Assert.Equal(Status.NotDownloaded, StatusOf(3));
            Assert.Empty(Host.Errors);
        }
    }
}
