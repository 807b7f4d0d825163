using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The pooled minigames of the first set, each played from the map's pre-game popup to its
    /// summary; and the pool that they spawn their objects from.</summary>
    public class PooledMinigamesITests : IDisposable
    {
        public PooledMinigamesITests() { GameHost.FreshInstall(); }

        public void Dispose() { GameHost.Restart(); }

        static Minigame Game { get { return MinigameScene.Current; } }

        /// <summary>The mouse over a world point, as the main camera shows it.</summary>
        static void MouseAt(Vector3 world) { Input.mousePosition = PooledScenes.Screen(world); }

        [Fact]
        public void APoolReusesFreedObjectsChainsANewPoolWhenFullAndKillAllFreesEverySlot()
        {
            var prefab = new GameObject("ball");
            var go = new GameObject("pool");
            go.SetActive(false);
            var pool = go.AddComponent<ObjectsPool>();
            pool.sourceObject = prefab;
            pool.singlePoolSize = 2;
            go.SetActive(true);
            Assert.Equal(2, go.transform.childCount);

            var a = pool.Spawn();
            var b = pool.Spawn();
            Assert.NotSame(a, b);
            a.SetActive(false);
            Assert.Same(a, pool.Spawn());
            var c = pool.Spawn();
            Assert.Equal(4, go.transform.childCount);
            Assert.True(a.activeSelf && b.activeSelf && c.activeSelf);

            pool.KillAll();
            Assert.All(go.transform.Cast<Transform>(), t => Assert.False(t.gameObject.activeSelf));
            var spawned = Enumerable.Range(0, 4).Select(i => pool.Spawn()).ToList();
            Assert.Equal(4, spawned.Distinct().Count());
            Assert.Equal(4, go.transform.childCount);
        }

        /// <summary>BLO: a charged snowball thrown from the slingshot field; the level's 24 ice blocks fall
        /// off (20 each), the unused throws give 10 each, and level 2 waits until the clock ends.</summary>
        [Fact]
        public void BloScoresTheFallenBlocksAndTheUnusedThrows()
        {
            MinigameScene.Play("BLO", PooledScenes.Blo);
            var blo = UnityEngine.Object.FindObjectOfType<BLO_GameController>();
            Assert.Equal(24, blo.currentBlocks.Count);

            MouseAt(new Vector3(600, 0));
            Input.SetMouseButton(0, true);
            blo.input.SendMessage("OnMouseDown");
            MouseAt(new Vector3(800, -100));
            for (int i = 0; i < 50; i++) { blo.input.SendMessage("OnMouseDrag"); Host.Frame(); }
            Input.SetMouseButton(0, false);
            blo.input.SendMessage("OnMouseUp");
            Host.Frame();
            var ball = blo.currentSnowballs.Single();
            Assert.True(ball.GetComponent<Rigidbody2D>().velocity.x < 0);
            Assert.Equal(4, blo.input.snowballsCounter);
            Assert.Equal("4/15", blo.snowballsLimitText.text);

            foreach (var block in blo.currentBlocks) block.transform.position = new Vector3(block.transform.position.x, -700);
            Assert.True(Host.RunUntil(() => Game.GetScore() > 0, 200));
            Assert.Equal(24 * 20 + (15 - 4) * 10, Game.GetScore());
            Host.Frames(60);
            Assert.Equal(36, blo.currentBlocks.Count + blo.currentTNTs.Count);

            var summary = MinigameScene.RunToSummary();
            Assert.Equal(590, summary.score);
            Assert.Equal(3, summary.starsCount);
            Assert.Empty(Host.Errors);
        }
    }
}
