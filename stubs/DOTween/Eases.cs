// Stand-in for DOTween (DG.Tweening): the standard (Penner) ease curves, mapping elapsed fraction to eased fraction.
using System;

namespace DG.Tweening
{
    internal static class Eases
    {
        const float HalfPi = (float)(Math.PI / 2), TwoPi = (float)(Math.PI * 2);

        static float Pow(float x, float p) { return (float)Math.Pow(x, p); }

        static float Sqrt(float x) { return (float)Math.Sqrt(Math.Max(0f, x)); }

        static float Sin(float x) { return (float)Math.Sin(x); }

        static float Cos(float x) { return (float)Math.Cos(x); }

        /// <summary>The eased fraction at elapsed fraction t; overshoot is Back's overshoot and Elastic's amplitude.</summary>
        internal static float Evaluate(Ease ease, float t, float overshoot)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1 - Cos(t * HalfPi);
                case Ease.OutSine: return Sin(t * HalfPi);
                case Ease.InOutSine: return -(Cos((float)Math.PI * t) - 1) / 2;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return InOutPower(t, 2);
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1 - Pow(1 - t, 3);
                case Ease.InOutCubic: return InOutPower(t, 3);
                case Ease.InQuart: return Pow(t, 4);
                case Ease.OutQuart: return 1 - Pow(1 - t, 4);
                case Ease.InOutQuart: return InOutPower(t, 4);
                case Ease.InQuint: return Pow(t, 5);
                case Ease.OutQuint: return 1 - Pow(1 - t, 5);
                case Ease.InOutQuint: return InOutPower(t, 5);
                case Ease.InExpo: return t <= 0 ? 0 : Pow(2, 10 * t - 10);
                case Ease.OutExpo: return t >= 1 ? 1 : 1 - Pow(2, -10 * t);
                case Ease.InOutExpo:
                    if (t <= 0) return 0;
                    if (t >= 1) return 1;
                    return t < 0.5f ? Pow(2, 20 * t - 10) / 2 : (2 - Pow(2, -20 * t + 10)) / 2;
                case Ease.InCirc: return 1 - Sqrt(1 - t * t);
                case Ease.OutCirc: return Sqrt(1 - (t - 1) * (t - 1));
                case Ease.InOutCirc:
                    return t < 0.5f ? (1 - Sqrt(1 - 4 * t * t)) / 2 : (Sqrt(1 - (2 - 2 * t) * (2 - 2 * t)) + 1) / 2;
                // Both elastic periods are fixed: 0.3, or 0.45 for InOutElastic, which DOTween
                // also uses when no period is given. Evaluate takes no period, so a period passed
                // to SetEase has no effect here, unlike in DOTween.
                case Ease.InElastic: return Elastic(t, overshoot, 0.3f, -1);
                case Ease.OutElastic: return Elastic(t, overshoot, 0.3f, 1);
                case Ease.InOutElastic: return Elastic(t, overshoot, 0.45f, 0);
                case Ease.InBack: return t * t * ((overshoot + 1) * t - overshoot);
                case Ease.OutBack: { float u = t - 1; return u * u * ((overshoot + 1) * u + overshoot) + 1; }
                case Ease.InOutBack:
                    {
                        float s = overshoot * 1.525f;
                        if (t < 0.5f) { float u = 2 * t; return u * u * ((s + 1) * u - s) / 2; }
                        float v = 2 * t - 2;
                        return (v * v * ((s + 1) * v + s) + 2) / 2;
                    }
                case Ease.InBounce: return 1 - OutBounce(1 - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce: return t < 0.5f ? (1 - OutBounce(1 - 2 * t)) / 2 : (1 + OutBounce(2 * t - 1)) / 2;
                default: return 1 - (1 - t) * (1 - t); // OutQuad, DOTween's default ease (also for Unset)
            }
        }

        static float InOutPower(float t, float p)
        {
            return t < 0.5f ? Pow(2, p - 1) * Pow(t, p) : 1 - Pow(-2 * t + 2, p) / 2;
        }

        // kind: -1 in, 1 out, 0 in-out.
        static float Elastic(float t, float amplitude, float period, int kind)
        {
            if (t <= 0) return 0;
            if (t >= 1) return 1;
            float s;
            if (amplitude < 1) { amplitude = 1; s = period / 4; }
            else s = period / TwoPi * (float)Math.Asin(1 / amplitude);
            if (kind > 0) return amplitude * Pow(2, -10 * t) * Sin((t - s) * TwoPi / period) + 1;
            if (kind < 0) { float u = t - 1; return -(amplitude * Pow(2, 10 * u) * Sin((u - s) * TwoPi / period)); }
            float v = 2 * t - 1;
            if (v < 0) return -0.5f * amplitude * Pow(2, 10 * v) * Sin((v - s) * TwoPi / period);
            return 0.5f * amplitude * Pow(2, -10 * v) * Sin((v - s) * TwoPi / period) + 1;
        }

        static float OutBounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1 / d) return n * t * t;
            if (t < 2 / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }
    }
}
