using System;
using UnityEngine;
using Xunit;
using static Game.Tests.PooledScenes;

namespace Game.Tests
{
    /// <summary>The pooled minigames II, each played from the map's pre-game popup to its summary.</summary>
    public class PooledMinigamesIITests : IDisposable
    {
        public PooledMinigamesIITests() { GameHost.FreshInstall(); }

        public void Dispose() { GameHost.Restart(); }

        static Minigame Game { get { return MinigameScene.Current; } }

        static void Collide(Component receiver, Collider2D other)
        {
            receiver.SendMessage("OnCollisionEnter2D", new Collision2D(other, receiver.GetComponent<Collider2D>()));
        }

        [Fact]
        public void CatTheFrogJumpsFromColumnToColumnForPointsAndABatEndsIt()
        {
            CAT_GameController cat = null;
            MinigameScene.Play("CAT", elements => cat = CatScene.Build(elements));
            var frog = cat.frog;
            Host.Frames(5);
            Assert.True(frog.grounded);
            Assert.False(Game.isGameStarted);

            // The first touch starts the game; pulled back and let go, it throws the frog forward.
            Drag(new Vector2(640, 360), new Vector2(440, 200));
            Assert.True(Game.isRunning);
            Assert.True(frog.jumping);
            Assert.True(frog.Rigid.velocity.x > 0 && frog.Rigid.velocity.y > 0);

            // The frog lands on the next column (the host's physics: it is moved there, and the collision is sent).
            var next = cat.columnSpawner.currentColumns[1];
            frog.transform.position = next.transform.position + new Vector3(50, 145, 0);
            Collide(frog, next.GetComponent<Collider2D>());
            Assert.Equal(50, Game.GetScore());
            Assert.Same(next.GetComponent<CAT_Column>(), frog.currentColumn);
            Host.Frames(5);
            Assert.True(frog.grounded);

            // A bat hits it: a second later the game is lost.
            Collide(frog, cat.enemySpawner.currentEnemys[0].GetComponent<Collider2D>());
            Assert.True(frog.dead);
            var summary = MinigameScene.RunToSummary();
            Assert.Equal(50, summary.score);
            Assert.Empty(Host.Errors);
        }
    }
}
