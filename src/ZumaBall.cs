/*
 * Drives one ball in two modes. On a path, MoveAlongPath carries it while Update decays its speed
 * toward zero, aligns its rotation with the path and ends the game at the last-but-one point. Off
 * the path, as a shot, it moves by velocity and checks for contact with the balls in ZumaLogic. A
 * colorwipe shot removes that color and destroys itself. Any other shot pushes the touched ball
 * along the path to make room and, through BallAttachment, joins the chain at that ball.
 */
using UnityEngine;

public class ZumaBall : MonoBehaviour {
    public int ballId;
    public Color ballColor = Color.white;

    public float deacceleration = 50;

    public MoveAlongPath pathLogic { get; private set; }
    public CircleCollider2D collider { get; private set; }
    public Rigidbody2D rigidbody { get; private set; }
    public SpriteRenderer sprite { get; private set; }
    public Vector3 velocity;

    private Vector3 oldSpeed;
    private bool attaching = false;

    private AutoScroller textureScroller;

    private bool instantAttach = false;
    internal bool disabled = false;

    public bool colorwipe { get; set; } //If true, ball can destroy other balls by color

    public float Speed { get { return pathLogic.speed; } set { pathLogic.speed = value; } }
    /// <summary>
    /// A ball counts as on a path once pathLogic.path is set; BallAttachment sets it when the shot
    /// joins the chain.
    /// </summary>
    public bool OnPath { get { return pathLogic.path != null; } }

    void Awake() {
        pathLogic = GetComponent<MoveAlongPath>();
        collider = GetComponent<CircleCollider2D>();
        rigidbody = GetComponent<Rigidbody2D>();
        sprite = GetComponent<SpriteRenderer>();
        textureScroller = GetComponent<AutoScroller>();
    }

    void Start() {

    }

    void Update() {        
        if (IslandsManager.Instance.currentGameObject.isRunning) {
            if (OnPath) {
                float sign = Mathf.Sign(Speed);
                // Shrinks the speed's magnitude but keeps its sign, never crossing zero. For
                // example, -10 with deacceleration 50 and a 0.1 s frame gives -5, and one more
                // such frame gives 0.
                Speed = (sign * Mathf.Max(0, Mathf.Abs(Speed) - deacceleration * Time.deltaTime));
                Vector3 moveDir = pathLogic.GetMoveDirection();
                float rotation = Mathf.Atan2(moveDir.y, moveDir.x);
                // The shader takes the path angle as (sin, cos); the transform takes it in
                // degrees.
                sprite.material.SetVector("_Rotation", new Vector4(Mathf.Sin(rotation), Mathf.Cos(rotation)));
                transform.localRotation = Quaternion.Euler(new Vector3(0, 0, rotation * Mathf.Rad2Deg));

                if (pathLogic.IsLastButOneReached()) {
                    ZumaLogic.Instance.GameOver();
                }
            } else {
                transform.position += velocity * Time.deltaTime;
                // Collisions are checked only for shots faster than one unit per second that are
                // not disabled.
                if (velocity.sqrMagnitude > 1 && !disabled) CheckForCollisions();
            }
        }
    }

    void OnBecameInvisible() {
        // Shots that leave the screen without attaching are destroyed; balls on a path are kept.
        if (!OnPath) Destroy(gameObject);
    }

