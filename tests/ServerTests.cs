// The game's server at work, through its stand-in (stubs/GameServer) on a free loopback port: the
// server's messages on the map, the managers' remote configuration, and the game's own handling of a
// server that is down.
using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each test gets a new instance from xUnit, so the constructor gives every test a fresh
    /// install. The two address fields are captured before any test changes them. Dispose writes
    /// them back and restarts the host, so a test that pointed the game at its own local server
    /// leaves nothing pointed there for the next test.
    /// </summary>
    public class ServerTests : IDisposable
    {
        /// <summary>
        /// Read when the instance is built, which is before StartServer overwrites the settings, so
        /// these hold the values Dispose has to put back.
        /// </summary>
        readonly string serverAddress = ServerSDK.SDK.ServerAddress, timeServerUrl = InternetTimeDownloader.timeServerUrl;
        /// <summary>
        /// Stays null in a test that never calls StartServer.
        /// </summary>
        GameServer.Server server;

        public ServerTests() { GameHost.FreshInstall(); }

        public void Dispose()
        {
            // Only a test that called StartServer has a server to shut down.
            if (server != null) server.Dispose();
            ServerSDK.SDK.ServerAddress = serverAddress;
            InternetTimeDownloader.timeServerUrl = timeServerUrl;
            // The restart comes after the settings are restored, never before.
            GameHost.Restart();
        }

        /// <summary>A server on a free loopback port, the settings pointing at it.</summary>
        void StartServer()
        {
            server = new GameServer.Server();
            // The SDK and the time downloader are both aimed at the same local server, so every
            // request the game makes during the test goes there.
            ServerSDK.SDK.ServerAddress = server.Address;
            InternetTimeDownloader.timeServerUrl = server.Address;
        }

        /// <summary>Runs frames until the condition holds, giving the answers real time to come.</summary>
        static bool Await(Func<bool> condition)
        {
            // At most 500 passes, each one frame plus a 10 ms sleep, so the wait gives up after
            // roughly five seconds of real time plus frame time.
            for (int i = 0; i < 500 && !condition(); i++)
            {
                Host.Frame();
                Thread.Sleep(10);
            }
            // The condition is checked again here, so a false result means the wait ran out rather
            // than that the last pass was skipped.
            return condition();
        }

        [Fact]
        public void TheServersMessagesShowOnTheMapsBadgeAndWindowAndDoTheirActions()
        {
            StartServer();
            MinigameScene.Wake();
            // All three of the server's messages must arrive before the map is opened, so that the
            // badge counts them.
            Assert.True(Await(() => MessagesManager.Instance.Messages.Count == 3));
            MinigameScene.OpenMap();
            var ui = UnityEngine.Object.FindObjectOfType<MainUI>();
            var map = ui.mainMap;

            // The first start's own dialog comes first.
            Assert.True(Host.RunUntil(() => ui.systemMessagesPopup.gameObject.activeSelf, 3000));
            Assert.Equal("Welcome to the islands!", ui.systemMessagesPopup.title.text);
            MinigameScene.Click(MinigameScene.ButtonOf(ui.systemMessagesPopup, "close"));
            // Two frames pass before the badge is read.
            Host.Frames(2);
            Assert.Equal("2", map.messagesText.text); // the contest that ended does not count

            MinigameScene.Click(MinigameScene.ButtonOf(map, "showMessages"));
            Host.Frames(2);
            // The entries come back in the order of the container's children, and the assertions
            // below depend on that order.
            var entries = ui.messages.entriesContainer.GetComponentsInChildren<SystemMessageEntry>();
            Assert.Equal(new[] { "New islands", "Thank you for playing" }, entries.Select(e => e.title.text));
            Assert.Equal(new[] { "Read", "OK" }, entries.Select(e => e.actionText.GetComponent<Text>().text));

            MinigameScene.Click(entries[1].actionButton); // hides the message for good
            // This is checked straight after the click, with no frame run between, so the entry is
            // hidden by the click itself.
            Assert.False(entries[1].gameObject.activeSelf);
            MinigameScene.Click(entries[0].actionButton); // shows its dialog
            Host.Frames(2);
            Assert.Equal("New islands are coming", ui.systemMessagesPopup.title.text);
            MinigameScene.Click(MinigameScene.ButtonOf(ui.systemMessagesPopup, "close"));
            Host.Frames(3);
            // After the dialog closes, the messages window is gone too. The badge drops from 2 to
            // 1 because the message answered with OK is hidden for good.
            Assert.False(ui.messages.gameObject.activeSelf);
            Assert.Equal("1", map.messagesText.text);
            // The test fails if any error was recorded while it ran.
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void TheServersConfigurationTweaksTheManagersBeforeTheMap()
        {
            StartServer();
            GameHost.Wake();
            // The configuration is stored once the PlayerManager key appears, but the 5 shows it
            // has not been applied to the manager yet.
            Assert.True(Await(() => ServerManager.Instance.Configurations.configurations.ContainsKey("PlayerManager")));
            Assert.Equal(5, PlayerManager.Instance.MaxLifes);

            ServerManager.Instance.TweakManagers(); // as the preloader does before it opens the map
            // Only TweakManagers applies the served value, which takes MaxLifes from 5 to 6.
            Assert.Equal(6, PlayerManager.Instance.MaxLifes);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void ALaterStartAsksOnlyForWhatChangedAndKeepsTheCachedConfiguration()
        {
            StartServer();
            GameHost.Wake();
            // lastSynchronization stays at DateTime.MinValue until a synchronization has
            // completed.
            Assert.True(Await(() => ServerManager.Instance.Configurations.lastSynchronization != DateTime.MinValue));
            DateTime firstSynchronization = ServerManager.Instance.Configurations.lastSynchronization;

            // Restart, unlike the constructor's FreshInstall, must keep the saved configuration,
            // and the 6 checked below relies on it.
            GameHost.Restart();
            GameHost.Wake();
            // A strictly later timestamp proves that a second synchronization ran after the
            // restart.
            Assert.True(Await(() => ServerManager.Instance.Configurations.lastSynchronization > firstSynchronization));
            ServerManager.Instance.TweakManagers();
            Assert.Equal(6, PlayerManager.Instance.MaxLifes);
        }

        [Fact]
        public void WithTheServerDownTheGameCarriesOnWithWhatItHas()
        {
            StartServer();
            GameHost.Wake();
            // The messages and the single configured manager are in place before the server goes
            // away.
            Assert.True(Await(() => MessagesManager.Instance.Messages.Count == 3 && ServerManager.Instance.Configurations.configurations.Count == 1));
            Assert.False(ServerSDK.SDK.IsServerDown);

            // The server is shut down before the restart, so the next wake finds nothing listening
            // at the address.
            server.Dispose();
            GameHost.Restart();
            Host.BuildScene = Start.Scenes.Build;
            GameHost.Wake();
            Assert.True(Await(() => ServerSDK.SDK.IsServerDown));
            // The extra 200 ms and two frames give any failed requests still pending time to
            // finish before the kept data is checked.
            Thread.Sleep(200);
            Host.Frames(2);

            // The three messages from the first start are still there with the server unreachable.
            Assert.Equal(3, MessagesManager.Instance.Messages.Count);
            ServerManager.Instance.TweakManagers();
            Assert.Equal(6, PlayerManager.Instance.MaxLifes);
            MinigameScene.OpenMap();
            // The badge shows 2, the same count the map gives while the server is up.
            Assert.Equal("2", UnityEngine.Object.FindObjectOfType<MainMap>().messagesText.text);
            Assert.Empty(Host.Errors);
        }
    }
}
