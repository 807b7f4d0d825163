using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.PooledMinigamesIVScenes;

namespace Game.Tests
{
    /// <summary>The pooled minigames EC, SPL, SRU, SS, WAT, WM and kf, each played from the map's
    /// pre-game popup to its summary.</summary>
    public class PooledMinigamesIVTests : IDisposable
    {
        public PooledMinigamesIVTests()
        {
            GameHost.FreshInstall();
            UnityEngine.Random.InitState(15);
        }

        public void Dispose() { GameHost.Restart(); }

        static Minigame Game { get { return MinigameScene.Current; } }

        [Fact]
        public void ECHooksAFishFromTheWaterIntoTheBoatForItsPoints()
        {
            MinigameScene.Play("EC", elements => EC(elements));
            var hook = GameObject.Find("hook_left");
            var rope = GameObject.Find("rope").GetComponent<EC_Rope>();
            // The boat sails in (5 s) before the hook swings and the clock runs.
            Assert.True(Host.RunUntil(() => Game.isRunning && !Game.isTimerPaused, 400));

            Input.mousePosition = new Vector3(Screen.width / 2f, 50, 0);
            MinigameScene.Tap();
            Host.Frames(30);
            Assert.True(rope.transform.localScale.y > 0.2f);
            var fish = UnityEngine.Object.FindObjectsOfType<EC_Object>().First(o => o.name.StartsWith("object6"));
            hook.SendMessage("OnTriggerEnter2D", fish.GetComponent<Collider2D>());
            Assert.Equal("hook_pivot", fish.transform.parent.name);
            Assert.True(Host.RunUntil(() => rope.transform.localScale.y == 0.01f, 200));
            hook.SendMessage("OnTriggerEnter2D", GameObject.Find("boat").GetComponent<Collider2D>());
            Assert.Equal(300, Game.GetScore());
            // One net shows at a time: the one of the stars reached.
            Host.Frames(5);
            Assert.Equal(1, new[] { "fishnet01", "fishnet02", "fishnet03" }.Count(n => GameObject.Find(n).GetComponent<SpriteRenderer>().enabled));

            var summary = MinigameScene.RunToSummary();
            Assert.Equal(300, summary.score);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void SPLMummyTakesACoinThenBurnsOnAFireball()
        {
            SPL_GameController game = null;
            MinigameScene.Play("SPL", elements => game = SPL(elements));
            var mummy = game.mummy;
            Host.Frames(20);
            Assert.False(Game.isGameStarted);
            Touch(new Vector2(Screen.width / 2f, Screen.height / 2f));
            Assert.True(Game.isRunning && mummy.moving && mummy.movingUp);
            Host.Frames(10);
            Assert.True(mummy.transform.position.y > 100);

            mummy.SendMessage("OnTriggerEnter2D", game.coin_top.GetComponent<Collider2D>());
            Assert.Equal(100, Game.GetScore());
            Assert.False(game.coin_top.activeSelf);
            Assert.True(game.coin_bottom.activeSelf);
            Touch(new Vector2(Screen.width / 2f, Screen.height / 2f));
            Assert.False(mummy.movingUp);

            // The first fireball comes a second after the start.
            Assert.True(Host.RunUntil(() => game.fireballSpawner.currentFireballs.Count > 0, 100));
            var fireball = game.fireballSpawner.currentFireballs[0];
            mummy.SendMessage("OnTriggerEnter2D", fireball.GetComponent<Collider2D>());
            Assert.False(mummy.moving);
            Assert.False(fireball.activeSelf);
            var summary = MinigameScene.RunToSummary();
            Assert.True(Game.RemainingTime > 50);
            Assert.Equal(100, summary.score);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void SPLATapOfASecondFingerWhileTheFirstIsHeldReversesTheMummy()
        {
            SPL_GameController game = null;
            MinigameScene.Play("SPL", elements => game = SPL(elements));
            var mummy = game.mummy;
            Host.Frames(20);
            var centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
            Touch(centre);
            Assert.True(Game.isRunning && mummy.movingUp);

            // The first finger comes down (a reversal) and stays; then a second finger taps.
            var held = new UnityEngine.Touch { fingerId = 0, phase = TouchPhase.Stationary, position = centre };
            Input.SetTouches(new UnityEngine.Touch { fingerId = 0, phase = TouchPhase.Began, position = centre });
            Host.Frame();
            Assert.False(mummy.movingUp);
            Input.SetTouches(held);
            Host.Frame();
            Input.SetTouches(held, new UnityEngine.Touch { fingerId = 1, phase = TouchPhase.Began, position = centre });
            Host.Frame();
            Assert.True(mummy.movingUp);
            Input.SetTouches();
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void SRUSpiderRunsForPointsCatchesAFlyAndDiesOnAnObstacle()
        {
            SRU_GameController game = null;
            MinigameScene.Play("SRU", elements => game = SRU(elements));
            var spider = game.spider;
            Host.Frames(20);
            Assert.False(Game.isGameStarted);
            Touch(new Vector2(Screen.width / 2f, Screen.height / 2f));
            Assert.True(Game.isRunning && spider.moving && spider.grounded);
            int score = Game.GetScore();
            Host.Frames(50);
            Assert.Equal(score + 50, Game.GetScore()); // a point a physics step
            Touch(new Vector2(Screen.width / 2f, Screen.height * 0.9f));
            Assert.True(spider.jumping);
            Assert.True(spider.Rigid.velocity.y > 0);

            Assert.True(Host.RunUntil(() => game.platforms.currentFlies.Count > 0 && game.platforms.currentObstacles.Count > 0, 1000));
            var fly = game.platforms.currentFlies[0];
            score = Game.GetScore();
            spider.SendMessage("OnTriggerEnter2D", fly.GetComponent<Collider2D>());
            Assert.Equal(score + spider.flyPoints, Game.GetScore());
            Assert.False(fly.activeSelf);

            var obstacle = game.platforms.currentObstacles[0].GetComponent<Collider2D>();
            spider.SendMessage("OnCollisionEnter2D", new Collision2D(obstacle, spider.GetComponent<Collider2D>()));
            Assert.True(spider.dead);
            score = Game.GetScore();
            var summary = MinigameScene.RunToSummary();
            Assert.Equal(score, summary.score);
            Assert.Empty(Host.Errors);
        }

        /// <summary>The physics step that the stand-in leaves to its host: the disk moves on by its
        /// velocity (along the water line: its height plays no part here).</summary>
        static void Fly(Rigidbody2D body, int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                body.transform.position += new Vector3(body.velocity.x * Host.frameTime, 0, 0);
                Host.Frame();
            }
        }

        [Fact]
        public void SSSkipsTheDiskOnceOnTheWaterAndScoresTheBounceAndItsDistance()
        {
            SS_LaucherController launcher = null;
            MinigameScene.Play("SS", elements => launcher = SS(elements));
            var disk = launcher.disk.GetComponent<SS_DiskController>();
            var body = disk.GetComponent<Rigidbody2D>();
            var input = launcher.input.gameObject;
            // The barrel swings; the press holds it low and ahead, and the meter runs until the release.
            Assert.True(Host.RunUntil(() => launcher.barrell.transform.eulerAngles.z > 5 && launcher.barrell.transform.eulerAngles.z < 20, 200));
            input.SendMessage("OnMouseDown");
            Assert.False(launcher.rotating);
            Host.Frames(10);
            input.SendMessage("OnMouseUp");
            Assert.True(launcher.input.shoot);
            Assert.True(Host.RunUntil(() => disk.moving, 30));
            Assert.True(body.velocity.x > 500);
            input.SendMessage("OnMouseDown"); // a press while the disk flies: the barrel is still, so it is not taken
            input.SendMessage("OnMouseUp");
            Assert.False(launcher.input.shoot); // nor is its release: no second launch

            Fly(body, 50);
            Assert.True(disk.transform.position.x > 0);
            disk.SendMessage("OnCollisionEnter2D", new Collision2D(launcher.background.currentSwamps2[0].GetComponent<Collider2D>(), disk.GetComponent<Collider2D>()));
            Assert.Equal(1, disk.jumpsCounter);
            // It slows by 2 a frame until it sinks.
            for (int i = 0; i < 3000 && disk.moving; i++) Fly(body, 1);
            Assert.False(disk.moving);
            int distance = (int)((disk.transform.position.x - disk.startDiskX) * Game.GetDifficultyInversedLerp(0.5f, 1.5f) / 100f);
            Assert.True(distance > 0);
            var summary = MinigameScene.RunToSummary();
            Assert.Equal(250 + distance, summary.score);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void WATFishLeapsToTheNextBlockForItsPointsThenShrinksAway()
        {
            WAT_GameController game = null;
            MinigameScene.Play("WAT", elements => game = WAT(elements));
            var screen = new Vector2(Screen.width / 2f, Screen.height / 2f);
            Host.Frames(20);
            Assert.False(Game.isGameStarted);
            Touch(screen);
            Assert.True(Game.isRunning && game.started);

            // The purple fish circles the blue one; a tap as it passes over the second block leaps
            // there, and the first block drops: 40 points for a plain block.
            var purple = game.seaFishPurple.GetComponent<Collider2D>();
            var first = game.currentBlocks[0];
            var second = game.currentBlocks[1];
            Assert.True(Host.RunUntil(() => purple.IsTouching(second.GetComponent<Collider2D>()), 200));
            Touch(screen);
            Assert.Same(game.seaFishPurple, game.currentCenterSeafish);
            Assert.Same(second, game.currentBlocks[0]);
            Assert.True(first.drop);
            Assert.Equal(40, Game.GetScore());
            Assert.True(Host.RunUntil(() => game.currentBlocks.Count == 5, 50));

            // Without another tap the circling fish shrinks away in 5 s and the game ends.
            var summary = MinigameScene.RunToSummary(500);
            Assert.True(Game.RemainingTime > 45);
            Assert.Equal(40, summary.score);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void WMMummyWalksForPointsCatchesABugAndFalls()
        {
            WM_GameManager game = null;
            MinigameScene.Play("WM", elements => game = WM(elements));
            var hero = GameObject.Find("hero");
            var mummy = UnityEngine.Object.FindObjectOfType<WM_Mummy>();
            Host.Frames(10);
            Assert.True(Game.isRunning);
            Assert.Equal(0, Game.GetScore());
            // The first tap sets off; each tap then steps on, the halves of the screen tipping it
            // back and forth to keep its balance. Points come with each step forward.
            for (int t = 0; t < 12; t++)
            {
                Input.mousePosition = new Vector3(Screen.width * (t % 2 == 0 ? 0.75f : 0.25f), Screen.height / 2f, 0);
                MinigameScene.Tap();
                Host.Frames(20);
            }
            Assert.False(mummy.die);
            Assert.True(hero.transform.position.x > 1000);
            Assert.True(Game.GetScore() > 100);
            // The tomb's pieces left behind come back ahead.
            Assert.All(game.stuffFor, piece => Assert.True(piece.activeSelf));
            Assert.All(game.stuffBack, piece => Assert.True(piece.activeSelf));

            // Past a star, bugs lie on the floor ahead: one caught is 100 points.
            var bug = game.stuffBugs[0];
            int score = Game.GetScore();
            bug.SendMessage("OnTriggerEnter2D", mummy.GetComponent<Collider2D>());
            Assert.Equal(score + 100, Game.GetScore());
            Assert.False(bug.activeSelf);

            // Left alone it tips over and the game ends with what it walked.
            Assert.True(Host.RunUntil(() => mummy.die, 1000));
            score = Game.GetScore();
            var summary = MinigameScene.RunToSummary();
            Assert.True(Game.RemainingTime > 0);
            Assert.Equal(score, summary.score);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void KfRocketsLandOnTheMoonForPointsUntilOneHitsARocketThere()
        {
            kf_moonmove moon = null;
            MinigameScene.Play("kf", elements => moon = KF(elements));
            Host.Frames(5);
            Assert.True(Game.isRunning);
            Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
            MinigameScene.Tap();
            Assert.True(Host.RunUntil(() => Game.GetScore() == 150, 20));
            var landed = moon.GetComponentsInChildren<kf_rocket>();
            Assert.Single(landed);
            var stuck = landed[0].transform.position;
            Host.Frames(10);
            Assert.NotEqual(stuck, landed[0].transform.position); // it turns with the moon

            // Shot after shot, until a rocket meets one already there: the game ends a second later.
            for (int shot = 0; shot < 40 && !moon.rocket_crash.gameObject.activeSelf; shot++)
            {
                MinigameScene.Tap();
                Host.Frames(13);
            }
            Assert.True(moon.rocket_crash.gameObject.activeSelf);
            int landings = moon.GetComponentsInChildren<kf_rocket>().Length;
            Assert.True(landings > 1);
            var summary = MinigameScene.RunToSummary();
            Assert.Equal(150 * landings, summary.score);
            Assert.Empty(Host.Errors);
        }
    }
}
