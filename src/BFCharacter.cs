/*
 * Moves a 2D rigidbody toward a target by steering its velocity each frame, for enemies and the
 * player alike. MoveTo arms thrust for a single Update, which then clears it, so callers must call
 * MoveTo every frame to keep flying. Without thrust, gravity scale 0.5 applies. Speed is capped
 * and the sprite turns to face its horizontal motion.
 */
using UnityEngine;

public class BFCharacter : MonoBehaviour
{
	private bool isFlying;
	private Vector3 target;
	private Rigidbody2D rigidbody;
	internal bool dead;
	BFAiBase ai;
	public float accel = 50.0f;
	public bool isEnemy = true;
	Animator anim;
	float xScale;

	// Use this for initialization
	void Start ()
	{
		rigidbody = GetComponent<Rigidbody2D>();
		ai = GetComponent<BFAiBase>();
		anim = GetComponent<Animator>();
		xScale = transform.localScale.x;
	}

	// Update is called once per frame
	void Update ()
	{
		if (IslandsManager.Instance.currentGameObject.isRunning)
		{
			if (dead)
			{
				rigidbody.gravityScale = 1;
				anim.enabled = true;
			}
			else
			{
				Vector3 velocity = rigidbody.velocity;
				if (!isEnemy)
					anim.enabled = isFlying;
				if (isFlying)
				{
					Vector3 acceleration = target - transform.position;
					// Beyond 1 unit the offset is rescaled to length accel. Closer than that the
					// raw offset is used, so thrust fades near the target.
					if (acceleration.sqrMagnitude > 1f)
						acceleration = acceleration * accel / acceleration.magnitude;
					if (isEnemy)
						acceleration += ai.GetAvoidanceAccel();
					velocity += acceleration * Time.deltaTime;
					isFlying = false;
					rigidbody.gravityScale = 0;
				}
				else
				{
					rigidbody.gravityScale = 0.5f;
				}

				float maxVelocity=250;
				if (isEnemy)
					maxVelocity *= (0.3f + BFGameLogic.Instance.GetDifficulty() * 0.15f) * BFGameLogic.Instance.SlowMultiplier;

				velocity.x = Mathf.Clamp(velocity.x, -maxVelocity, +maxVelocity);
				velocity.y = Mathf.Min(velocity.y, maxVelocity);
				// Falling speed is capped only for enemies while the game is slowed; upward speed
				// is capped in every case.
				if (isEnemy && BFGameLogic.Instance.SlowMultiplier < 1.0f)
					velocity.y = Mathf.Max(velocity.y, -maxVelocity);

				rigidbody.velocity = velocity;

				Vector3 newscale = transform.localScale;
				if (rigidbody.velocity.x != 0)
				{
					newscale.x = (rigidbody.velocity.x > 0 ? xScale : -xScale);
				}
				transform.localScale = newscale;
			}
		}
	}

	public void MoveTo(Vector3 targetPos)
	{
		target = targetPos;
		isFlying = true;
	}

	public void Stop()
	{
		isFlying = false;
	}

	public void OnKilled()
	{
		dead = true;
		if (this && rigidbody)
			rigidbody.gravityScale = 1;
	}

	void Bounce(Collision2D coll)
	{
		rigidbody.AddForce(coll.relativeVelocity);
	}
};
