/*
 * Runs a countdown for one active boost and shows it as a UI fill, then undoes that boost's effect
 * on the shared ARK_GameController state when the count ends. Update calls HandleBoostTime only
 * while the current game is running. HandleBoostTime lowers boostTimer each frame and, on expiry,
 * calls DeactivateBoost and removes this timer from game.timers. DeactivateBoost restores balls,
 * platform, speed and flags for the given type, hides the timer's parent and may shift the other
 * timers up a slot.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ARK_Timer : MonoBehaviour {

	public int id;
	public bool deactivated;

	public enum BoostType
	{
	fireball,
	superball,
	glue,
	cannons,
	speedUp,
	slowDown,
	extended,
	shorten
	};
	public BoostType boost;
	
	/// <summary>
	/// Seconds left; compared with time to size the fill.
	/// </summary>
	public float boostTimer = 10f;
	public float time = 10f;
	private ARK_GameController game;

	void Start(){
		game = GameObject.Find("game_root").GetComponent<ARK_GameController>();
	}
	
	void Update () {
		if(IslandsManager.Instance.currentGameObject.isRunning)
			HandleBoostTime();
	}

    public void HandleBoostTime()
    {

        // The timer only counts while its parent UI slot is shown.
        if (transform.parent.gameObject.activeSelf)
        {
            transform.FindChild("boost").GetComponent<Image>().SetNativeSize();
            if (boostTimer > 0)
            {
                boostTimer -= Time.deltaTime;
            }
            else
            {
                // Keeps the revert from running again on later frames once the count has passed
                // zero.
                if (!deactivated)
                {
                    DeactivateBoost(boost);
                    game.timers.Remove(this);
                }
            }
            // The fill shows the share of time left, e.g. 2.5 of 10 seconds gives 0.25.
            GetComponent<Image>().fillAmount = boostTimer / time;
        }
    }

	/// <summary>
	/// Moves every timer whose id is at least this one's id, this timer included, one slot back.
	/// Ids 0 to 2 use the first column, and higher ids use a second column shifted by timerOffset.
	/// For example, id 4 becomes 3 and is placed at first.x plus the offset, one offset step down
	/// from first.y. Id 3 becomes 2 and sits at first.x, two steps down.
	/// </summary>
	void MoveTimers(){
		int removedId = id;
		foreach(ARK_Timer timer in game.timers){
			if(timer.id < removedId)
				continue;
			timer.id--;
			if(timer.id > 2)
				timer.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector3(game.firstTimerPos.x + game.timerOffset,game.firstTimerPos.y + game.timerOffset * (timer.id - 2),0);
            else
				timer.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector3(game.firstTimerPos.x,game.firstTimerPos.y + game.timerOffset * timer.id,0);

        }

	}

	public void DeactivateBoost(BoostType type)
	{
        // A ball that still has fire keeps the fire look when super ends. The fireball branch
        // below mirrors this for super.
        if (type == BoostType.superball) { 
            foreach (ARK_Ball ball in game.balls)
            {
                if (ball.fire)
                {
                    ball.GetComponent<SpriteRenderer>().sprite = game.fireBall;
                    ball.transform.FindChild("trail").GetComponent<TrailRenderer>().material = game.fireTrail;

                }
                else
                {
                    ball.GetComponent<SpriteRenderer>().sprite = game.normalBall;
                    ball.transform.FindChild("trail").GetComponent<TrailRenderer>().material = game.normalTrail;
                }
                ball.super = false;
            }
            game.superBalls = false;
        }

        if (type == BoostType.fireball) { 
            foreach (ARK_Ball ball in game.balls)
            {
                if (ball.super)
                {
                    ball.GetComponent<SpriteRenderer>().sprite = game.superBall;
                    ball.transform.FindChild("trail").GetComponent<TrailRenderer>().material = game.superTrail;
                }
                else
                {
                    ball.GetComponent<SpriteRenderer>().sprite = game.normalBall;
                    ball.transform.FindChild("trail").GetComponent<TrailRenderer>().material = game.normalTrail;
                }
                ball.fire = false;
            }
            game.fireBalls = false;
        }



		if(type == BoostType.cannons){
			game.currentPlatform.transform.FindChild("cannon_left").gameObject.SetActive(false);
			game.currentPlatform.transform.FindChild("cannon_right").gameObject.SetActive(false);
			game.cannons = false;
		}

		// Both size boosts return to platformNormal. Glue and cannons are hidden on the old
		// platform and shown again on the new one. The last child tagged Interactive is carried
		// over.
		if(type == BoostType.extended || type == BoostType.shorten){
			GameObject block = null;
			
			foreach(Transform bl in game.currentPlatform.transform){
				if(bl.CompareTag("Interactive")){
					block = bl.gameObject;
				}
			}
			if(game.glued)
				game.currentPlatform.transform.FindChild("glue").gameObject.SetActive(false);

			if(game.cannons){
				game.currentPlatform.transform.FindChild("cannon_left").gameObject.SetActive(false);
				game.currentPlatform.transform.FindChild("cannon_right").gameObject.SetActive(false);
			}
			game.currentPlatform.SetActive(false);
			game.currentPlatform = game.platformNormal;
			if(block != null)
				block.transform.parent = game.currentPlatform.transform;

			// Running cavemen tweens are stopped before the cavemen are placed at the normal
			// platform's offsets.
			if(game.shorten){
				game.caveman1.transform.DOKill();
				game.caveman2.transform.DOKill();
				game.caveman1.transform.position = new Vector2(game.currentPlatform.transform.position.x + game.input.normalXCaveman1, game.caveman1.transform.position.y);
				game.caveman2.transform.position = new Vector2(game.currentPlatform.transform.position.x + game.input.normalXCaveman2, game.caveman2.transform.position.y);
			}

			game.currentPlatform.SetActive(true);
			
			game.extended = false;
			game.shorten = false;

			// Only balls resting on the platform are re-parented, so they travel with the new
			// platform.
			foreach(ARK_Ball ball in game.balls){
				if(!ball.moving)
				{
					if(ball.transform.parent != game.currentPlatform.transform){
			   			ball.transform.parent = game.currentPlatform.transform;
					}
				}
			}
			 
			if(game.cannons){
				game.currentPlatform.transform.FindChild("cannon_left").gameObject.SetActive(true);
				game.currentPlatform.transform.FindChild("cannon_right").gameObject.SetActive(true);
			}
			 
			if(game.glued)
				game.currentPlatform.transform.FindChild("glue").gameObject.SetActive(true);
		}
		 
		if(type == BoostType.speedUp){
			// Undoes the speed change by dividing ball velocity by 1.5. slowDown below multiplies
			// velocity by 2 instead.
			game.speed = 1000f;
			foreach(ARK_Ball ball in game.balls){
				ball.transform.FindChild("trail").GetComponent<TrailRenderer>().time = 0.3f;
				ball.GetComponent<Rigidbody2D>().velocity /= 1.5f;
			}
			
			game.speedUp = false;
		}
		 
		if(type == BoostType.slowDown){
			game.speed = 1000f;
			foreach(ARK_Ball ball in game.balls){
				ball.transform.FindChild("trail").GetComponent<TrailRenderer>().time = 0.3f;
				ball.GetComponent<Rigidbody2D>().velocity *= 2;
			}
			 
			game.slowDown = false;
		}
		 
		if(type == BoostType.glue){
			game.currentPlatform.transform.FindChild("glue").gameObject.SetActive(false);
			game.glued = false;
			
			// Marks the balls ready so every ball held by the glue is fired.
			game.input.ballReady = true;
			foreach(ARK_Ball ball in game.balls){
				game.input.ShootBall(ball);
			}
		}
		 
		// Restores the full ten-second count and hides this timer's slot.
		boostTimer = 10;
		
		transform.parent.gameObject.SetActive(false);
		
		if(game.currentBlocks.Count > 0)
			MoveTimers();

		deactivated = true;
	}
}
