using UnityEngine;
using DG.Tweening;

/// <summary>
/// The player's bunny: runs along the platforms once the first tap starts it (speed is negative
/// while it runs left), jumps on a tap, collects eggs, and bounces off the mushroom at the end of a
/// level up to the next one, turning round. Falling below the lowest platform ends the game.
/// </summary>
public class EAS_Bunny : MonoBehaviour
{
    public EAS_PlatformSpawner platforms;
    public ObjectsPool plusPointsPool;
    public Transform pointsParent;

    public AudioSource bunnySound;
    public AudioSource collectSound;
    public AudioClip runClip;
    public AudioClip jumpClip;
    public AudioClip bounceClip;

    public LayerMask groundLayer;

    public float speed = 10f;
    public int eggPoints = 25;

    public bool moving;
    public bool grounded;
    public bool jumping;
    public bool dead;

    /// <summary>
    /// Scales per-second speed to the per-frame units of the spawner's gaps (speed * 55 to 85).
    /// </summary>
    private float speedFactor = 60f;
    private float jumpPower = 2200f;
    private float bouncePower = 3800f;
    /// <summary>
    /// Grace time after a jump before the bunny may count as grounded again, so it is not grounded
    /// while still touching the platform it left.
    /// </summary>
    private float jumpTimer = 0.1f;
    /// <summary>
    /// How far below the lowest platform the bunny may fall before the game is lost.
    /// </summary>
    private float fallLimit = 800f;

    private Rigidbody2D _rigidbody;
    private Animator _animator;
    private Collider2D groundCollider;

    public Rigidbody2D Rigid
    {
        get { return _rigidbody; }
    }

    public Animator Anim
    {
        get { return _animator; }
    }

    void Awake()
    {
        _rigidbody = GetComponent<Rigidbody2D>();
        _animator = GetComponent<Animator>();
        groundCollider = transform.FindChild("groundCollider").GetComponent<Collider2D>();
    }

    void Start()
    {
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(bunnySound, Minigame.ManagedItemBehaviour.Stop);
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(collectSound, Minigame.ManagedItemBehaviour.Stop);
    }

    void Update()
    {
        if (IslandsManager.Instance.currentGameObject.isRunning && !dead)
        {
            Move();
            CheckGround();
            CheckFall();
        }
    }

    void LateUpdate()
    {
        // The camera looks ahead of the bunny in the direction it runs.
        Camera.main.transform.position = new Vector3(transform.position.x + Mathf.Sign(speed) * 250, transform.position.y + 200, Camera.main.transform.position.z);
    }

    private void Move()
    {
        if (moving)
        {
            transform.position = new Vector3(transform.position.x + speed * Time.deltaTime * speedFactor, transform.position.y, 0);
        }
    }

    private void CheckGround()
    {
        if (jumping)
        {
            if (jumpTimer > 0)
            {
                jumpTimer -= Time.deltaTime;
                return;
            }
        }

        grounded = groundCollider.IsTouchingLayers(groundLayer.value);
        if (grounded && jumping)
        {
            jumping = false;
            jumpTimer = 0.1f;
        }
        _animator.SetBool("grounded", grounded);
    }

    private void CheckFall()
    {
        if (transform.position.y < platforms.minY - fallLimit)
        {
            dead = true;
            moving = false;
            _animator.SetBool("moving", moving);
            _rigidbody.velocity = Vector2.zero;
            bunnySound.Stop();
            IslandsManager.Instance.currentGameObject.EndGame(false);
        }
    }

    public void Jump()
    {
        jumping = true;
        grounded = false;
        jumpTimer = 0.1f;
        _rigidbody.AddForce(Vector2.up * jumpPower, ForceMode2D.Impulse);
        _animator.SetBool("grounded", grounded);
        bunnySound.loop = false;
        bunnySound.clip = jumpClip;
        bunnySound.Play();
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (platforms.currentEggs.Contains(other.gameObject))
        {
            platforms.currentEggs.Remove(other.gameObject);
            other.gameObject.SetActive(false);
            IslandsManager.Instance.currentGameObject.ChangeScore(eggPoints);
            SpawnPoints(other.transform.position);
            collectSound.Play();
        }
        else if (platforms.currentMushrooms.Contains(other.gameObject))
        {
            Bounce(other.gameObject);
        }
    }

    /// <summary>
    /// The mushroom throws the bunny up to the next level, which is laid out going the other way.
    /// </summary>
    private void Bounce(GameObject mushroom)
    {
        mushroom.transform.FindChild("kapelusz").DOScaleY(0.7f, 0.1f).SetLoops(2, LoopType.Yoyo);
        jumping = true;
        grounded = false;
        jumpTimer = 0.1f;
        _rigidbody.velocity = new Vector2(_rigidbody.velocity.x, 0);
        _rigidbody.AddForce(Vector2.up * bouncePower, ForceMode2D.Impulse);
        bunnySound.loop = false;
        bunnySound.clip = bounceClip;
        bunnySound.Play();

        speed = -speed;
        transform.localScale = new Vector3(Mathf.Sign(speed), 1, 1);
        platforms.right = speed > 0;
        platforms.SpawnPlatformLevel(platforms.currentLevel);
    }

    private void SpawnPoints(Vector3 pos)
    {
        GameObject point = plusPointsPool.Spawn();
        point.transform.position = Camera.main.WorldToScreenPoint(new Vector3(pos.x, pos.y, 0f));
        point.transform.SetParent(pointsParent);
        point.GetComponent<EAS_PlusPoints>().timer = 0.6f;
        point.GetComponent<EAS_PlusPoints>().startY = point.transform.position.y;
        point.transform.FindChild("plusPoints").position = point.transform.position;
        point.transform.FindChild("plusPoints").GetComponent<UnityEngine.UI.Text>().text = "+" + eggPoints;
    }
}