    void CheckForCollisions() {
        // The loop stops once the ball is on a path. Two balls touch when their centers are closer
        // than two radii.
        for (int i = 0; i < ZumaLogic.Instance.currentBalls.Count && !OnPath; ++i) {
            var otherBall = ZumaLogic.Instance.currentBalls[i];
            if ((otherBall.transform.position - transform.position).magnitude < 2 * ZumaLogic.Instance.ballRadius) {
                if (colorwipe) {
                    ZumaLogic.Instance.RemoveColor(otherBall.ballId, otherBall.transform.position);
                    BroadcastMessage("OnBallPopped", SendMessageOptions.DontRequireReceiver);
                    Destroy(gameObject);
                    break;
                } else {
                    HandleCollision(otherBall, i);
                    // HandleCollision runs for each touching ball on every frame, but the
                    // attachment coroutine starts only once.
                    if (!attaching) {
                        attaching = true;
                        StartCoroutine("BallAttachment", otherBall);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Pushes the touched ball along its path so the two centers end two radii apart, and either
    /// redirects the shot or attaches it at once. The second parameter is the touched ball's index
    /// in currentBalls.
    /// </summary>
    void HandleCollision(ZumaBall other, int ballId) {
        Vector3 pathDir = other.pathLogic.GetMoveDirection();
        Vector3 directionBetweenBalls = (transform.position - other.transform.position);
        float dot = Vector3.Dot(pathDir, directionBetweenBalls.normalized);
        float distanceBetweenBalls = directionBetweenBalls.magnitude;
        float ballRadius = ZumaLogic.Instance.ballRadius;

        // Crossing twice gives the part of the offset perpendicular to the path, scaled by the
        // path direction's squared length. If its squared length is under 10, the shot attaches at
        // once; otherwise its speed is kept and turned along that perpendicular.
        var normal = Vector3.Cross(pathDir, directionBetweenBalls);
        var pathStandardNormal = Vector3.Cross(pathDir, normal);

        if (!attaching && Mathf.Abs(pathStandardNormal.sqrMagnitude) < 10) instantAttach = true;

        if (!attaching && !instantAttach) velocity = pathStandardNormal.normalized * velocity.magnitude;

        // Solves |d - s*p| = 2r for the distance s. Here d is the offset from the other ball, D
        // its length, p the path direction taken as unit length, and dot the cosine between them,
        // giving s = D*dot ± sqrt(D²(dot²-1) + 4r²). With D = 1, r = 1 and dot = -1, the shot is
        // directly behind, so forward = -1 + 2 = 1, leaving the centers 2 apart.
        if (dot < 0) {
            float forward = distanceBetweenBalls * dot + Mathf.Sqrt(distanceBetweenBalls * distanceBetweenBalls * (dot * dot - 1) + 4 * ballRadius * ballRadius);
            other.pathLogic.MoveByDist(forward);
            other.pathLogic.ForceUpdatePosition();
            ZumaLogic.Instance.AdjustBallsForward(ballId, true);
        } else {
            float backward = distanceBetweenBalls * dot - Mathf.Sqrt(distanceBetweenBalls * distanceBetweenBalls * (dot * dot - 1) + 4 * ballRadius * ballRadius);
            other.pathLogic.MoveByDist(backward);
            other.pathLogic.ForceUpdatePosition();
            ZumaLogic.Instance.AdjustBallsBackward(ballId, true);
        }
    }
    public void PauseGame() {
        oldSpeed = rigidbody.velocity;
        rigidbody.Sleep();
    }

    public void ResumeGame() {
        rigidbody.WakeUp();
        rigidbody.velocity = oldSpeed;
    }

    /// <summary>
    /// Waits while the shot is still moving toward the hit ball, unless instant attach was set, and
    /// also while the game is not running. It gives up if the hit ball is destroyed in the
    /// meantime. It then adds the shot after the hit ball when the hit ball lies ahead of it along
    /// the path direction, and before it otherwise.
    /// </summary>
    System.Collections.IEnumerator BallAttachment(ZumaBall firstHit) {
        var thisToOther = firstHit.transform.position - transform.position;
        var dot = Vector3.Dot(thisToOther, velocity);
        while (!instantAttach && dot > 0) {
            yield return null;
            if (!firstHit) {
                attaching = false;
                yield break;
            }
            thisToOther = firstHit.transform.position - transform.position;
            dot = Vector3.Dot(thisToOther, velocity);

            while (!IslandsManager.Instance.currentGameObject.isRunning) {
                yield return null;
            }
        }

        dot = Vector3.Dot(thisToOther, firstHit.pathLogic.GetMoveDirection());

        // Setting the path makes OnPath true, which ends free movement and collision checks in
        // Update.
        pathLogic.path = firstHit.pathLogic.path;
        if (dot > 0) {
            ZumaLogic.Instance.AddBallAfter(this, firstHit);
        } else {
            ZumaLogic.Instance.AddBallBefore(this, firstHit);
        }

        if (ZumaLogic.Instance.effectOfBallArrival) {
            GameObject effect = Instantiate(ZumaLogic.Instance.effectOfBallArrival, transform.position, transform.rotation);
            effect.transform.parent = transform;
        }
        ZumaLogic.Instance.PlayArrivalSound();
    }

    /// <summary>
    /// Also scrolls the texture opposite to the distance moved along the path.
    /// </summary>
    public void MoveByDist(float dist) {
        pathLogic.MoveByDist(dist);
        pathLogic.ForceUpdatePosition();
        if (textureScroller) {
            textureScroller.Move(new Vector2(-dist, 0));
        }
    }
}
