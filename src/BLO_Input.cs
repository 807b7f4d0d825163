/*
 * Turns a press, drag and release on this object into a ball throw. A press spawns a pooled ball
 * at the cursor and appends it to game.currentSnowballs; every later step treats the list's last
 * element as the ball being aimed. The ball is a regular snowball, or a desintegration ball when
 * desintegrationBall is set. Dragging grows a regular snowball and its cost, and points and
 * stretches the arrow. Release launches the ball with an impulse, adds its cost to
 * snowballsCounter and, on the first throw, unfreezes the level's blocks; Update keeps the ammo
 * buttons in step with the budget game.snowballsLimit.
 */
using UnityEngine;
using UnityEngine.UI;

public class BLO_Input : MonoBehaviour {

	public BLO_GameController game;

	public Text currentSnowballlCost;

	/// <summary>
	/// Cursor-to-ball distance, capped at 400; it scales both the arrow and the launch impulse.
	/// </summary>
	private float distance;
	private float angle;
	/// <summary>
	/// Cost of the ball being aimed; set during a drag, charged and cleared on release.
	/// </summary>
	private int snowballCost;

	public int snowballsCounter;

	public GameObject arrow;
	public GameObject arrowHead;
	Vector3 screen;
	Vector3 direction;
	Vector3 snowballPos;
	AudioSource ballSound;
	/// <summary>
	/// Drag time that grows a regular snowball; starts at 0.9 and stops growing at 6.6, where the
	/// ball reaches full size.
	/// </summary>
	float snowballTimer = 0.9f;
	/// <summary>
	/// Whether the last press actually spawned a ball; OnMouseUp launches only when it is set.
	/// </summary>
	bool spawned;

	public bool levelStarted;

	/// <summary>
	/// Chooses which ball the next press spawns; Update forces it off when the budget cannot pay
	/// 25.
	/// </summary>
	public bool desintegrationBall;

	public Button snowballBtn;
	public Button desintegrationBtn;

	public Sprite activeSnowballBtn;
	public Sprite activeDesintegrationBtn;

	public Sprite nonActiveSnowballBtn;
	public Sprite nonActiveDesintegrationBtn;
	public Sprite nonInteractableDesintegrationBtn;

	// Use this for initialization
	void Start () {
		
		currentSnowballlCost.enabled = false;
		
		arrow.SetActive (false);
		arrowHead.SetActive (false);
		arrow.transform.localEulerAngles = Vector2.zero;
		// Puts the arrow head on the arrow's child named end, so it sits at the arrow tip.
		arrowHead.transform.position = arrow.transform.FindChild ("end").transform.position;
		
		ballSound = GameObject.Find ("ballSound").GetComponent<AudioSource> ();
	}

	// Update is called once per frame
	void Update () {

		// A desintegration ball costs 25, so its button is disabled once that would overrun the
		// limit; with a limit of 100 and 80 spent, 105 > 100 disables it and the selection falls
		// back to the snowball.
		if (snowballsCounter + 25 > game.snowballsLimit) {
			desintegrationBtn.interactable = false;
			desintegrationBtn.GetComponent<Image>().sprite = nonInteractableDesintegrationBtn;
			desintegrationBall = false;
		} else {
			desintegrationBtn.interactable = true;
			desintegrationBtn.GetComponent<Image>().sprite = activeDesintegrationBtn;
		}

		// The selected type's button gets its active sprite; an unaffordable desintegration button
		// keeps its non-interactable sprite even while the snowball is selected.
		if (desintegrationBall) {
			desintegrationBtn.GetComponent<Image>().sprite = activeDesintegrationBtn;
			snowballBtn.GetComponent<Image>().sprite = nonActiveSnowballBtn;
		} else {
			
			if (snowballsCounter + 25 <= game.snowballsLimit) {
				desintegrationBtn.GetComponent<Image>().sprite = nonActiveDesintegrationBtn;
				snowballBtn.GetComponent<Image>().sprite = activeSnowballBtn;
			} else {
				desintegrationBtn.GetComponent<Image>().sprite = nonInteractableDesintegrationBtn;
				snowballBtn.GetComponent<Image>().sprite = activeSnowballBtn;
			}
		}
	}
	
	/// <summary>
	/// Unity calls this when the mouse is pressed over this object's collider; nothing happens
	/// while the current minigame is not running.
	/// </summary>
	void OnMouseDown()
	{
		if (IslandsManager.Instance.currentGameObject.isRunning) {
			if (!desintegrationBall) {
				screen = Camera.main.ScreenToWorldPoint (Input.mousePosition);
				SpawnBall (screen);
			} else {
				screen = Camera.main.ScreenToWorldPoint (Input.mousePosition);
				SpawnDesitegrationBall (screen);
			}
		}
	}

