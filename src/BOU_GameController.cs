/*
 * Controls the second ball. Each frame it shows the ball and its shadow once the current minigame
 * reports at least one star, and hides them otherwise. While the game runs and the ball has not
 * started, it counts startTimer down from 5, showing the digits 5 to 0. When the timer runs out,
 * it turns on the ball's physics with an upward push. BOU_Ball reads this timer to allow an early
 * release by tap and resets it to 5 on restart.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BOU_GameController : MonoBehaviour {

    public BOU_Ball secondBall;
    public GameObject secondShadow; 
    
    private float stars;
    public float startTimer = 5.0f;
    
    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
    
        this.stars = IslandsManager.Instance.currentGameObject.GetStars();

        if(this.stars >= 1) {
            if(!this.secondBall.isActiveAndEnabled) {
                this.secondBall.gameObject.SetActive(true);
                // Kinematic only on activation, so an already active ball is left as it is.
                this.secondBall.GetComponent<Rigidbody2D>().isKinematic = true;

                this.secondShadow.SetActive(true);
            }
        }
        else {
            this.secondBall.gameObject.SetActive(false);
            this.secondShadow.SetActive(false);
        }
        
        if(!this.secondBall.started && this.secondBall.isActiveAndEnabled && IslandsManager.Instance.currentGame.isRunning) {
            // The exact match on 5.0 holds only before the first decrement. The other windows are
            // 0.1 s wide, so each digit is sent on every frame inside it, and a frame step that
            // jumps a window skips that digit.
            if(this.startTimer == 5.0f) {
                IslandsManager.Instance.currentGameObject.ShowText("5", new Vector2(0.0f, -510.0f), 1.0f);
            }
            else if(this.startTimer <= 4.0f && this.startTimer >= 3.9f) { 
                IslandsManager.Instance.currentGameObject.ShowText("4", new Vector2(0.0f, -510.0f), 1.0f);
            }
            else if(this.startTimer <= 3.0f && this.startTimer >= 2.9f) {
                IslandsManager.Instance.currentGameObject.ShowText("3", new Vector2(0.0f, -510.0f), 1.0f);
            }
            else if(this.startTimer <= 2.0f && this.startTimer >= 1.9f) {
                IslandsManager.Instance.currentGameObject.ShowText("2", new Vector2(0.0f, -510.0f), 1.0f);
            }
            else if(this.startTimer <= 1.0f && this.startTimer >= 0.9f) {
                IslandsManager.Instance.currentGameObject.ShowText("1", new Vector2(0.0f, -510.0f), 1.0f);
            }
            else if(this.startTimer <= 0.1f && this.startTimer >= 0.0f) {            
                IslandsManager.Instance.currentGameObject.ShowText("0", new Vector2(0.0f, -510.0f), 0.05f);
            }

            // The timer can step below zero; the next frame then releases the ball with an upward
            // force of 100. Setting started ends this countdown block.
            if(this.startTimer > 0.0f) this.startTimer -= Time.deltaTime;
            else {
                this.secondBall.GetComponent<Rigidbody2D>().isKinematic = false;
                this.secondBall.GetComponent<Rigidbody2D>().AddForce(new Vector2(0.0f, 100.0f));
                this.secondBall.started = true;
            }
        }
    }
}
