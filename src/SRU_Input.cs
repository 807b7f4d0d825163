/*
 * Turns touches into start and jump commands for the spider. Before the run, or whenever the
 * spider is stopped and the game is not paused, any new touch starts the game, makes the spider's
 * body dynamic with zero velocity, and starts the run animation and sound. During the run, each
 * new touch in the upper three quarters of the screen calls Jump(true) and each one in the bottom
 * quarter calls Jump(false), punching the matching arrow. Touches are ignored over the pause
 * button or while a tutorial plays.
 */
using UnityEngine;

using UnityEngine.UI;

using System.Linq;
using DG.Tweening;

public class SRU_Input : MonoBehaviour{

    public SRU_Spider spider;
    public SRU_GameController game;

    public Image upArrow;
    public Image downArrow;

    /// <summary>
    /// Both rects take the current screen size before each touch check. Touch y starts at the bottom, so the
    /// bottom quarter is "down" and the rest is "up". At 1920x1080, the bottom rect spans y 0 to
    /// 270.
    /// </summary>
    Rect bottomRect = new Rect(0, 0, Screen.width, Screen.height/4);
    Rect upRect = new Rect(0, Screen.height/4, Screen.width, Screen.height*0.75f);
	// Use this for initialization
	void Start () {
        
    }

    // Update is called once per frame
    void Update()
    {

        if (IslandsManager.Instance.currentGameObject.isGameStarted && IslandsManager.Instance.currentGameObject.isRunning && spider.moving && !spider.dead)
        {
            TouchManager();
        }
        else if (!IslandsManager.Instance.currentGameObject.isGameStarted && !IslandsManager.Instance.currentGameObject.isGamePaused && !spider.moving)
        {
            TapToStart();
        }
        else if( !IslandsManager.Instance.currentGameObject.isGamePaused && !spider.moving)
        {
            TapToStart();
        }      
    }

    void TapToStart()
    {
        Touch[] touches = (TouchCreator.GetMultiplatformTouches()).ToArray();
        if (touches.Length > 0)
        {
            if (!IslandsManager.Instance.currentGameObject.IsOverPauseButton() && !IslandsManager.Instance.currentGameObject.isPlayingTutorial)
            {
                // The body runs once per touch that began this frame, so two simultaneous new
                // touches call StartGame twice.
                foreach (Touch t in touches.Where(t => t.phase == TouchPhase.Began))
                {
                    IslandsManager.Instance.currentGameObject.StartGame();
                    spider.Rigid.isKinematic = false;
                    // Clears any leftover velocity so the run starts from rest once the body is
                    // dynamic.
                    spider.Rigid.velocity = Vector2.zero;
                    spider.moving = true;
                    game.runSound.Play();
                    spider.Anim.SetBool("moving", spider.moving);
                }
            }
        }
    }

    void TouchManager()
    {
        Touch[] touches = (TouchCreator.GetMultiplatformTouches()).ToArray();
        bottomRect = new Rect(0, 0, Screen.width, Screen.height/4);
        upRect = new Rect(0, Screen.height/4, Screen.width, Screen.height*0.75f);

        if (touches.Length > 0)
        {
            if (!IslandsManager.Instance.currentGameObject.IsOverPauseButton() && !IslandsManager.Instance.currentGameObject.isPlayingTutorial)
            {
                foreach (Touch t in touches.Where(t => t.phase == TouchPhase.Began))
                {
                    // The upper rect is tested first. Its bottom edge is inclusive, so a touch
                    // exactly at height/4 (270 at 1080 pixels) jumps up, and a touch at or above
                    // the screen height matches neither rect.
                    if(upRect.Contains(t.position))
                    {
                        spider.Jump(true);

                        // A negative punch briefly shrinks the arrow over 0.2 s with 10 vibrations
                        // before it springs back to its scale.
                        upArrow.transform.DOPunchScale(new Vector3(-0.25f, -0.25f, -0.25f), 0.2f, 10, 1f);
                    }
                    else if(bottomRect.Contains(t.position))
                    {
                        spider.Jump(false);

                        downArrow.transform.DOPunchScale(new Vector3(-0.25f, -0.25f, -0.25f), 0.2f, 10, 1f);
                    }
                }
            }
        }
    }
}
