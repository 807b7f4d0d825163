/*
 * Reports screenTitle as a screen view to the GoogleAnalyticsV4 singleton on Start, and does
 * nothing when no instance exists.
 */
using UnityEngine;

public class LogScreen : MonoBehaviour
{
    public string screenTitle;

    public void Start()
    {
        GoogleAnalyticsV4 googleAnalytics = GoogleAnalyticsV4.instance;
        if (googleAnalytics != null)
        {
              googleAnalytics.LogScreen(screenTitle);
        }
    }
}
