/*
 * Drives the player frog: its physics under a time scale, grounding, landing on columns, death by
 * wall, enemy or trigger, pickups, the magnet pull on gold, and pause and restart. Update first
 * keeps the animator running and blinking, then, while the game runs, advances the death countdown
 * and the magnet before checking the ground. Collisions set dead and the animator's death bools,
 * and Update clears those bools once dead is false again. FixedUpdate adds gravity scaled by
 * TimeScale. The game controller calls OnPause, OnResume, Reset and OnContinue, and OnResume
 * restores the velocity that LateUpdate last recorded.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class CAT_Frog : MonoBehaviour
{
    float _timeScale = 1.5f;

    /// <summary>
    /// Scaling divides mass and multiplies velocities by the scale, and each later set first undoes
    /// the previous scale. For example, with mass 1 and velocity (10,0), setting 1.5 gives mass
    /// 0.667 and velocity (15,0). Setting 3 afterwards returns to mass 1 and (10,0), then gives
    /// 0.333 and (30,0).
    /// </summary>
    public float TimeScale
    {
        get { return _timeScale; }
        set
        {
            // No scaling has been applied yet on the first set, so there is nothing to undo.
            if (!first)
            {
                _rigidbody.mass *= TimeScale;
                _rigidbody.velocity /= TimeScale;
                _rigidbody.angularVelocity /= TimeScale;
            }
            first = false;
            _timeScale = Mathf.Abs(value);

            _rigidbody.mass /= TimeScale;
            _rigidbody.velocity *= TimeScale;
            _rigidbody.angularVelocity *= TimeScale;
        }
    }

    public bool grounded = true;
    public bool dead;
    public bool jumping;

    public CAT_GameController game;
    public CAT_GoldSpawner goldSpawner;
    public CAT_ColumnSpawner columnSpawner;
    public CAT_BoostSpawner boostSpawner;
    public int pointsForColumn = 50;
    public int pointsForGold = 25;
    public CAT_Column currentColumn;
    public CAT_CameraFollow cameraFollow;
    public CAT_Input input;

    public GameObject wallHit;
    public GameObject enemyHit;
    public GameObject collect;

    public Animator Anim
    {
        get { return _animator; }
    }

    public Rigidbody2D Rigid
    {
        get { return _rigidbody; }
    }

    public LayerMask groundLayer;

    private Animator _animator;
    private Rigidbody2D _rigidbody;
    private Collider2D[] _colliders;
    private Collider2D groundCollider;

    /// <summary>
    /// Seconds between dead being set and Die ending the game.
    /// </summary>
    private float dieTimer = 1;
    /// <summary>
    /// Seconds until the next blink; refilled with a random 3 to 5.
    /// </summary>
    private float eyeTimer = 3;
    private Vector2 previousVelocity;
    /// <summary>
    /// Multiplied by magnetSpeed in PullGold, giving 900 units per second of pull.
    /// </summary>
    float speedFactor = 60;

    bool first = true;

    private float magnetSpeed = 15.0f;

    void Awake()
    {
        _animator = GetComponent<Animator>();
        _rigidbody = GetComponent<Rigidbody2D>();
        // Reapplies the initial 1.5 scale to the rigidbody. It must come after _rigidbody is
        // assigned, since the setter uses it.
        TimeScale = _timeScale;
        _colliders = GetComponentsInChildren<Collider2D>();
    }

    void Start()
    {
        groundCollider = transform.FindChild("groundCollider").GetComponent<Collider2D>();

        cameraFollow.moving = true;
    }

    void Update()
    {
        // While not paused, this forces the animator back to speed 1, undoing the speed 0 set by
        // OnPause.
        if (!IslandsManager.Instance.currentGameObject.isGamePaused)
        {
            if (_animator.speed != 1)
            {
                _animator.speed = 1;
            }
            HandleBlinking();
        }

        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            // Die and PullGold run before the alive check, so the death countdown keeps going
            // after dead is set.
            Die();
            PullGold();
            if (!dead && !currentColumn.destroyed)
            {
                this.grounded = groundCollider.IsTouchingLayers(groundLayer);
                _animator.SetBool("jumping", !grounded);

                // Rightward velocity is cancelled unless a jump is in progress, so the frog moves
                // right only while jumping.
                if (Rigid.velocity.x > 0 && !jumping)
                {
                    Rigid.velocity = Vector2.zero;
                }

                // The camera follows only while the frog is grounded and the camera allows it.
                // Leaving the ground stops it.
                if (grounded && !cameraFollow.moving && cameraFollow.canMove)
                {
                    cameraFollow.moving = true;
                }
                else if (!grounded && cameraFollow.moving)
                {
                    cameraFollow.moving = false;
                }
            }
        }

        // A wall death disables every collider, so the first collider stands for all of them.
        // Falling below -1000 in that state ends the game at once and freezes the body.
        if (transform.position.y < -1000 && !_colliders[0].enabled)
        {
			IslandsManager.Instance.currentGameObject.EndGame(false);
            dead = true;
            _rigidbody.isKinematic = true;
        }

        // During an earthquake or on a moving column, the frog counts as grounded even when the
        // ground check misses.
        if (!jumping && !grounded)
        {
            if (game.earthquakeActive || currentColumn.moving)
            {
                grounded = true;
                _animator.SetBool("jumping", !grounded);
            }
        }

        if (!dead)
        {
            // Clears death flags left over from a previous death once the frog is alive again, for
            // example after Die resets dead.
            if (_animator.GetBool("wall_dead") || _animator.GetBool("enemy_dead"))
            {
                _animator.SetBool("wall_dead", false);
                _animator.SetBool("enemy_dead", false);
            }
        }
    }

    void FixedUpdate()
    {
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            // Mass was divided by TimeScale, so dividing by mass and multiplying by a scaled step
            // gives TimeScale squared. With scale 1.5 and an original mass of 1, each step adds
            // 2.25 times gravity times fixedDeltaTime.
            var gravity = Physics2D.gravity / Rigid.mass;
            var deltaTime = Time.fixedDeltaTime * TimeScale;

            Rigid.velocity += gravity * deltaTime;
        }
    }

    void LateUpdate()
    {
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            previousVelocity = Rigid.velocity;
        }
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        if (coll.gameObject.tag == "Safe")
        {
            if (!dead)
            {
                // Points and reparenting happen only when landing on a column that does not
                // already hold the frog. Landing again on the same column just stops the frog.
                // Being parented makes the frog move with its column.
                if (!coll.gameObject.GetComponent<CAT_Column>().hasFrog)
                {
                    IslandsManager.Instance.currentGameObject.ChangeScore(pointsForColumn);
                    currentColumn.hasFrog = false;
                    currentColumn = coll.gameObject.GetComponent<CAT_Column>();
                    this.transform.parent = currentColumn.transform;
                    currentColumn.hasFrog = true;
                    game.frogSound.clip = game.landClip;
                    game.frogSound.Play();
                }
                _animator.SetBool("jumping", false);
                Rigid.velocity = Vector2.zero;
                cameraFollow.moving = true;
                jumping = false;
            }
        }

        if (coll.gameObject.tag == "Wall")
        {
            if (!grounded)
            {
                // A wall kills only in the air and when the frog is left of the wall's x plus 50.
                // The frog is then slid to 43 left of the wall and all its colliders are disabled,
                // so it falls until the -1000 check in Update ends the game.
                if (this.transform.position.x < coll.transform.position.x + 50)
                {
                    dead = true;
                    _animator.SetBool("wall_dead", true);
                    _animator.Play("death_wall", 0, 0);
                    this.transform.DOMoveX(coll.transform.position.x - 43, 0.5f);
                    foreach (Collider2D c in _colliders)
                    {
                        c.enabled = false;
                    }
                    Rigid.velocity = new Vector2(0, -5.0f);
                    wallHit.transform.position = new Vector3(coll.transform.position.x - 43, this.transform.position.y, 0);
                    wallHit.GetComponent<Animator>().Play("hit");
                    game.frogSound.clip = game.hitWallClip;
                    game.frogSound.Play();
                }
            }
        }

        if (coll.gameObject.tag == "Enemy")
        {
            // An enemy kills whether or not the frog is grounded. The enemy's collider and every
            // column's colliders are disabled so the frog drops. The spawners' OnContinue turns
            // them back on.
            Rigid.velocity = Vector2.zero;
            enemyHit.transform.position = this.transform.position;
            enemyHit.SetActive(true);
            enemyHit.GetComponent<Animator>().Play("enemyHit");
            dead = true;
            _animator.SetBool("enemy_dead", true);

            coll.gameObject.GetComponent<Collider2D>().enabled = false;

            foreach (GameObject c in columnSpawner.currentColumns)
            {
                foreach (Collider2D col in c.GetComponent<CAT_Column>().Colliders)
                {
                    col.enabled = false;
                }
            }

            game.frogSound.clip = game.hitEnemyClip;
            game.frogSound.Play();
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "PointsObject")
        {
            collect.SetActive(true);
            collect.transform.position = other.transform.position;
            collect.GetComponent<Animator>().Play("collect", 0, 0);

            // The bonus depends on the gold's remaining timer, which counts down from 3.5. Above 2
            // it is worth three times, above 1 twice, and otherwise the base. For example, a timer
            // of 1.4 gives 50 with pointsForGold at 25.
            if (other.GetComponent<CAT_Gold>().timer > 2)
            {
                IslandsManager.Instance.currentGameObject.ChangeScore(pointsForGold * 3);
                game.SpawnPoints(other.transform.position, pointsForGold * 3);
            }
            else if (other.GetComponent<CAT_Gold>().timer > 1)
            {
                IslandsManager.Instance.currentGameObject.ChangeScore(pointsForGold * 2);
                game.SpawnPoints(other.transform.position, pointsForGold * 2);
            }
            else
            {
                IslandsManager.Instance.currentGameObject.ChangeScore(pointsForGold);
                game.SpawnPoints(other.transform.position, pointsForGold);
            }

            // Removing the gold from the spawner's list before hiding it stops PullGold and the
            // gold's own cleanup from handling it again.
            goldSpawner.currentGold.Remove(other.gameObject);
            other.gameObject.SetActive(false);

            game.collectSound.clip = game.collectGoldClip;
            game.collectSound.Play();
        }

        if (other.tag == "Interactive")
        {
            collect.SetActive(true);
            collect.transform.position = other.transform.position;
            collect.GetComponent<Animator>().Play("collect", 0, 0);

            // The kind of boost is chosen by which named child the pickup has. A magnet lasts 10
            // seconds and an earthquake 5.
            if (other.transform.FindChild("magnet"))
            {
                game.SetUpTimer(10, CAT_Timer.BoostType.magnet);
            }
            else if (other.transform.FindChild("earthquake"))
            {
                game.SetUpTimer(5, CAT_Timer.BoostType.earthquake);
            }

            boostSpawner.currentBoosts.Remove(other.gameObject);
            other.gameObject.SetActive(false);

            game.collectSound.clip = game.collectBoostClip;
            game.collectSound.Play();
        }

        if (other.tag == "Deadly")
        {
            IslandsManager.Instance.currentGameObject.EndGame(false);
            dead = true;
            currentColumn.Reset();
        }

        if (other.tag == "Respawn")
        {
            other.GetComponent<CAT_Portal>().Teleport();
        }

        if (other.tag == "Gravity")
        {
            // This only marks the frog dead, so Die ends the game after dieTimer runs out.
            dead = true;
        }
    }

    void HandleBlinking()
    {
        if (eyeTimer > 0)
        {
            eyeTimer -= Time.deltaTime;
        }
        else
        {
            // Restarts the eyes state on animator layer 1 from its beginning.
            _animator.Play("eyes", 1, 0);
            eyeTimer = Random.Range(3f, 5f);
        }
    }

    void Die()
    {
        if (dead)
        {
            // Counts down while dead. At zero it refills the timer, clears dead and ends the game
            // with false.
            if (dieTimer > 0)
            {
                dieTimer -= Time.deltaTime;
            }
            else
            {
                dieTimer = 1;
                dead = false;
                IslandsManager.Instance.currentGameObject.EndGame(false);
            }
        }
    }

    void PullGold()
    {
        if (game.magnetActive)
        {
            int counter = 0;
            foreach (GameObject go in goldSpawner.currentGold)
            {
                float distToTarget = Vector3.Distance(go.transform.position, transform.position);

                // Gold within 750 units moves straight toward the frog at 900 units per second.
                // counter records how many pieces are being pulled.
                if (distToTarget <= 750)
                {
                    go.GetComponent<CAT_Gold>().moving = true;
                    Vector3 direction = (transform.position - go.transform.position).normalized;
                    go.transform.position += direction * speedFactor * magnetSpeed * Time.deltaTime;
                    counter++;
                }
                else
                {
                    go.GetComponent<CAT_Gold>().moving = false;
                }
            }

            // The magnet sound plays at full volume while any gold is pulled and drops to 0.5 when
            // none is.
            if (counter > 0 && game.magnetSound.volume != 1)
            {
                game.magnetSound.volume = 1;
            }
            else if (counter == 0 && game.magnetSound.volume == 1)
            {
                game.magnetSound.volume = 0.5f;
            }
        }
    }

    public void OnPause()
    {
        // Making the body kinematic stops physics from moving the frog. OnResume restores
        // previousVelocity rather than zero.
        _rigidbody.isKinematic = true;
        _rigidbody.velocity = Vector2.zero;
        _animator.speed = 0;
    }

    public void OnResume()
    {
        _rigidbody.isKinematic = false;
        _rigidbody.velocity = previousVelocity;
        _animator.speed = 1;
    }

    /// <summary>
    /// Clears the death and jump state and re-enables colliders, but does not move the frog.
    /// </summary>
    public void Reset()
    {
        _rigidbody.velocity = Vector2.zero;
        dead = false;
        jumping = false;
        _animator.SetBool("jumping", false);
        _animator.SetBool("wall_dead", false);
        _animator.SetBool("enemy_dead", false);
        _animator.Play("idle");
        enemyHit.SetActive(false);
        dieTimer = 1;
        foreach (Collider2D c in _colliders)
        {
            c.enabled = true;
        }
        _rigidbody.isKinematic = false;
    }

    public void OnContinue()
    {
        _rigidbody.velocity = Vector2.zero;
        dead = false;
        jumping = false;
        _animator.SetBool("jumping", false);
        _animator.SetBool("wall_dead", false);
        _animator.SetBool("enemy_dead", false);
        _animator.Play("idle");
        enemyHit.SetActive(false);
        dieTimer = 1;
        foreach (Collider2D c in _colliders)
        {
            c.enabled = true;
        }

        // A column that has moved or been destroyed is put back at its minX plus 5 and its startY
        // before the frog is placed on it.
        if (currentColumn.moving || currentColumn.destroyed)
        {
            currentColumn.destroyed = false;
            currentColumn.moving = false;
            currentColumn.transform.position = new Vector3(currentColumn.minX + 5, currentColumn.startY, 0);
        }
        // Puts the frog 50 units right of and 143 units above the column's origin.
        transform.position = new Vector3(currentColumn.transform.position.x + 50, currentColumn.transform.position.y + 143, 0);
        _rigidbody.isKinematic = false;
        _animator.speed = 1;
    }
}