	void OnMouseDrag(){

		if (IslandsManager.Instance.currentGameObject.isRunning) {
			if (game.currentSnowballs.Count > 0) {
				
				screen = Camera.main.ScreenToWorldPoint (Input.mousePosition);
				
				// direction points from the cursor back to the ball, so the ball flies opposite to
				// the drag, slingshot style.
				direction = game.currentSnowballs [game.currentSnowballs.Count - 1].transform.position - screen;
				// With the check below, distance ends each frame as the real cursor distance
				// capped at 400.
				if (distance <= 400) {
					distance = Vector3.Distance (screen, game.currentSnowballs [game.currentSnowballs.Count - 1].transform.position);
				} else {
					distance = 400f;
				}
				
				if( distance > 400 ) {
					distance = 400;
				}
				
				// Vector3.Angle is unsigned, 0 to 180 degrees from the right axis, so the sign is
				// picked below from whether the cursor is above or below the ball.
				angle = Vector3.Angle ((screen - game.currentSnowballs [game.currentSnowballs.Count - 1].transform.position),Vector3.right);

				if (!desintegrationBall) {
				
					// Growth stops when the timer reaches 6.6 or when the cost would reach the
					// remaining budget.
					if (snowballTimer < 6.6f && snowballCost + snowballsCounter < game.snowballsLimit) {
					
						snowballTimer += Time.deltaTime;
					
						// Scale, mass and trail width all follow snowballTimer / 6.6, so at the
						// starting 0.9 the ball is about 0.14 of full size.
						game.currentSnowballs [game.currentSnowballs.Count - 1].transform.localScale = new Vector3 (snowballTimer / 6.6f, snowballTimer / 6.6f, snowballTimer / 6.6f);
						game.currentSnowballs [game.currentSnowballs.Count - 1].GetComponent<Rigidbody2D> ().mass = snowballTimer / 6.6f;
						game.currentSnowballs [game.currentSnowballs.Count - 1].GetComponent<TrailRenderer> ().startWidth = 150 * snowballTimer / 6.6f;
						game.currentSnowballs [game.currentSnowballs.Count - 1].GetComponent<TrailRenderer> ().endWidth = 150 * snowballTimer / 6.6f;
					
						// Cost rises about 3.33 per second past 0.6: at 0.9 it is (int)0.9999 = 0,
						// and at 6.6 it is (int)19.998 = 19.
						snowballCost = (int)((snowballTimer - 0.6f) * 3.333f);
					
						currentSnowballlCost.text = snowballCost.ToString ();
						snowballPos = game.currentSnowballs [game.currentSnowballs.Count - 1].transform.position;
						currentSnowballlCost.rectTransform.position = new Vector3 (snowballPos.x, snowballPos.y + 50);
					
					} else if (snowballTimer >= 6.6f) {
					
						game.currentSnowballs [game.currentSnowballs.Count - 1].transform.localScale = Vector3.one;
						game.currentSnowballs [game.currentSnowballs.Count - 1].GetComponent<Rigidbody2D> ().mass = 1f;
						game.currentSnowballs [game.currentSnowballs.Count - 1].GetComponent<TrailRenderer> ().startWidth = 150;
						game.currentSnowballs [game.currentSnowballs.Count - 1].GetComponent<TrailRenderer> ().endWidth = 150;
					}

				} else {
					// A desintegration ball has a fixed cost of 25 and is not resized.
					snowballCost = 25;
				
					currentSnowballlCost.text = snowballCost.ToString ();
					snowballPos = game.currentSnowballs [game.currentSnowballs.Count - 1].transform.position;
					currentSnowballlCost.rectTransform.position = new Vector3 (snowballPos.x, snowballPos.y + 50);
				}
			
				// Arrow length is distance / 200, so the cap of 400 allows at most twice the base
				// length.
				arrow.transform.localScale = new Vector3 (distance / 200, 1, 1);
			
				if (screen.y >= game.currentSnowballs [game.currentSnowballs.Count - 1].transform.position.y) {
					arrow.transform.localEulerAngles = new Vector3 (0, 0, angle);
					arrowHead.transform.localEulerAngles = new Vector3 (0, 0, angle);
				} else {
					arrow.transform.localEulerAngles = new Vector3 (0, 0, -angle);
					arrowHead.transform.localEulerAngles = new Vector3 (0, 0, -angle);
				}
				arrowHead.transform.position = arrow.transform.FindChild ("end").transform.position;
			}
		}
	}

