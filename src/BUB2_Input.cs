/*
 * Turns touch input from the current game's input module into aiming and shooting. Before the game
 * has started, a new touch away from the pause button starts it. While a ball is ready to shoot,
 * one tracked finger turns the bug toward the touch point each frame. Lifting or cancelling that
 * finger calls Shoot. Shoot hands the ball to physics and moves it from currentBall to movingBall
 * on the shared game controller.
 */
using UnityEngine;

public class BUB2_Input : MonoBehaviour {

    public GameObject bug;
    public BUB2_GameController game;


	void Start(){
        IslandsManager.Instance.currentGameObject.InitInputModule();
	}
	// Update is called once per frame
	void Update () {
		if(IslandsManager.Instance.currentGameObject.isRunning && IslandsManager.Instance.currentGameObject.Input.touchCount > 0 && !IslandsManager.Instance.currentGameObject.isGamePaused){
			if(game.currentBall != null && game.currentBall.readyToShoot && !game.endGame){
				TouchManager();
			}
		}

		if(!IslandsManager.Instance.currentGameObject.isGameStarted && IslandsManager.Instance.currentGameObject.Input.touchCount > 0 && !IslandsManager.Instance.currentGameObject.IsOverPauseButton() && !IslandsManager.Instance.currentGameObject.isGamePaused){
			TapToStart();
		}

	}
    /// <summary>
    /// -1 means no finger is tracked; the first touch stores its fingerId so later frames follow
    /// that finger even if other fingers touch the screen.
    /// </summary>
    private int fingerID = -1;
	private void TouchManager(){
        Touch currentTouch = IslandsManager.Instance.currentGameObject.Input.GetLastTouch();

        Vector3 worldPos = Vector3.zero;
		float degree = 0;

        if(fingerID == -1)
            fingerID = currentTouch.fingerId;
        else
            currentTouch = IslandsManager.Instance.currentGameObject.Input.GetFingerTouch(fingerID);

        if(currentTouch.fingerId == fingerID)
            if (currentTouch.phase == TouchPhase.Began || currentTouch.phase == TouchPhase.Moved ||
                currentTouch.phase == TouchPhase.Stationary)
            {
                if (!IslandsManager.Instance.currentGameObject.IsOverPauseButton())
                {
                    worldPos = Camera.main.ScreenToWorldPoint(currentTouch.position);

                    // Vector3.Angle returns 0 to 180 degrees from the right axis, so 90 - degree
                    // turns a touch straight above into 0; for example degree 30 gives a z
                    // rotation of 60, and the branches below hold it between -80 and 80.
                    degree = Vector3.Angle(worldPos - bug.transform.position, Vector3.right);
                    // Only touches at world y -350 or lower aim the bug; between -450 and -350 the
                    // angle result is overwritten and the bug snaps to 80 or -80 by which side of
                    // x = 0 was touched.
                    if (worldPos.y <= -350)
                    {

                        if (degree < 10)
                        {
                            bug.transform.eulerAngles = new Vector3(0, 0, 80);
                        }
                        else if (degree > 170)
                        {
                            bug.transform.eulerAngles = new Vector3(0, 0, -80);
                        }
                        else
                        {
                            bug.transform.eulerAngles = new Vector3(0, 0, 90 - degree);
                        }

                        if (worldPos.y > -450)
                        {
                            if (worldPos.x > 0)
                            {
                                bug.transform.eulerAngles = new Vector3(0, 0, 80);
							}else{
								bug.transform.eulerAngles = new Vector3(0, 0, -80);
							}
						}
					}
				}
			}
        // Release is checked even over the pause button, so lifting the tracked finger fires and
        // frees fingerID for the next aim.
        if (currentTouch.fingerId == fingerID)
            if (currentTouch.phase == TouchPhase.Canceled || currentTouch.phase == TouchPhase.Ended)
            {
                Shoot();
                fingerID = -1;
            }
	}

	private void TapToStart(){
		// Reacts only in the frame a touch begins, so a finger already held down does not start
		// the game.
		if(IslandsManager.Instance.currentGameObject.Input.GetLastTouch().phase == TouchPhase.Began){
			IslandsManager.Instance.currentGameObject.StartGame();
		}
	}

	void Shoot(){
		game.ballSound.clip = game.shootClip;
		game.ballSound.Play();

        game.currentBall.transform.parent = GameObject.Find("game_root").transform;
		// The body is made non-kinematic before AddForce because a kinematic Rigidbody2D is not
		// moved by impulses; the push goes along the ball's own up axis.
		game.currentBall.GetComponent<Rigidbody2D>().isKinematic = false;
        game.currentBall.GetComponent<Rigidbody2D>().AddForce(game.currentBall.transform.up * game.shootForce, ForceMode2D.Impulse);
        game.currentBall.GetComponent <Collider2D>().isTrigger = false;

        game.currentBall.moving = true;
		game.movingBall = game.currentBall;
		game.currentBall.readyToShoot = false;
		// With currentBall cleared, Update stops calling TouchManager until another ball is
		// assigned.
		game.currentBall = null;
		game.spawn = true;
		game.canSpawn = true;	
	}
	
}
