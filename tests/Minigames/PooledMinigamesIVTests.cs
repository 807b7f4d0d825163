using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.PooledMinigamesIVScenes;

namespace Game.Tests
{
    /// <summary>The pooled minigames EC, SJ, SPL, SRU, SS, WAT, WM and kf, each played from the map's
    /// pre-game popup to its summary.</summary>
    public class PooledMinigamesIVTests : IDisposable
    {
        public PooledMinigamesIVTests() { GameHost.FreshInstall(); }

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

            var summary = MinigameScene.RunToSummary();
            Assert.Equal(300, summary.score);
            Assert.Empty(Host.Errors);
        }

        /// <summary>SJ's scripts hold no rules yet: its manager only holds its pools, its player does
        /// nothing, so a session runs out its clock with nothing scored.</summary>
        [Fact]
        public void SJRunsOutItsClockWithNothingScored()
        {
            MinigameScene.Play("SJ", elements => SJ(elements));
            Assert.True(Game.isRunning);
            var summary = MinigameScene.RunToSummary();
            Assert.Equal(0f, Game.RemainingTime);
            Assert.Equal(0, summary.score);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void SPLMummyTakesACoinThenBurnsOnAFireball()
        {
            SPL_GameController game = null;
            MinigameScene.Play("SPL", elements => { TapToStart("SPL"); game = SPL(elements); });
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
        public void SRUSpiderRunsForPointsCatchesAFlyAndDiesOnAnObstacle()
        {
            UnityEngine.Random.InitState(14);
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
    }
}
