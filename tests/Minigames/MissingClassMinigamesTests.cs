using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The minigames whose controller or a piece of it the first commit lacked: each one
    /// played from the map's pre-game popup to its summary.</summary>
    public class MissingClassMinigamesTests : IDisposable
    {
        public MissingClassMinigamesTests() { GameHost.FreshInstall(); }

        public void Dispose() { GameHost.Restart(); }

        static Minigame Current { get { return MinigameScene.Current; } }

        static void Hold(float x, float y) { Input.mousePosition = new Vector3(x, y, 0); Input.SetMouseButton(0, true); }

        static void Release() { Input.SetMouseButton(0, false); }

        [Fact]
        public void UmanTheJellyfishSwimsAndTurnsScoresACollectAndDiesOnAnObstacle()
        {
            var game = MinigameScene.Play("UMAN", MissingClassScenes.Uman);
            var uman = UnityEngine.Object.FindObjectOfType<UMAN_GameController>();
            var fish = uman.jellyfish;
            Assert.True(game.isRunning);
            Assert.True(uman.currentObstacles.Count >= 29);

            Hold(Screen.width * 0.25f, Screen.height / 2f); // the left half turns it left
            Host.Frames(25);
            Release();
            Host.Frame();
            Assert.True(fish.moving && !fish.left);
            Assert.True(fish.transform.position.y > 0 && fish.transform.position.x < 0);
            Assert.Equal(fish.transform.position.y, Camera.main.transform.position.y, 3);

            var collect = uman.currentCollects[0];
            fish.SendMessage("OnTriggerEnter2D", collect.GetComponent<Collider2D>());
            Assert.Equal(10, game.GetScore());
            Assert.False(collect.gameObject.activeSelf);
            Assert.DoesNotContain(collect, uman.currentCollects);

            fish.SendMessage("OnTriggerEnter2D", uman.currentObstacles[0].GetComponent<Collider2D>());
            Assert.True(fish.dead);
            var summary = MinigameScene.RunToSummary();
            Assert.Equal(10, summary.score);
            Assert.Empty(Host.Errors);
        }
    }
}
