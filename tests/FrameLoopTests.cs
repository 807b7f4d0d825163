using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>First-commit behaviours run through the Unity stand-in's frame loop, as Unity would call them.</summary>
    public class FrameLoopTests : System.IDisposable
    {
        public FrameLoopTests() { Host.Reset(); }
        public void Dispose() { Host.Reset(); }

        static float Signed(float degrees) { return degrees > 180 ? degrees - 360 : degrees; }

        [Fact]
        public void WaverSwingsItsTransformAlongASineOverFrames()
        {
            var go = new GameObject("flag");
            var waver = go.AddComponent<Waver>();
            waver.InTime = 1; waver.MinRotation = -10; waver.MaxRotation = 10;
            waver.MinDelay = 0; waver.MaxDelay = 0; waver.RotationVariation = 0; waver.SlowdownSpeed = 0.1f;

            Host.Frame();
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
            Assert.InRange(highest, 9, 10);
            Assert.InRange(lowest, -10, -8);
        }
    }
}
