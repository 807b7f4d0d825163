/*
 * Measures the average frame rate while a game runs and stores a graphics quality choice once.
 * Start removes the component if a quality is already set, and otherwise resets the counters.
 * Update accumulates frames and time only while enabled. PauseGame and ResumeGame suspend and
 * continue that without resetting it, EndGame evaluates the result, and RestartGame starts over.
 */
using UnityEngine;

public class QueryPerformance : MonoBehaviour
{

    private float updateTime = 0;
    private int totalFrames = 0;

    //Public members
    public float minimumQueryTime = 5.0f;
    public float minimumRatioForHD = 0.8f;
	
	public void Start () 
    {
        if (PlayerManager.Instance.graphicsQuality != GameGraphicsQuality.NotSet)
        {
            Destroy(this);
            return;
        }

        updateTime = 0;
        totalFrames = 0;
        enabled = true;
    }
	
	public void Update () 
    {
        totalFrames++;
        updateTime += Time.deltaTime;
    }

    void PauseGame()
    {
        enabled = false;
    }

    void ResumeGame()
    {
        enabled = true;
    }

    void EndGame()
    {
        enabled = false;
        // A run shorter than minimumQueryTime leaves quality unset, so a later run measures again.
        if (updateTime >= minimumQueryTime) 
		{
		    int maxRefreshRate = Screen.currentResolution.refreshRate;
            float fps = ((float)totalFrames) / updateTime;
            // For example, 48 fps on a 60 Hz display gives 0.8, which meets the default threshold
            // and chooses HD.
            float ratio = fps / maxRefreshRate;
            PlayerManager player = PlayerManager.Instance;
            player.graphicsQuality = ratio >= minimumRatioForHD ? GameGraphicsQuality.HD : GameGraphicsQuality.SD;
            player.SaveData();

            // Refresh resolution after querying quality to apply it
            var sceneManager = Managers.SimpleManager<SceneManager>.Instance;
            // Reapplies the resolution so the new quality takes effect, using the current game's
            // orientation.
            sceneManager.RefreshResolution(IslandsManager.Instance.currentGame.orientation);
		}
    }

    void RestartGame()
    {
        Start();
    }
}
