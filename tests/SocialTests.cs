// The social jobs through the sign-in stand-in (stubs/Facebook) and the server's stand-in on a free
// loopback port: sign-in from the map, invites, lives between friends, friends' scores, the king of
// the island and sharing.
using System;
using System.Linq;
using System.Threading;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class SocialTests : IDisposable
    {
        readonly string serverAddress = ServerSDK.SDK.ServerAddress, timeServerUrl = InternetTimeDownloader.timeServerUrl;
        readonly GameServer.Server server = new GameServer.Server();
        readonly FB.User friend = new FB.User { id = "2000", name = "Friend", gender = "female" };

        public SocialTests()
        {
            GameHost.FreshInstall();
            FB.Reset();
            ServerSDK.SDK.ServerAddress = server.Address;
            InternetTimeDownloader.timeServerUrl = server.Address;
        }

        public void Dispose()
        {
            server.Dispose();
            ServerSDK.SDK.ServerAddress = serverAddress;
            InternetTimeDownloader.timeServerUrl = timeServerUrl;
            FB.Reset();
            Application.installedPackages.Clear();
            GameHost.Restart();
        }

        static SocialManager Social { get { return SocialManager.Instance; } }

        static bool Online { get { return Social.CurrentLoginStatus == SocialManager.LoginStatus.Online; } }

        /// <summary>Runs frames until the condition holds, giving the server's answers real time to come.</summary>
        static bool Await(Func<bool> condition)
        {
            for (int i = 0; i < 500 && !condition(); i++)
            {
                Host.Frame();
                Thread.Sleep(10);
            }
            return condition();
        }

        /// <summary>Wakes the game and opens the map at the first island, once the server's messages are in.</summary>
        static MainMap OpenMap()
        {
            MinigameScene.Wake();
            Assert.True(Await(() => MessagesManager.Instance.Messages.Count > 0));
            MinigameScene.Reach(IslandsManager.Instance.firstIsland);
            MinigameScene.OpenMap();
            return UnityEngine.Object.FindObjectOfType<MainMap>();
        }

        /// <summary>The map's Facebook button, clicked; runs until the sign-in (or out) has settled.</summary>
        static void ClickFacebook(MainMap map)
        {
            var button = MinigameScene.ButtonOf(map, "facebook");
            MinigameScene.Click(button);
            Assert.True(Await(() => button.interactable && !Social.IsLoginInProgress));
        }

        [Fact]
        public void TheMapsFacebookButtonSignsInRewardsTheFirstSignInOnceAndSignsOut()
        {
            FB.Friends.Add(friend);
            FB.Requests.Add(new FB.Request { id = "1_1000", from = friend, to = FB.Player, data = "Send:life" });
            var map = OpenMap();
            var facebook = map.GetComponentInChildren<FBButton>();
            var player = PlayerManager.Instance;
            int gold = player.GetGold(), messages = MessagesManager.Instance.GetActiveMessagesCount();

            ClickFacebook(map);
            Assert.True(Online);
            Assert.Equal("Player", Social.CurrentUser.name);
            Assert.Equal(gold + Social.FBConnectReward, player.GetGold());
            Assert.Same(facebook.LogoutIco, facebook.GetComponent<Image>().sprite);
            Assert.Equal((messages + 1).ToString(), map.messagesText.text); // the friend's life, as MainMap loads it

            ClickFacebook(map);
            Assert.Equal(SocialManager.LoginStatus.NotLoggedIn, Social.CurrentLoginStatus);
            Assert.False(FB.IsLoggedIn);
            Assert.Same(facebook.LoginIco, facebook.GetComponent<Image>().sprite);

            ClickFacebook(map); // the server knows the player now: no second reward
            Assert.True(Online);
            Assert.Equal(gold + Social.FBConnectReward, player.GetGold());
            ClickFacebook(map);

            FB.CancelLogin = true;
            ClickFacebook(map);
            Assert.Equal(SocialManager.LoginStatus.NotLoggedIn, Social.CurrentLoginStatus);
            Assert.Null(Social.CurrentUser);
            Assert.Equal(gold + Social.FBConnectReward, player.GetGold());
            Assert.Same(facebook.LoginIco, facebook.GetComponent<Image>().sprite);
            Assert.Empty(Host.Errors);
        }
    }
}
