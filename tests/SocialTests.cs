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
    /// <summary>
    /// Every test starts with the sign-in state reset, the player set as the signing-in user, a new
    /// device and the server address and time server URL pointed at one local server. That server
    /// lives for the whole test, so separate devices in one test share it. Dispose undoes each of
    /// these steps and also clears the installed packages that the share test adds.
    /// </summary>
    public class SocialTests : IDisposable
    {
        readonly string serverAddress = ServerSDK.SDK.ServerAddress, timeServerUrl = InternetTimeDownloader.timeServerUrl;
        readonly GameServer.Server server = new GameServer.Server();
        /// <summary>
        /// The two users that the tests pass between devices; SignIn chooses which of them is
        /// signed in.
        /// </summary>
        readonly FB.User player = new FB.User { id = "1000", name = "Player" }, friend = new FB.User { id = "2000", name = "Friend", gender = "female" };

        public SocialTests()
        {
            // Reset comes before Player is set, so the reset does not clear it.
            FB.Reset();
            FB.Player = player;
            // NewDevice logs out, so the test starts with nobody signed in even though Player is
            // set.
            NewDevice();
            ServerSDK.SDK.ServerAddress = server.Address;
            // The time requests go to the same local server as everything else.
            InternetTimeDownloader.timeServerUrl = server.Address;
        }

        public void Dispose()
        {
            server.Dispose();
            ServerSDK.SDK.ServerAddress = serverAddress;
            InternetTimeDownloader.timeServerUrl = timeServerUrl;
            FB.Reset();
            // Clears the Facebook app entry that the share test adds.
            Application.installedPackages.Clear();
            GameHost.Restart();
        }

        /// <summary>A first start on another device: no save, nobody signed in to Facebook or to the
        /// server.</summary>
        static void NewDevice()
        {
            // FreshInstall clears the save but leaves the server alone, so what one device sent is
            // still there for the next.
            GameHost.FreshInstall();
            FB.LogOut();
        }

        /// <summary>A first start on a device of who, whose friends play too: signed in from the map.</summary>
        static MainMap SignIn(FB.User who, params FB.User[] friends)
        {
            NewDevice();
            FB.Player = who;
            // Replaces the friends list rather than adding to it.
            FB.Friends = friends.ToList();
            var map = OpenMap();
            ClickFacebook(map);
            // The sign-in must end online, or the test fails here.
            Assert.True(Online);
            return map;
        }

        /// <summary>The friends' requests in the map's messages window, opened.</summary>
        static FBItemEntry[] Requests(MainMap map)
        {
            map.ShowMessages();
            Host.Frames(2);
            // Only the request entries are taken; other messages in the window are left out.
            return map.messagesWindow.entriesContainer.GetComponentsInChildren<FBItemEntry>();
        }

        /// <summary>The rows of a friends' scores board: each one's place and name, and score.</summary>
        static string[] Rows(FriendsScores board)
        {
            // nameText already holds the place and the name, such as "1. Friend", and the score is
            // appended after a space.
            return board.entriesContainer.GetComponentsInChildren<FriendEntry>().Select(e => e.nameText.text + " " + e.scoreText.text).ToArray();
        }

        /// <summary>The game's high score, sent to the server as a game's end sends it.</summary>
        static void SendHighScore(string game, int score)
        {
            // Setting the high score directly stands in for finishing a game with that score.
            MinigameScene.GameData(game).highScore = score;
            bool sent = false;
            // The true return shows that sending started, and the callback flag shows that the
            // server answered.
            Assert.True(Social.SendAllHighScores(response => sent = true));
            Assert.True(Await(() => sent));
        }

        static SocialManager Social { get { return SocialManager.Instance; } }

        static bool Online { get { return Social.CurrentLoginStatus == SocialManager.LoginStatus.Online; } }

        /// <summary>Runs frames until the condition holds, giving the server's answers real time to come.</summary>
        static bool Await(Func<bool> condition)
        {
            // At most 500 passes of one frame plus 10 ms, about five seconds of real time, and the
            // condition is checked again at the end.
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
            // Waiting for the server's messages before opening the map makes the badge counts
            // include them.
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
            // The button turns interactable again and the login flag clears once a sign-in or
            // sign-out has settled.
            Assert.True(Await(() => button.interactable && !Social.IsLoginInProgress));
        }

        [Fact]
        public void TheMapsFacebookButtonSignsInRewardsTheFirstSignInOnceAndSignsOut()
        {
            FB.Friends.Add(friend);
            // A life request from the friend is waiting before the player signs in, so it appears
            // in the badge after sign-in.
            FB.Requests.Add(new FB.Request { id = "1_1000", from = friend, to = player, data = "Send:life" });
            var map = OpenMap();
            var facebook = map.GetComponentInChildren<FBButton>();
            var playerManager = PlayerManager.Instance;
            int gold = playerManager.GetGold(), messages = MessagesManager.Instance.GetActiveMessagesCount();

            ClickFacebook(map);
            Assert.True(Online);
            Assert.Equal("Player", Social.CurrentUser.name);
            // The first sign-in adds FBConnectReward to the gold.
            Assert.Equal(gold + Social.FBConnectReward, playerManager.GetGold());
            Assert.Same(facebook.LogoutIco, facebook.GetComponent<Image>().sprite);
            Assert.Equal((messages + 1).ToString(), map.messagesText.text); // the friend's life, as MainMap loads it

            // A second click on the same button signs out.
            ClickFacebook(map);
            Assert.Equal(SocialManager.LoginStatus.NotLoggedIn, Social.CurrentLoginStatus);
            Assert.False(FB.IsLoggedIn);
            Assert.Same(facebook.LoginIco, facebook.GetComponent<Image>().sprite);

            ClickFacebook(map); // the server knows the player now: no second reward
            Assert.True(Online);
            Assert.Equal(gold + Social.FBConnectReward, playerManager.GetGold());
            // Signs out again so the cancelled sign-in below starts from a logged-out state.
            ClickFacebook(map);

            // The next sign-in is cancelled: the player stays signed out, with no user and no
            // reward.
            FB.CancelLogin = true;
            ClickFacebook(map);
            Assert.Equal(SocialManager.LoginStatus.NotLoggedIn, Social.CurrentLoginStatus);
            Assert.Null(Social.CurrentUser);
            Assert.Equal(gold + Social.FBConnectReward, playerManager.GetGold());
            Assert.Same(facebook.LoginIco, facebook.GetComponent<Image>().sprite);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void AnInviteFromTheScoresBoardIsSentAndTheInvitedPlayerGetsTheInviteRewardOnce()
        {
            FB.Friends.Add(friend);
            var map = OpenMap();
            ClickFacebook(map);
            MinigameScene.Click(MinigameScene.ButtonOfGame("BLO"));
            // The true argument also finds the button while it is inactive, before the board has
            // loaded.
            var invite = MinigameScene.PreGame.scores.facebookInvite.GetComponentInChildren<Button>(true);
            Assert.True(Await(() => invite.gameObject.activeInHierarchy && invite.interactable));
            MinigameScene.Click(invite);
            // Exactly one invite was recorded, and its app link is reused on the next device.
            var sent = Assert.Single(FB.Invites);
            Assert.Equal("adventureplanet://invite", sent.appLinkUrl.OriginalString);
            Assert.Equal("http://127.0.0.1:47080/invite.png", sent.previewImageUrl.ToString()); // the bundled invite image

            // The friend's device, the game opened from the invite.
            NewDevice();
            // Set after NewDevice, which does not clear it, so the new device starts as if opened
            // from the invite.
            FB.AppLink = sent.appLinkUrl.ToString();
            map = OpenMap();
            var welcome = UnityEngine.Object.FindObjectOfType<MainUI>().systemMessagesPopup;
            Assert.True(Host.RunUntil(() => welcome.gameObject.activeSelf, 300));
            Assert.True(Social.WasInvited);
            // Gold is read while the welcome is still showing, so the reward counted is the one
            // given when it closes.
            int gold = PlayerManager.Instance.GetGold();
            MinigameScene.Click(MinigameScene.ButtonOf(welcome, "close"));
            Host.Frames(2);
            // Closing the welcome adds InviteReward.
            Assert.Equal(gold + Social.InviteReward, PlayerManager.Instance.GetGold());

            MinigameScene.OpenMap(); // the welcome does not come back
            Host.Frames(20);
            // Twenty frames later the welcome has not come back and the reward was not given a
            // second time.
            Assert.False(UnityEngine.Object.FindObjectOfType<MainUI>().systemMessagesPopup.gameObject.activeSelf);
            Assert.Equal(gold + Social.InviteReward, PlayerManager.Instance.GetGold());
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void AFriendGivesTheLifeThePlayerBegsForOnceADayAndThePlayerTakesIt()
        {
            var map = SignIn(player, friend);
            MinigameScene.Click(MinigameScene.ButtonOf(map, "buyLifes"));
            Host.Frames(5);
            // Asking friends sends a request, and the only one recorded goes to the friend.
            MinigameScene.Click(MinigameScene.ButtonOf(map.shop, "askFriends"));
            Host.Frames(2);
            Assert.Equal(friend.id, Assert.Single(FB.Requests).to.id);

            // The friend's device signs in, with the player as the friend's friend.
            map = SignIn(friend, player);
            // The badge is one above the active messages because of the player's ask.
            Assert.Equal((MessagesManager.Instance.GetActiveMessagesCount() + 1).ToString(), map.messagesText.text);
            var ask = Assert.Single(Requests(map));
            Assert.Equal("Player asks you for a life", ask.text.GetComponent<Text>().text);
            // Before accepting, the friend has not sent the player a life.
            Assert.False(Social.LifeSent(player.id));
            MinigameScene.Click(map.messagesWindow.acceptButton);
            // Accepting marks a life as sent to the player's id, but not to the friend's own.
            Assert.True(Social.LifeSent(player.id)); // until the day ends
            Assert.False(Social.LifeSent(friend.id));
            Assert.DoesNotContain(FB.Requests, r => r.to == friend);

            map = SignIn(player, friend);
            // Losing a life leaves room for the gift.
            PlayerManager.Instance.LoseLife();
            var life = Assert.Single(Requests(map));
            Assert.Equal("Friend sent you a life", life.text.GetComponent<Text>().text);
            MinigameScene.Click(map.messagesWindow.acceptButton);
            // Accepting the gift restores the lives to MaxLifes.
            Assert.Equal(PlayerManager.Instance.MaxLifes, PlayerManager.Instance.GetLifes());
            Assert.Empty(FB.Requests);
            // The accepted request is taken off the server's list and its entry is hidden.
            Assert.False(life.gameObject.activeSelf);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void AfterAGameTheHighScoreGoesToTheServerAndTheBoardsListTheFriendsScores()
        {
            // The friend's device sends a score first, so the player's board has something to
            // list.
            SignIn(friend, player);
            SendHighScore("BLO", 300);

            SignIn(player, friend);
            MinigameScene.Click(MinigameScene.ButtonOfGame("BLO"));
            var popup = MinigameScene.PreGame;
            Assert.True(Await(() => popup.scores.buttonsObject.activeSelf)); // loaded
            // Before playing, the player has no score, so only the friend is listed.
            Assert.Equal(new[] { "1. Friend 300" }, Rows(popup.scores));
            // Switching the tutorial off makes play start the game directly.
            if (popup.tutorialToggle.Selected) MinigameScene.Click(popup.tutorialToggle);
            MinigameScene.Click(popup.playButton);
            Assert.True(Host.RunUntil(() => MinigameScene.Current != null && MinigameScene.Current.isRunning, 300));
            MinigameScene.Current.ChangeScore(500);
            var summary = MinigameScene.RunToSummary();
            Assert.True(Await(() => summary.scores.buttonsObject.activeSelf));
            // The new 500 puts the player above the friend's 300.
            Assert.Equal(new[] { "1. Player 500", "2. Friend 300" }, Rows(summary.scores));
            // The friend's row is the second of the two rows.
            var friendsRow = summary.scores.entriesContainer.GetComponentsInChildren<FriendEntry>()[1];
            MinigameScene.Click(friendsRow.sendButton);
            // The disabled button replaces the send button once the life is sent.
            Assert.True(Await(() => friendsRow.disabledButton.activeSelf)); // sent
            Assert.Equal(friend.id, Assert.Single(FB.Requests).to.id);
            MinigameScene.Click(summary.scores.facebookInvite.GetComponentInChildren<Button>());
            Assert.Single(FB.Invites);

            SocialManager.GameScores scores = null;
            Social.LoadFriendsScores("island1", "BLO", (loaded, error) => scores = loaded);
            Assert.True(Await(() => scores != null));
            // The scores loaded directly come back in the same order as the board, but without the
            // place numbers.
            Assert.Equal(new[] { "Player 500", "Friend 300" }, scores.scores.Select(score => score.user.name + " " + score.score));
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void TheScoresBoardsGoToButtonsScrollItsRowsToThePlayersPlaceAndBackToTheTop()
        {
            var friends = new[] { friend, new FB.User { id = "3000", name = "Second" }, new FB.User { id = "4000", name = "Third" } };
            int[] highScores = { 500, 400, 200 };
            // Each friend signs in on a device of their own and sends a score: 500, 400 and 200.
            for (int i = 0; i < friends.Length; i++)
            {
                SignIn(friends[i], player);
                SendHighScore("BLO", highScores[i]);
            }
            SignIn(player, friends);
            // The player's 300 falls between the friends' scores, putting the player in third
            // place.
            SendHighScore("BLO", 300);
            MinigameScene.Click(MinigameScene.ButtonOfGame("BLO"));
            var board = MinigameScene.PreGame.scores;
            Assert.True(Await(() => board.buttonsObject.activeSelf));
            // The rows are ordered from the highest score down.
            Assert.Equal(new[] { "1. Friend 500", "2. Second 400", "3. Player 300", "4. Third 200" }, Rows(board));
            var scroll = board.GetComponent<ScrollRect>();
            Assert.Equal(1, scroll.verticalNormalizedPosition, 3); // the top, as the rows load

            MinigameScene.Click(MinigameScene.ButtonOf(board, "goToPlayer"));
            Assert.Equal(0.5f, scroll.verticalNormalizedPosition, 3); // the player's row, the third of four
            // 400 is 0.5 times 800, so the content is 800 taller than the view.
            Assert.Equal(400, scroll.content.anchoredPosition.y, 3); // half of what the view hides
            MinigameScene.Click(MinigameScene.ButtonOf(board, "goToFirst"));
            Assert.Equal(1, scroll.verticalNormalizedPosition, 3);
            // Back at the top the content sits at 0.
            Assert.Equal(0, scroll.content.anchoredPosition.y, 3);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void TheKingOfAnIslandIsItsBestPlayerWhomTheMapsKingButtonShowsAndTheKingCollectsHisRewardOnceADay()
        {
            SignIn(friend, player);
            // The friend's 300 makes the friend king of the first island.
            SendHighScore("BLO", 300);

            var map = SignIn(player, friend);
            var button = UnityEngine.Object.FindObjectsOfType<ShowKingButton>().Single(b => b.GetComponentInParent<Island>().name == "island1");
            // The king button fills from the server, so the test waits for the score and the king
            // marker.
            Assert.True(Await(() => button.scoreText.text == "300" && button.kingObject.activeSelf));
            MinigameScene.Click(button);
            Host.Frames(2);
            var king = map.kingOfTheIsland;
            Assert.True(king.popupContents[(int)KingOfIslandState.OtherKing].activeSelf);
            Assert.Equal("Friend\n300", king.OtherKingNameText.text);
            // The player has not played enough games of the island to be ranked.
            Assert.Equal("Play 9 more games of this island to compete", king.OtherKingPlayerNotRankedText.GetComponent<Text>().text);

            // The player's 500 beats the friend's 300.
            SendHighScore("BLO", 500);
            king.Sync(); // the popup's sync
            Assert.True(Await(() => king.popupContents[(int)KingOfIslandState.King].activeSelf));
            Assert.False(king.popupContents[(int)KingOfIslandState.OtherKing].activeSelf);
            Assert.Equal("Player", king.PlayerNameText.text);
            // One rival, the friend, has been beaten.
            Assert.Equal("Rivals: 1", king.competitorsText.GetComponent<Text>().text);
            Assert.Equal("+10", king.rewardText.text); // 10 a friend beaten
            Assert.True(Await(() => button.scoreText.text == "500"));
            int gold = PlayerManager.Instance.GetGold();
            MinigameScene.Click(king.kingRewardButton);
            // The second click gives nothing more: the gold rises by exactly 10.
            MinigameScene.Click(king.kingRewardButton);
            Assert.Equal(gold + 10, PlayerManager.Instance.GetGold());
            Assert.Equal("Come back tomorrow for more", king.kingRewardText.GetComponent<Text>().text);

            king.ClosePopup();
            // Fifty frames after closing, the popup is opened again.
            Host.Frames(50);
            MinigameScene.Click(button);
            Host.Frames(2);
            // The reward stays unavailable for the rest of the day.
            Assert.False(king.kingRewardButton.interactable); // collected today
            Assert.Equal(gold + 10, PlayerManager.Instance.GetGold());
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void TheKingPopupsInviteButtonSendsAnInvite()
        {
            var map = SignIn(player, friend);
            // Opens the first island's king popup while the player signed in has no score.
            MinigameScene.Click(UnityEngine.Object.FindObjectsOfType<ShowKingButton>().Single(b => b.GetComponentInParent<Island>().name == "island1"));
            Host.Frames(2);
            MinigameScene.Click(MinigameScene.ButtonOf(map.kingOfTheIsland, "inviteFriends"));
            Assert.Single(FB.Invites);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void TheShareButtonAfterAHighScoreSharesTheShareCamerasPictureOfTheGamesIconAndScore()
        {
            // Marks the Facebook app as installed; Dispose removes it again.
            Application.installedPackages.Add("com.facebook.katana");
            SignIn(player, friend);
            MinigameScene.Click(MinigameScene.ButtonOfGame("BLO"));
            Host.Frames(20);
            var popup = MinigameScene.PreGame;
            if (popup.tutorialToggle.Selected) MinigameScene.Click(popup.tutorialToggle);
            MinigameScene.Click(popup.playButton);
            Assert.True(Host.RunUntil(() => MinigameScene.Current != null && MinigameScene.Current.isRunning, 300));
            var camera = Start.Scenes.ShareCamera(); // the game's scene holds them
            // The share button is built on the summary and tied to the share camera.
            var share = Start.Scenes.ShareButton(MinigameScene.Current.summaryObject, camera);
            MinigameScene.Current.ChangeScore(500);
            MinigameScene.RunToSummary();
            Assert.True(share.gameObject.activeInHierarchy); // a new high score
            Assert.Equal("Share", share.buttonText.GetComponent<Text>().text);

            MinigameScene.Click(share.GetComponent<Button>());
            // Sharing posts a single photo.
            Assert.True(Host.RunUntil(() => FB.Photos.Count > 0, 10));
            var photo = FB.Photos.Single();
            Assert.Equal("New high score in " + MinigameScene.GameData("BLO").TranslatedName + "!", photo.caption);
            var picture = new Texture2D(1, 1);
            // LoadImage succeeds only if the photo's bytes decode as an image.
            Assert.True(picture.LoadImage(photo.image));
            // The picture has the camera's screenshot width and height.
            Assert.Equal(new[] { camera.screenshotWidth, camera.screenshotHeight }, new[] { picture.width, picture.height });
            // The icon is set to the game that was played.
            Assert.Equal(new[] { "island1", "BLO" }, new[] { camera.icon.islandName, camera.icon.gameName });
            Assert.NotNull(camera.icon.GetComponent<SpriteRenderer>().sprite); // the game's icon, loaded for the picture
            Assert.Equal("500", camera.score.text);
            Host.Frames(2);
            // Two frames after sharing, the temporary Share folder holds no files.
            Assert.Empty(System.IO.Directory.GetFiles(System.IO.Path.Combine(Application.temporaryCachePath, "Share")));
            Assert.Empty(Host.Errors);
        }
    }
}
