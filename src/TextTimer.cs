using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Counts a time span down on its Text with the two largest units ("2d 5h", "3h 10m", "4m 30s").
/// At zero it stops and calls onTimerEnd once.
/// </summary>
[RequireComponent(typeof(Text))]
[DisallowMultipleComponent]
public class TextTimer : MonoBehaviour
{
    public UnityEvent onTimerEnd = new UnityEvent();

    private Text timerText;
    private bool running;
    // The end is kept as a point in unscaled time, so time spent while the object is inactive
    // (when Update does not run) still counts down.
    private double endTime;

    public void StartTimer(TimeSpan remaining)
    {
        endTime = Time.unscaledTime + Math.Max(0, remaining.TotalSeconds);
        running = true;
        // Shown at once: the callers set the timer before they activate its object.
        UpdateText(Remaining());
    }

    public void Update()
    {
        if (!running)
        {
            return;
        }

        TimeSpan remaining = Remaining();
        UpdateText(remaining);
        if (remaining <= TimeSpan.Zero)
        {
            running = false;
            onTimerEnd.Invoke();
        }
    }

    private TimeSpan Remaining()
    {
        return TimeSpan.FromSeconds(Math.Max(0, endTime - Time.unscaledTime));
    }

    private void UpdateText(TimeSpan time)
    {
        if (timerText == null)
        {
            // Fetched here rather than in Awake, since StartTimer may come before the first
            // activation.
            timerText = GetComponent<Text>();
        }

        // Seconds are rounded up, so the text reaches "0m 0s" only when the time is really over.
        TimeSpan ts = TimeSpan.FromSeconds(Math.Ceiling(time.TotalSeconds));
        string text;
        if (ts.TotalDays >= 1)
            text = string.Format("{0}d {1}h", (int)ts.TotalDays, ts.Hours);
        else if (ts.TotalHours >= 1)
            text = string.Format("{0}h {1}m", ts.Hours, ts.Minutes);
        else
            text = string.Format("{0}m {1}s", ts.Minutes, ts.Seconds);

        timerText.text = text;
    }
}
