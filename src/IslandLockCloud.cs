using UnityEngine;

/// <summary>
/// One cloud of a locked island's cover. It drifts gently left and right around the place the
/// scene gives it, each cloud at its own phase, until the unlock animation pauses it and moves it
/// away with tweens.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
[DisallowMultipleComponent]
public class IslandLockCloud : MonoBehaviour
{
    /// <summary>
    /// How far the cloud drifts to each side of its start, in local units.
    /// </summary>
    public float amplitude = 0.25f;

    /// <summary>
    /// Seconds for one full drift there and back.
    /// </summary>
    public float period = 6f;

    /// <summary>
    /// While paused the cloud leaves its position alone, so a tween can move it.
    /// </summary>
    public bool IsPaused { get; set; }

    private Vector3 startPosition;
    private float phase;
    private float elapsed;

    public void Awake()
    {
        startPosition = transform.localPosition;
        // A random phase keeps the clouds of one island from drifting in step.
        phase = Random.Range(0f, 2f * Mathf.PI);
    }

    public void Update()
    {
        if (IsPaused || period <= 0f)
        {
            return;
        }

        elapsed += Time.deltaTime;
        // The offset is a sine of time, so the drift slows down at both ends; at a phase of 0 the
        // cloud starts at its scene place moving right.
        float offset = amplitude * Mathf.Sin(phase + elapsed * 2f * Mathf.PI / period);
        transform.localPosition = new Vector3(startPosition.x + offset, startPosition.y, startPosition.z);
    }
}
