/*
 * Drives a tappable ball in a keep-it-up game. Each tap pushes the ball away from the tap point,
 * adds a score based on height and vertical speed, and plays glow, sound and sparks. Update saves
 * the rigidbody velocity while the shared game runs, and ChangeGravity restores it. A pause
 * therefore zeroes motion, and a resume continues from the saved velocity. The ball stays
 * kinematic until its first tap; a ball flagged isSecond can instead be released by
 * BOU_GameController's countdown, whose startTimer this class reads and resets. Touching the
 * object named ground_collider ends the game.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class BOU_Ball : MonoBehaviour {

    public float force;
    public GameObject pointText;
    public GameObject shadow;
    public ParticleSystem sparks;
    public ParticleSystem sparksFront;
    public BOU_GameController game;
    public AudioSource ball1Sound;
    public AudioSource ball2Sound;
    public AudioClip ballHitSound;
    public AudioClip wallHitSound;

    /// <summary>
    /// isSecond marks the ball that BOU_GameController shows and counts down. started is set by the
    /// first tap or by that countdown, and it gates collisions for the second ball.
    /// </summary>
    public bool isSecond;
    public bool started;
    public SpriteRenderer glow;

    private int points = 10;
    private float difficulty;
    /// <summary>
    /// Set on the first tap and cleared on ground contact and restart; gates collisions for the
    /// first ball.
    /// </summary>
    bool isStart;

    /// <summary>
    /// Velocity from the latest Update, read by ChangeDirection and ChangePoints when a tap
    /// arrives.
    /// </summary>
    private Vector3 speed;

    /// <summary>
    /// Saved on running frames and written back every running frame by ChangeGravity; across a
    /// pause it keeps the last running velocity.
    /// </summary>
    private Vector3 pauseVelocity;
    private float pauseAngularVelocity;

    private GameObject currentParticles;
    /// <summary>
    /// Starts true so the first running frame takes a snapshot.
    /// </summary>
    private bool previousRunning = true;

    private Tween glowTween;

    private Vector3 startPos;


    // Use this for initialization
    void Start () {
        
        // Kinematic, so the ball hangs at its start position until a tap or the countdown turns
        // physics on.
        this.GetComponent<Rigidbody2D>().isKinematic = true;

        this.difficulty = IslandsManager.Instance.currentGameObject.GetDifficultyLerp(1f, 1.5f);

        this.startPos = this.transform.position;

        this.sparks.Stop();
        this.sparksFront.Stop();

        IslandsManager.Instance.currentGameObject.RegisterManagedItem(this.GetComponent<AudioSource>(), Minigame.ManagedItemBehaviour.Stop);

        this.glow.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        // Fades the glow up over 0.2 s and then plays backwards to transparent, giving one pulse;
        // it is kept paused and not auto-killed so Restart can replay it on every tap or hit.
        this.glowTween = this.glow.DOFade(1.0f, 0.2f).SetAutoKill(false).OnComplete(() => {
            this.glowTween.PlayBackwards();
        }).Pause();

    }

    // Update is called once per frame
    void Update () {

        UpdateShadow();

        // Snapshots only when this frame and the previous one were running. On the first frame
        // after a pause, previousRunning is false, so the old velocity is kept and ChangeGravity
        // restores it instead of the zero set while paused.
        if(IslandsManager.Instance.currentGame.isRunning && this.previousRunning) {
            this.pauseVelocity = this.GetComponent<Rigidbody2D>().velocity;
            this.pauseAngularVelocity = this.GetComponent<Rigidbody2D>().angularVelocity;
        }
        this.speed = this.GetComponent<Rigidbody2D>().velocity;

        this.ChangeGravity(IslandsManager.Instance.currentGameObject.GetStars());

        this.previousRunning = IslandsManager.Instance.currentGame.isRunning;

        // Sparks follow the ball, 30 units above its centre.
        this.sparks.transform.position = new Vector3(transform.position.x, transform.position.y + 30.0f);
    }

    private void RestartGame() {

        this.pauseVelocity = Vector2.zero;
        this.pauseAngularVelocity = 0.0f;
        this.GetComponent<Rigidbody2D>().velocity = Vector3.zero;
        this.GetComponent<Rigidbody2D>().angularVelocity = 0.0f;
        this.GetComponent<Rigidbody2D>().isKinematic = true;

        this.transform.position = this.startPos;

        this.isStart = false;
        this.started = false;

        // Rearms the second ball's five-second countdown in BOU_GameController.
        this.game.startTimer = 5.0f;

        this.sparks.Stop();
        this.sparksFront.Stop();
    }

    void OnMouseDown() {

        if(IslandsManager.Instance.currentGameObject.CanStartGame()) {
            IslandsManager.Instance.currentGameObject.StartGame();
        }

        if(IslandsManager.Instance.currentGame.isRunning) {

            // A second ball still in its countdown is released early by a tap; "0" is flashed to
            // close the countdown display.
            if(this.isSecond && !this.started && game.startTimer > 0.0f) {

                IslandsManager.Instance.currentGameObject.ShowText("0", new Vector2(0.0f, -510.0f), 0.05f);

                this.GetComponent<Rigidbody2D>().isKinematic = false;
            }

            if(!this.started) {
                this.started = true;
                this.GetComponent<Rigidbody2D>().isKinematic = false;
            }

            var mousPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

            var dir = new Vector2(0, 0);

            // Both branches compute the same push; the first also sets isStart, which lets ground
            // contact end the game for the first ball.
            if(!this.isStart) {
                dir = this.ChangeDirection(dir, mousPos);

                this.isStart = true;
            }
            else {
                dir = this.ChangeDirection(dir, mousPos);
            }

            this.glowTween.Restart();
            this.glowTween.Play();

            this.GetComponent<AudioSource>().Play();

            this.GetComponent<Rigidbody2D>().AddForce(dir);

            // The value passed in is not used; points come only from the current height and
            // vertical speed.
            this.points = this.ChangePoints(this.points);

            this.showPoints(this.points.ToString(), new Vector3(transform.position.x, transform.position.y - 200.0f, transform.position.z));

            IslandsManager.Instance.currentGameObject.ChangeScore(this.points);

            StartCoroutine(this.ShowParticles(0.3f));
        }
    }

    void OnCollisionEnter2D(Collision2D collision) {

        // Collisions are ignored until this ball is in play, so contacts before release neither
        // end the game nor make sounds.
        if((this.isStart && !this.isSecond) ||
            (this.started && this.isSecond)) {

            if(collision.gameObject.name == "ground_collider") {
                IslandsManager.Instance.currentGameObject.EndGame();

                // Clears the saved velocity so nothing is carried into the next run.
                this.pauseVelocity = Vector3.zero;
                this.pauseAngularVelocity = 0.0f;

                this.isStart = false;
            }

            if(collision.gameObject.name == "left_collider" || collision.gameObject.name == "right_collider") {

                // A second ball uses ball2Sound when it is free and otherwise falls through to
                // ball1Sound if that is free; a first ball uses only ball1Sound. A sound already
                // playing is never cut off.
                if(this.isSecond && !this.ball2Sound.isPlaying) {
                    this.ball2Sound.clip = this.wallHitSound;
                    this.ball2Sound.Play();
                }
                else if(!this.ball1Sound.isPlaying) {
                    this.ball1Sound.clip = this.wallHitSound;
                    this.ball1Sound.Play();
                }

            }

            if(collision.gameObject.tag == "GameRoot") {

                // Restarts the pulse only when idle, so rapid contacts don't cut it short.
                if(!this.glowTween.IsPlaying()) {
                    this.glowTween.Restart();
                    this.glowTween.Play();
                }

                if(this.isSecond && !this.ball2Sound.isPlaying) {
                    this.ball2Sound.clip = this.ballHitSound;
                    this.ball2Sound.Play();
                }
                else if(!this.ball1Sound.isPlaying) {
                    this.ball1Sound.clip = this.ballHitSound;
                    this.ball1Sound.Play();
                }
            }
        }     
    }

    void showPoints(string points, Vector3 ballPos) {

        var text = Instantiate(this.pointText);
        var rectTransform = text.GetComponent<RectTransform>();
        // The label is parented to the ball's ballCanvas child, placed at the given world
        // position, and destroyed after 0.5 s.
        text.transform.SetParent(this.transform.FindChild("ballCanvas"));

        rectTransform.transform.position = ballPos;

        text.GetComponent<Text>().text = "+" + points;
        Destroy(text, 0.5f);
    }

    Vector2 ChangeDirection(Vector2 dir, Vector3 mousePos) {

        // The horizontal push is opposite the tap offset, scaled by 0.75; a tap 100 units right of
        // centre gives x = -75.
        dir.x = -(mousePos.x - this.transform.position.x) * 0.75f;

        // When falling faster than 500, the push scales with fall speed over 875, so speed.y -1750
        // gives 2 × force. When rising faster than 500, it scales with speed over 1200. Otherwise
        // it is full force for taps below centre and force / 1.5 for taps above. A tap exactly
        // level with the centre leaves y at 0.
        if(mousePos.y < this.transform.position.y && speed.y < -500) {
            dir.y = (-speed.y / 875) * this.force;
        }
        else if(mousePos.y < this.transform.position.y && speed.y > 500.0f) {
            dir.y = (speed.y / 1200) * this.force;
        }
        else if(mousePos.y < this.transform.position.y) {
            dir.y = this.force;
        }
        else if(mousePos.y > this.transform.position.y && speed.y < -500) {
            dir.y = (-speed.y / 875) * this.force;
        }
        else if(mousePos.y > this.transform.position.y && speed.y > 500.0f) {
            dir.y = (speed.y / 1200) * this.force;
        }
        else if(mousePos.y > this.transform.position.y) {
            dir.y = this.force / 1.5f;
        }

        return dir;
    }

    int ChangePoints(int pts) {

        if(speed.y > 0.0f) {
            // Points fall with height and grow with vertical speed; falling uses 1800 and rising
            // 1500, and both are divided by difficulty. pts / 5 is integer division, so the result
            // is floored to a multiple of 5 before adding 10. For example, y 300, speed.y -600 and
            // difficulty 1 give 360 and then 370.
            pts = (int)((1.0f / this.transform.position.y) * 1500.0f * speed.y / 10.0f / this.difficulty);
            pts = (int)(Mathf.Round(pts / 5) * 5) + 10;
        }
        else {
            pts = (int)((1.0f / this.transform.position.y) * 1800.0f * -(speed.y) / 10.0f / this.difficulty);
            pts = (int)(Mathf.Round(pts / 5) * 5) + 10;
        }
        return pts;
    }

    void ChangeGravity(float stars) {

        if(IslandsManager.Instance.currentGame.isRunning) {

            this.GetComponent<Rigidbody2D>().velocity = this.pauseVelocity;
            this.GetComponent<Rigidbody2D>().angularVelocity = this.pauseAngularVelocity;

            // Gravity scale by stars: 3 or more gives 1.5 × difficulty, 2 gives 1.25 ×, and
            // anything lower gives 1.0 ×.
            if(stars >= 3) {
                this.GetComponent<Rigidbody2D>().gravityScale = 1.5f * this.difficulty;
            }
            else if(stars >= 2) {
                this.GetComponent<Rigidbody2D>().gravityScale = 1.25f * this.difficulty;
            }
            else if(stars >= 1) {
                this.GetComponent<Rigidbody2D>().gravityScale = 1.0f * this.difficulty;
            }
            else {
                this.GetComponent<Rigidbody2D>().gravityScale = 1.0f * this.difficulty;
            }
        }
        else {
            // While paused, gravity and motion are zeroed, but pauseVelocity is left untouched for
            // the resume.
            this.GetComponent<Rigidbody2D>().gravityScale = 0;
            this.GetComponent<Rigidbody2D>().velocity = Vector3.zero;
            this.GetComponent<Rigidbody2D>().angularVelocity = 0.0f;
        }
    }

    void UpdateShadow() {

        // The shadow follows x with a 6-unit offset and keeps its own y. Its scale is 540 / ball
        // y, so y 540 gives 1 and y 1080 gives 0.5.
        var position = new Vector3(this.transform.position.x - 6, this.shadow.transform.position.y);
        this.shadow.transform.position = position;
        this.shadow.transform.localScale = new Vector3((1.0f / transform.position.y * 540.0f), (1.0f / transform.position.y * 540.0f));

    }

    public IEnumerator ShowParticles(float time) {

        // Both spark systems run for the given seconds and then stop.
        this.sparks.Play();
        this.sparksFront.Play();

        yield return new WaitForSeconds(time);

        this.sparks.Stop();
        this.sparksFront.Stop();
    }

}
