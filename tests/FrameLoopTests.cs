/*
 * These tests drive three components through the host's frame loop, resetting the host before and
 * after each test so objects and the clock start fresh. Expected angles and blink times are
 * derived from Host.frameTime, and angles are normalised with Signed before they are compared.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>First-commit behaviours run through the Unity stand-in's frame loop, as Unity would call them.</summary>
    public class FrameLoopTests : System.IDisposable
    {
        public FrameLoopTests() { Host.Reset(); }
        public void Dispose() { Host.Reset(); }

        /// <summary>
        /// Maps degrees into [-180, 180): 350 gives (350+540)%360-180 = -10, and -30 stays -30,
        /// because C#'s % keeps the sign.
        /// </summary>
        static float Signed(float degrees) { return ((degrees % 360) + 540) % 360 - 180; }

        [Fact]
        public void WaverSwingsItsTransformAlongASineOverFrames()
        {
            var go = new GameObject("flag");
            var waver = go.AddComponent<Waver>();
            waver.InTime = 1; waver.MinRotation = -10; waver.MaxRotation = 10;
            waver.MinDelay = 0; waver.MaxDelay = 0; waver.RotationVariation = 0; waver.SlowdownSpeed = 0.1f;

            Host.Frame();
            // After one frame, the amplitude is 10 scaled down by the slowdown over frameTime,
            // times the sine of a full period's phase.
            float speed = 1 - 0.1f * Host.frameTime;
            float expected = 10 * speed * Mathf.Sin(Host.frameTime * Mathf.PI * 2);
            Assert.Equal(expected, Signed(go.transform.localEulerAngles.z), 3);

            float lowest = 0, highest = 0;
            for (int i = 0; i < 50; i++)
            {
                Host.Frame();
                float angle = Signed(go.transform.localEulerAngles.z);
                lowest = Mathf.Min(lowest, angle);
                highest = Mathf.Max(highest, angle);
            }
            // Over 50 frames the swing nearly reaches both limits, and the slowdown keeps it from
            // passing 10.
            Assert.InRange(highest, 9, 10);
            Assert.InRange(lowest, -10, -8);
        }

        [Fact]
        public void WarningBlinksOnlyAfterEachWaitForSeconds()
        {
            var go = new GameObject("warning");
            var sprite = go.AddComponent<SpriteRenderer>();
            go.AddComponent<FPD_Warning>().blinkDelay = 0.5f;

            // Start runs in frame 1 at 0.02 s; each wait of 0.5 s ends 25 frames later.
            Host.Frames(25);
            Assert.True(sprite.enabled);
            Host.Frame();
            Assert.False(sprite.enabled);
            Host.Frames(25);
            Assert.False(sprite.enabled);
            Host.Frame();
            Assert.True(sprite.enabled);
            // 26 frames cover the next full wait plus the frame that toggles the sprite.
            Host.Frames(26);
            Assert.False(sprite.enabled);
        }

        [Fact]
        public void RotateObjectSpinsAFullTurnEachPeriodThroughItsTween()
        {
            var go = new GameObject("wheel");
            var rotate = go.AddComponent<RotateObject>();
            rotate.fullRotationTime = 1;
            rotate.animate = true;

            Host.Frames(2);
            float early = go.transform.eulerAngles.z;
            Host.Frames(10);
            float later = go.transform.eulerAngles.z;
            // Ten frames of 0.02 s are 0.2 of a 1 s turn, so 0.2 × 360 = 72 degrees. Signed
            // handles the wrap past 360, and Abs ignores the direction.
            Assert.Equal(72, Mathf.Abs(Signed(later - early)), 1);

            rotate.PauseAnimation();
            float paused = go.transform.eulerAngles.z;
            Host.Frames(10);
            // Once paused, ten more frames must leave the angle unchanged.
            Assert.Equal(paused, go.transform.eulerAngles.z);
        }
    }
}
