using System.Linq;
using UnityEngine;

/// <summary>
/// Class is responsible for reading players inputs in singleplayer game mode
/// </summary>
public class EAS_Input : MonoBehaviour
{
    public EAS_Bunny bunny;

    public EAS_Input()
    {
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Jumps are only read while the game is started and running, and only when the bunny is
        // grounded and not already jumping, so taps in mid-air are ignored.
        if (IslandsManager.Instance.currentGameObject.isGameStarted && IslandsManager.Instance.currentGameObject.isRunning)
        {
            if(bunny.grounded && !bunny.jumping)
            {
                TouchManager();
            }
        }
        // The start tap is read only while the game is neither started nor paused, so a tap that
        // resumes from pause does not also restart the run.
        if (!IslandsManager.Instance.currentGameObject.isGameStarted && !IslandsManager.Instance.currentGameObject.isGamePaused)
        {
            TapToStart();
        }
    }


    /// <summary>
    /// Tap to screen to start game
    /// Input: Touch
    /// </summary>
    private void TapToStart()
    {
        // Check if any touch is being detected
        Touch[] touches = TouchCreator.GetMultiplatformTouches().ToArray();
        // Taps over the pause button or during the tutorial are ignored, so those taps neither
        // start the run nor make the bunny jump.
        if (touches.Length > 0 && !IslandsManager.Instance.currentGameObject.IsOverPauseButton() && !IslandsManager.Instance.currentGameObject.isPlayingTutorial)
        {
            // Only touches in the Began phase count, so a held finger does not fire again on later
            // frames.
            foreach (var touch in touches.Where(t => t.phase == TouchPhase.Began))
            {
                IslandsManager.Instance.currentGameObject.StartGame();
                bunny.moving = true;
                bunny.Anim.SetBool("moving", bunny.moving);
                bunny.bunnySound.loop = true;
                bunny.bunnySound.clip = bunny.runClip;
                bunny.bunnySound.Play();
            }
        }
    }

    /// <summary>
    /// Detect touches of the screen
    /// Input: Touch
    /// </summary>
    private void TouchManager()
    {
        // Check if any touch is being detected
        Touch[] touches = TouchCreator.GetMultiplatformTouches().ToArray();
        if (touches.Length > 0 && !IslandsManager.Instance.currentGameObject.IsOverPauseButton() && !IslandsManager.Instance.currentGameObject.isPlayingTutorial)
        {
            // Loop through all touch and represent Touch as t
            foreach (var t in touches.Where(t => t.phase == TouchPhase.Began))
            {
                // Jump is called once per new touch in this frame, so two fingers landing together
                // call it twice.
                bunny.Jump();
            }
        }
    }
}
