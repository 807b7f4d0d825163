// Stand-in for the RandomFromDistribution helper script: a random number in a range, drawn from the
// normal distribution centred on the range, which the range covers at the given confidence level
// (draws outside the range are drawn again). Built on UnityEngine.Random.
using System;

public static class RandomFromDistribution
{
    /// <summary>The share of the normal distribution that the range covers.</summary>
    public enum ConfidenceLevel_e { _80, _90 }

    // The number of standard deviations from the mean to each end of the range, by level.
    static readonly float[] zScores = { 1.28155f, 1.64485f };

    public static float RandomRangeNormalDistribution(float min, float max, ConfidenceLevel_e confidenceLevel)
    {
        float mean = 0.5f * (min + max);
        float sigma = (max - mean) / zScores[(int)confidenceLevel];
        float value;
        do
        {
            // Box-Muller: a standard normal number from two uniform ones.
            float u1 = 1f - UnityEngine.Random.Range(0f, 0.9999999f);
            float u2 = UnityEngine.Random.value;
            value = mean + sigma * (float)(Math.Sqrt(-2.0 * Math.Log(u1)) * Math.Cos(2.0 * Math.PI * u2));
        } while (value < min || value > max);
        return value;
    }
}
