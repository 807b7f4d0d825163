/*
 * Tests for Google Play Games cloud saves, achievements and leaderboards, run through the test
 * host's frames. Every test begins on a fresh install and ends by restoring internet reachability
 * and restarting. Most tests play BLO from the map to its summary and back, then check the sync
 * icon's sprite. AnotherDevice does a fresh install but keeps the same player object, so the
 * cloud's copy can come back on the map through the watcher's question.
 */
using System;
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Google Play Games: the cloud save (the sync icon of the map and of a game's summary,
    /// the map's cloud button and watcher), achievements and leaderboards; the stand-in's player signs
    /// in unless a test makes it fail.</summary>
    public class CloudTests : IDisposable
    {
        public CloudTests() { GameHost.FreshInstall(); }
        public void Dispose()
        {
            // Reachability is a static on Application and some tests turn it off, so it is reset
            // here or the next test would start offline.
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            GameHost.Restart();
        }

        static string ActiveScene { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }

        /// <summary>
        /// Looked up anew on each use, because reopening the map builds a new MainUI and a stored
        /// one would point at the old scene's object.
        /// </summary>
        static MainUI UI { get { return UnityEngine.Object.FindObjectOfType<MainUI>(); } }

        static IslandsManager.GameData Blo { get { return IslandsManager.Instance.GetGameData("island1", "BLO"); } }

        /// <summary>Whether the sync icon below owner shows the sprite of the state that status picks.</summary>
        static bool Shows(Component owner, Func<SyncStatusIndicator, Sprite> status)
        {
            // The sprite on the indicator's Image is compared by reference with the sprite field
            // that status picks, for example i => i.okStatus.
            var indicator = owner.GetComponentInChildren<SyncStatusIndicator>();
            return indicator.GetComponent<Image>().sprite == status(indicator);
        }

        /// <summary>The same player as before starts the game on another device: a fresh install.</summary>
        static void AnotherDevice(bool signInFails = false)
        {
            var player = PlayGamesPlatform.player;
            GameHost.FreshInstall();
            PlayGamesPlatform.player = player;
            player.signInFails = signInFails;
        }

        static void OpenMap()
        {
            // Reach marks island1 as reached, so the map opens with its game buttons.
            MinigameScene.Wake();
            MinigameScene.Reach(IslandsManager.Instance.firstIsland);
            MinigameScene.OpenMap();
        }

        /// <summary>BLO played from the map to its summary with that score, and back to the map.</summary>
        static void PlayBlo(int score, Action<Summary> onSummary = null)
        {
            MinigameScene.Play("BLO", null).ChangeScore(score);
            var summary = MinigameScene.RunToSummary();
            if (onSummary != null) onSummary(summary);
            // The close button's persistent call quits the game; the loop then waits up to 300
            // frames for the map's scene and its MainUI.
            MinigameScene.Click(MinigameScene.ButtonOf(summary, "close"));
            Assert.True(Host.RunUntil(() => ActiveScene == "main" && UI != null, 300));
            Host.Frames(3);
        }

        /// <summary>The map's cloud button.</summary>
        static void Synchronize() { MinigameScene.Click(UI.transform.Find("cloud").GetComponent<Button>()); }

        /// <summary>Answers the cloud watcher's question with yes, once it asks.</summary>
        static void TakeTheCloudSave()
        {
            // The watcher asks only once the map has checked the cloud, so this waits up to 100
            // frames for the message box to show.
            Assert.True(Host.RunUntil(() => UI != null && UI.messageBox.gameObject.activeSelf, 100));
            Assert.StartsWith("Your cloud save holds more progress", UI.messageBox.text.text);
            MinigameScene.Click(MinigameScene.ButtonOf(UI.messageBox, "yes"));
            Host.Frames(2);
            Assert.True(Host.RunUntil(() => ActiveScene == "main" && UI != null, 300)); // the map anew
        }

        [Fact]
        public void ProgressSavedToTheCloudComesBackOnAnotherDevice()
        {
            // A score of 260 earns two stars, as the totalStars check below confirms; 150 earns
            // one and 1000 earns three.
            PlayBlo(260, summary => Assert.True(Shows(summary, i => i.okStatus))); // saved as the game ended
            Application.internetReachability = NetworkReachability.NotReachable;
            Synchronize();
            // While offline, the icon first shows working within 3 frames, then warning within 30.
            Assert.True(Host.RunUntil(() => Shows(UI, i => i.workingStatus), 3));
            Assert.True(Host.RunUntil(() => Shows(UI, i => i.warningStatus), 30));
            var icon = UI.GetComponentInChildren<SyncStatusIndicator>();
            MinigameScene.Click(icon.GetComponent<Button>());
            Assert.StartsWith("No internet connection", icon.hintPopup.message.GetComponent<Text>().text);
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Synchronize();
            Assert.True(Host.RunUntil(() => Shows(UI, i => i.okStatus), 30));

            AnotherDevice();
            OpenMap();
            // Before the cloud save is taken, the new install has no BLO score.
            Assert.Equal(0, Blo.highScore);
            TakeTheCloudSave();
            Assert.Equal(260, Blo.highScore);
            Assert.Equal(2, Blo.totalStars);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void NewerProgressOnTheDeviceWinsOverTheCloudSaveWhenThePlayerSignsIn()
        {
            PlayBlo(150); // one star, in the cloud
            // Sign-in fails on this device, so the 260 played next stays on the device and the
            // summary shows disconnected.
            AnotherDevice(signInFails: true);
            PlayBlo(260, summary => Assert.True(Shows(summary, i => i.disconnectedStatus))); // kept here only, and it says so

            PlayGamesPlatform.player.signInFails = false;
            // Tapping the sync icon signs the player in, because sign-in is no longer set to fail.
            MinigameScene.Click(UI.GetComponentInChildren<SyncStatusIndicator>().GetComponent<Button>()); // signs in
            Assert.True(Host.RunUntil(() => Shows(UI, i => i.workingStatus), 20)); // the cloud's copy read
            Host.Frames(50); // and weighed
            Assert.True(Shows(UI, i => i.okStatus));
            // The cloud holds only the older 150, so the device keeps its progress and no question
            // is asked.
            Assert.False(UI.messageBox.gameObject.activeSelf); // the cloud's copy is older: no question
            Assert.Equal(260, Blo.highScore);
            // The cloud button uploads the device's 260, which the next device then takes from the
            // cloud.
            Synchronize(); // this device's progress to the cloud
            Host.Frames(30);

            AnotherDevice();
            OpenMap();
            TakeTheCloudSave();
            Assert.Equal(260, Blo.highScore);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void TheSyncIconFadedOutOnOkShowsAgainWhenTheCloudCannotBeReached()
        {
            OpenMap();
            Assert.True(Host.RunUntil(() => Shows(UI, i => i.okStatus), 300));
            // Waits past the ok state's fade-out, so the icon's alpha has reached 0 before going
            // offline.
            Host.Frames(310); // OK fades out after 5 s, over 1 s
            var image = UI.GetComponentInChildren<SyncStatusIndicator>().GetComponent<Image>();
            Assert.Equal(0f, image.color.a);
            Application.internetReachability = NetworkReachability.NotReachable;
            Synchronize();
            Assert.True(Host.RunUntil(() => Shows(UI, i => i.warningStatus), 30));
            // The warning state brings the faded icon back to full alpha.
            Assert.Equal(1f, image.color.a);
            Assert.Empty(Host.Errors);
        }

        /// <summary>The ids of the achievements that the player's account holds.</summary>
        static string[] Achievements()
        {
            UnityEngine.SocialPlatforms.IAchievement[] achievements = null;
            // The achievements arrive through a callback, so the loop runs frames until it has
            // been called, then keeps only the ids of completed achievements.
            Social.Active.LoadAchievements(a => achievements = a);
            Assert.True(Host.RunUntil(() => achievements != null, 10));
            return achievements.Where(a => a.completed).Select(a => a.id).ToArray();
        }

        static void ShowAchievements() { MinigameScene.Click(UI.transform.Find("achievements").GetComponent<Button>()); }

        [Fact]
        public void AnAchievementThatAGameGrantsIsKeptAndTheMapsButtonShowsTheList()
        {
            PlayBlo(1000); // three stars
            Assert.Equal(new[] { "ACHIEVEMENT_ID_ONE_GAME_3_STARS" }, Achievements());
            ShowAchievements();
            Assert.Equal(1, PlayGamesPlatform.Instance.achievementsUIShown);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void AfterAFailedSignInAnUnlockTriesNoSignInTheAchievementsButtonSignsIn()
        {
            // Sign-in fails only while the map opens; afterwards it would succeed, but the unlock
            // must not try it, so the platform stays signed out.
            PlayGamesPlatform.player.signInFails = true;
            OpenMap();
            PlayGamesPlatform.player.signInFails = false;
            OnlineAchievements.Instance.UnlockAchievement((int)OnlineAchievements.Achievement.DailyAward);
            Host.Frames(20);
            Assert.False(PlayGamesPlatform.Instance.IsAuthenticated());

            // The achievements button does sign in and shows the list once.
            ShowAchievements();
            Host.Frames(20);
            Assert.Equal(1, PlayGamesPlatform.Instance.achievementsUIShown);
            Assert.Empty(Achievements()); // the unlock while signed out was dropped
            OnlineAchievements.Instance.UnlockAchievement((int)OnlineAchievements.Achievement.DailyAward);
            Host.Frames(20);
            Assert.Equal(new[] { "ACHIEVEMENT_ID_DAILY_AWARD" }, Achievements());
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void ANewHighScoreIsReportedToItsGamesLeaderboardThatTheSummarysGlobalListShows()
        {
            PlayBlo(260, summary =>
            {
                // The global list fills after its scores load, so the test waits for buttonsObject
                // to show, then expects the player as the only row.
                MinigameScene.Click(MinigameScene.ButtonOf(summary.scores, "global"));
                Assert.True(Host.RunUntil(() => summary.scores.buttonsObject.activeSelf, 100));
                var row = Assert.Single(summary.scores.entriesContainer.GetComponentsInChildren<FriendEntry>());
                Assert.Equal(new[] { "1. Player", "260" }, new[] { row.nameText.text, row.scoreText.text });
            });
            // The leaderboard is read again after leaving the summary, to check that the 260 was
            // reported under BLO's leaderboard id.
            var board = OnlineAchievements.Instance.CreateLeaderboardForGame(Blo);
            bool? loaded = null;
            board.LoadScores(ok => loaded = ok);
            Assert.True(Host.RunUntil(() => loaded == true, 10));
            Assert.Equal("LEADERBOARD_ID_BLO", board.id);
            Assert.Equal(260, board.localUserScore.value);
            Assert.Empty(Host.Errors);
        }
    }
}
