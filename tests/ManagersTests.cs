/*
 * Checks that one wake brings up every manager with its bundled data, and that the islands'
 * progress survives a restart. It also checks that a broken save falls back to its backup and then
 * to the defaults, and that bad bundled data opens the corrupted scene. Each test starts from a
 * fresh install and Dispose restarts the host. Scores go into BLO on island1 through SaveData, and
 * a restart plus a wake reads them back from disk. Parallel runs are off for the whole assembly
 * because tests share static instances, save files and Resources.folder.
 */
using System.IO;
using Managers;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>UberManager wakes the managers; their progress is saved, restored and repaired.</summary>
    public class ManagersTests : System.IDisposable
    {
        public ManagersTests() { GameHost.FreshInstall(); }
        public void Dispose() { GameHost.Restart(); }

        static string ActiveScene { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }

        [Fact]
        public void UberManagerWakesEveryManagerWithItsBundledData()
        {
            var uber = GameHost.Wake();

            Assert.Same(uber, UberManager.Instance);
            Assert.All(ManagersHelper.AllManagers, Assert.NotNull);
            Assert.Equal("island1", IslandsManager.Instance.firstIslandName);
            Assert.NotNull(IslandsManager.Instance.GetGameData("island1", "BLO"));
            // Waking alone writes the islands' save, before any score is set.
            Assert.True(File.Exists(GameHost.SaveFile("IslandsManager")));
            Assert.NotEqual("corrupted", ActiveScene);
            Assert.Empty(Host.Errors);
        }

        /// <summary>
        /// Changes BLO's data in memory and saves it, so each call writes one save.
        /// </summary>
        static void Score(int highScore, int stars)
        {
            var game = IslandsManager.Instance.GetGameData("island1", "BLO");
            game.highScore = highScore;
            game.totalStars = stars;
            IslandsManager.Instance.SaveData();
        }

        /// <summary>
        /// The restart drops the managers in memory, so the returned data is whatever the wake
        /// loads from disk.
        /// </summary>
        static IslandsManager.GameData Restarted()
        {
            GameHost.Restart();
            GameHost.Wake();
            return IslandsManager.Instance.GetGameData("island1", "BLO");
        }

        [Fact]
        public void ProgressComesBackFromTheSaveAfterARestart()
        {
            GameHost.Wake();
            Score(1234, 2);

            var game = Restarted();
            Assert.Equal(1234, game.highScore);
            Assert.Equal(2, game.totalStars);
        }

        [Fact]
        public void ABrokenSaveIsRestoredFromItsBackup()
        {
            GameHost.Wake();
            // Two saves are made so the backup holds the earlier one: after the newer save is
            // broken, the test expects 500 and 1 back, not 900 and 2.
            Score(500, 1);
            Score(900, 2);
            string save = GameHost.SaveFile("IslandsManager");
            // Three bytes that cannot be read as a save.
            File.WriteAllBytes(save, new byte[] { 1, 2, 3 });

            var game = Restarted();
            Assert.Equal(500, game.highScore);
            Assert.Equal(1, game.totalStars);
        }

        [Fact]
        public void BrokenSaveAndBackupFallBackToTheBundledDefaults()
        {
            GameHost.Wake();
            Score(500, 1);
            Score(900, 2);
            string save = GameHost.SaveFile("IslandsManager");
            File.WriteAllBytes(save, new byte[] { 1, 2, 3 });
            File.WriteAllBytes(save + ".bak", new byte[] { 4, 5, 6 });

            // Only a restart here, no Wake, and the test expects zeros and both broken files
            // deleted.
            GameHost.Restart();
            var game = IslandsManager.Instance.GetGameData("island1", "BLO");
            Assert.Equal(0, game.highScore);
            Assert.Equal(0, game.totalStars);
            Assert.False(File.Exists(save));
            Assert.False(File.Exists(save + ".bak"));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void MissingOrAlteredBundledDefaultsOpenTheCorruptedScene(bool altered)
        {
            // The folder is "resources-False" or "resources-True". In the False case nothing is
            // copied into it, so the bundled defaults are missing altogether.
            string folder = Path.Combine(GameHost.DataFolder, "resources-" + altered);
            if (altered)
            {
                var original = new DirectoryInfo(Resources.folder);
                foreach (var file in original.GetFiles("*", SearchOption.AllDirectories))
                {
                    string copy = Path.Combine(folder, Path.GetRelativePath(original.FullName, file.FullName));
                    Directory.CreateDirectory(Path.GetDirectoryName(copy));
                    file.CopyTo(copy, true);
                }
                // One changed byte in the islands' data breaks the signature that the game checks.
                string islands = Path.Combine(folder, "Managers", "IslandsManager.bytes");
                byte[] data = File.ReadAllBytes(islands);
                // Flips the lowest bit of the middle byte; for a 10-byte file that is index 5.
                data[data.Length / 2] ^= 1;
                File.WriteAllBytes(islands, data);
            }
            Resources.folder = folder;

            GameHost.Wake();

            Assert.Equal("corrupted", ActiveScene);
        }
    }
}
