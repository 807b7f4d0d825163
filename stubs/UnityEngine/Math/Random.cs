// Stand-in for Unity's UnityEngine.Random: the members the game calls, backed by System.Random and seedable.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static readonly object Gate = new object();
        private static int s_Seed = Environment.TickCount;
        private static System.Random s_Rng = new System.Random(s_Seed);

        // Restarts the sequence: the same seed gives the same numbers again.
        public static void InitState(int seed)
        {
            lock (Gate)
            {
                s_Seed = seed;
                s_Rng = new System.Random(seed);
            }
        }

        // The seed last given (setting it is the same as InitState).
        public static int seed
        {
            get { lock (Gate) return s_Seed; }
            set { InitState(value); }
        }

        // 0..1, both ends included.
        public static float value { get { return NextFloat(); } }

        // min..max, both ends included (also when max < min).
        public static float Range(float min, float max)
        {
            float t = NextFloat();
            return min + (max - min) * t;
        }

        // min..max-1: max is excluded. When max < min it gives max+1..min; when equal, min.
        public static int Range(int min, int max)
        {
            lock (Gate)
            {
                if (min < max) return s_Rng.Next(min, max);
                if (min > max) return (int)(min - s_Rng.NextInt64(0, (long)min - max));
                return min;
            }
        }

        // Old name of Range(float, float).
        public static float RandomRange(float min, float max) { return Range(min, max); }

        // A point in the disc of radius 1, uniformly spread.
        public static Vector2 insideUnitCircle
        {
            get
            {
                float theta = NextFloat() * 2F * Mathf.PI;
                float radius = (float)Math.Sqrt(NextFloat());
                return new Vector2(radius * (float)Math.Cos(theta), radius * (float)Math.Sin(theta));
            }
        }

        // 23 random bits over 2^23 - 1, as Unity does, so 0 and 1 both occur.
        private static float NextFloat()
        {
            int bits;
            lock (Gate) bits = s_Rng.Next(0, 0x800000);
            return bits * (1.0F / 8388607.0F);
        }
    }
}
