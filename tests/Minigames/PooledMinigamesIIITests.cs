using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The pooled minigames III, each played from the map's pre-game popup to its summary.</summary>
    public class PooledMinigamesIIITests : IDisposable
    {
        public PooledMinigamesIIITests() { GameHost.FreshInstall(); }

        public void Dispose() { GameHost.Restart(); }

        static Touch Finger(Vector2 position, TouchPhase phase) { return new Touch { fingerId = 1, position = position, phase = phase }; }

        [Fact]
        public void MMM_TheRoadScoresEachStepAndAHitCostsAHundred()
        {
            MMM_GameController controller = null;
            var game = MinigameScene.Play("MMM", elements => controller = PooledScenes.MMM(elements));
            var finger = controller.finger.transform;
            Input.SetTouches(Finger(new Vector2(640, 200), TouchPhase.Began));
            Assert.True(Host.RunUntil(() => game.isGameStarted, 5));
            Input.SetTouches(Finger(new Vector2(640, 200), TouchPhase.Stationary));
            Host.Frames(200);
            Assert.Equal(Camera.main.ScreenToWorldPoint(new Vector3(640, 200)).y, finger.position.y, 0);

            int before = game.GetScore();
            var obstacle = controller.spawner.currentObstacles[0];
            finger.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(obstacle.GetComponent<Collider2D>()));
            Host.Frame();
            Assert.InRange(game.GetScore(), before - 100, before - 99);
            Input.SetTouches();

            var summary = MinigameScene.RunToSummary();
            Assert.True(controller.currentSpeed > 10); // it rises every 3 s
            Assert.Equal(2150, summary.score); // 0.75 a 0.02 s step for 60 s, less the hit
            Assert.Empty(Host.Errors);
        }
    }
}
