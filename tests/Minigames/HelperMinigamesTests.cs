using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.HelperMinigamesScenes;

namespace Game.Tests
{
    /// <summary>The minigames that waited on helpers: each played from the map to its summary.</summary>
    public class HelperMinigamesTests : IDisposable
    {
        public HelperMinigamesTests() { GameHost.FreshInstall(); }

        public void Dispose() { GameHost.Restart(); }

        [Fact]
        public void TTH_EachPlatformReachedScoresUntilTheClockEnds()
        {
            Jumper jumper = null;
            Button jumpOne = null, jumpTwo = null;
            var game = MinigameScene.Play("TTH", elements => jumper = TTH(elements, out jumpOne, out jumpTwo));
            var player = jumper.transform.parent;
            for (int i = 0; i < 5; i++)
            {
                // The player looks at the road: one platform on, or two over a hole.
                float next = player.position.x + jumper.JumpDistance;
                bool hole = !Array.Exists(UnityEngine.Object.FindObjectsOfType<SpriteRenderer>(), r => r.name == "road(Clone)" && Mathf.Abs(r.transform.position.x - next) < 1);
                MinigameScene.Click(hole ? jumpTwo : jumpOne);
                Host.Frames(10);
                // The clip moves the jumper on and ends with its event; the next one returns it to its
                // parent's place.
                jumper.transform.localPosition = Vector3.right * jumper.JumpDistance * (hole ? 2 : 1);
                jumper.SendMessage("OnAnimEnd");
                Host.Frame();
                jumper.transform.localPosition = Vector3.zero;
                Host.Frames(100); // the boost of a landing is gone in two seconds
            }
            // 9 a platform passed, with no boost left.
            int platforms = Mathf.RoundToInt(player.position.x / jumper.JumpDistance);
            Assert.InRange(platforms, 5, 10);
            Assert.Equal(9 * platforms, game.GetScore());
            Assert.Equal(9 * platforms, MinigameScene.RunToSummary().score);
            Assert.Empty(Host.Errors);
        }
    }
}