	void OnMouseUp()
	{
		if (IslandsManager.Instance.currentGameObject.isRunning) {
			// Launches only when the press really spawned a ball.
			if (game.currentSnowballs.Count > 0 && spawned) {
			
				game.currentSnowballs [game.currentSnowballs.Count - 1].GetComponent<Rigidbody2D> ().isKinematic = false;
				// The impulse is direction × distance / 100 × 2 × scale: a ball at scale 0.5
				// dragged 200 units gets direction × 2, a vector of length 400.
				game.currentSnowballs [game.currentSnowballs.Count - 1].GetComponent<Rigidbody2D> ().AddForce (direction * distance / 100 * 2 * (game.currentSnowballs [game.currentSnowballs.Count - 1].transform.localScale.x), ForceMode2D.Impulse);
				game.currentSnowballs [game.currentSnowballs.Count - 1].GetComponent<TrailRenderer> ().enabled = true;
			
				game.currentSnowballs [game.currentSnowballs.Count - 1].GetComponent<BLO_Snowball> ().ballSound.clip = game.currentSnowballs [game.currentSnowballs.Count - 1].GetComponent<BLO_Snowball> ().swish;
				game.currentSnowballs [game.currentSnowballs.Count - 1].GetComponent<BLO_Snowball> ().ballSound.Play ();
			
				arrow.SetActive (false);
				arrowHead.SetActive (false);
				// The cost is charged now, then the cost, timer and label are reset for the next
				// throw.
				snowballsCounter += snowballCost;

				game.snowballsLimitText.text = snowballsCounter + "/" + game.snowballsLimit;
				snowballCost = 0;
				snowballTimer = 0.9f;
				currentSnowballlCost.enabled = false;
			
				// Blocks, stones and TNTs leave kinematic mode only on the level's first throw.
				if (!levelStarted) {
					foreach (GameObject block in game.currentBlocks) {
						block.GetComponent<Rigidbody2D> ().isKinematic = false;
					}
				
					foreach (GameObject stone in game.currentStones) {
						stone.GetComponent<Rigidbody2D> ().isKinematic = false;
					}

					foreach (GameObject stone in game.currentTNTs) {
						stone.GetComponent<Rigidbody2D> ().isKinematic = false;
					}	
				
					levelStarted = true;
				}
			}
		}
	}

	void SpawnBall(Vector3 pos){
		// Spawns only while some budget remains; otherwise it clears spawned so the release does
		// nothing.
		if (snowballsCounter < game.snowballsLimit) {

			snowballTimer = 0.9f;
			spawned = true;
			currentSnowballlCost.enabled = true;
		
			GameObject ball = game.snowballsPool.Spawn ();
			ball.transform.SetParent (GameObject.Find ("snowballs").transform);
			ball.transform.position = new Vector3 (pos.x, pos.y, 0);
			ball.transform.localScale = new Vector3 (0.15f, 0.15f, 0.15f);
			// Kinematic keeps the ball hanging in place while it is aimed.
			ball.GetComponent<Rigidbody2D> ().isKinematic = true;
			arrow.SetActive (true);
			arrowHead.SetActive (true);
			arrow.transform.position = ball.transform.position;
			arrow.transform.localEulerAngles = Vector2.zero;
			arrowHead.transform.position = arrow.transform.FindChild ("end").transform.position;
			ball.transform.localEulerAngles = Vector3.zero;
			ball.GetComponent<TrailRenderer> ().enabled = false;
			ball.GetComponent<BLO_Snowball> ().destroyTimer = 2f;
		
			ball.GetComponent<BLO_Snowball> ().ice = false;
			ball.GetComponent<BLO_Snowball> ().wood = false;
			ball.GetComponent<BLO_Snowball> ().desintegration = false;
		
			ballSound.clip = ball.GetComponent<BLO_Snowball> ().beforeShoot;
			ballSound.Play ();
		
			// Added last, so drag and release act on it.
			game.currentSnowballs.Add (ball);
		} else {
			spawned = false;
		}
	}

	void SpawnDesitegrationBall(Vector3 pos){
		// Needs 25 of budget left; unlike SpawnBall it starts at half scale and leaves the timer
		// unchanged.
		if (snowballsCounter + 25 <= game.snowballsLimit) {

			spawned = true;
			currentSnowballlCost.enabled = true;
		
			GameObject ball = game.desitegrationBallsPool.Spawn ();
			ball.transform.SetParent (GameObject.Find ("snowballs").transform);
			ball.transform.position = new Vector3 (pos.x, pos.y, 0);
			ball.transform.localScale = new Vector3 (0.5f, 0.5f, 0.5f);
			ball.GetComponent<Rigidbody2D> ().isKinematic = true;
			arrow.SetActive (true);
			arrowHead.SetActive (true);
			arrow.transform.position = ball.transform.position;
			arrow.transform.localEulerAngles = Vector2.zero;
			arrowHead.transform.position = arrow.transform.FindChild ("end").transform.position;
			ball.transform.localEulerAngles = Vector3.zero;
			ball.GetComponent<TrailRenderer> ().enabled = false;
			ball.GetComponent<BLO_Snowball> ().destroyTimer = 2f;
		
			ball.GetComponent<BLO_Snowball> ().ice = false;
			ball.GetComponent<BLO_Snowball> ().wood = false;
			// With this flag set, BLO_Snowball skips its hit sounds and its resting removal.
			ball.GetComponent<BLO_Snowball> ().desintegration = true;
		
			foreach (Transform child in ball.transform) {
				child.localEulerAngles = new Vector3 (0, 0, Random.Range (0, 360));
			}
		
			ballSound.clip = ball.GetComponent<BLO_Snowball> ().beforeShoot;
			ballSound.Play (); 
		
			game.currentSnowballs.Add (ball);
		} else {
			spawned = false;
		}
	}

	public void SetDesintegrationBall(){
		desintegrationBall = true;
	}

	public void SetSnowball(){
		desintegrationBall = false;
	}
}
