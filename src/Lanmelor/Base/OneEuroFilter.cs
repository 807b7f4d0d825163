using System;

namespace Lanmelor.Base {

/**
 * The 1 euro filter: a low pass filter whose cutoff rises with the speed of the signal, so slow
 * changes are smoothed and fast ones follow with little lag.
 */
public class OneEuroFilter {

    /**
     * Constructor: the cutoff at rest (Hz) and how much the speed raises it
     */
    public OneEuroFilter( float minCutoff, float beta ) {
        this.minCutoff = minCutoff;
        this.beta = beta;
    }

    /**
     * Filter the signal x, sampled at rate (Hz)
     */
    public float Filter( float x, float rate ) {
        // The speed of the signal, smoothed at a fixed cutoff; none on the first sample.
        float dx = firstTime ? 0 : (x - xFilter.Last()) * rate;
        firstTime = false;
        float edx = dxFilter.Filter(dx, Alpha(rate, DerivateCutoff));
        return xFilter.Filter(x, Alpha(rate, minCutoff + beta * Math.Abs(edx)));
    }

    // The smoothing factor of a low pass filter with that cutoff at that rate.
    static float Alpha( float rate, float cutoff ) {
        float tau = 1.0f / (2 * (float)Math.PI * cutoff);
        return 1.0f / (1.0f + tau * rate);
    }

    const float DerivateCutoff = 1.0f;

    float minCutoff;
    float beta;
    bool firstTime = true;
    LowpassFilter xFilter = new LowpassFilter();
    LowpassFilter dxFilter = new LowpassFilter();
};
}
