/*
 * Drives a side-scrolling runner character across three vertical lanes. Each running frame, Update
 * moves it right, works out whether it is grounded and which lane it is in from its ground
 * collider and height, counts down jump protection, and places a drop shadow. Jump is the input
 * entry point: depending on the lane, it applies impulses or reverses gravity and Y scale so the
 * character runs on the underside of a middle-lane platform. Jump, CheckGround and HandleJump
 * share the jumping, canBeGrounded and jumpTimer flags, and the behind flag must always match
 * whether ChangeSorting has shifted the sprites.
 */
using UnityEngine;
using DG.Tweening;

public class SRU_Spider : MonoBehaviour 
{	
	public SRU_PlatformSpawner platforms;
	public SRU_GameController game;
	
	public float speed = 10f;
	public int flyPoints = 25;    
	
	public LayerMask groundLayer;
	public LayerMask endPlatformLayer;
	
	
	public bool moving;
	public bool grounded;
	public bool dead;
	public bool jumping;
	
	/// <summary>
	/// CheckGround sets this from height while grounded: below -250 and above -350 gives 1, between
	/// -50 and 0 gives 2, and above 100 gives 3. Jump also sets it to 2 directly when dropping
	/// under a lane-3 platform.
	/// </summary>
	public int position = 1;		//1 -> Line 1  2 -> Line 2  3 -> Line 3
	private GameObject shadow;
	
	
	private Collider2D groundCollider;
	
	private ParticleSystem jumpParticles;
	private ParticleSystem endParticles;
	
	/// <summary>
	/// Makes speed a per-frame distance at 60 fps. For example, speed 10 at deltaTime 1/60 moves 10
	/// units per frame, or 600 units per second.
	/// </summary>
	private float speedFactor = 60f;
	
	private float jumpPower = 2200f;
	/// <summary>
	/// Grace period, reloaded to 0.1 on each jump, during which CheckGround may not end the jump.
	/// HandleJump counts it down and then sets canBeGrounded.
	/// </summary>
	private float jumpTimer = 0.1f;
	
	private Tween scaleTween;
	
	
	/// <summary>
	/// Gravity scale magnitude. A positive value pulls the character onto a platform top;
	/// -gravityValue pulls it up so it clings under a platform.
	/// </summary>
	private int gravityValue = 5;
	
	private bool canBeGrounded = true;
	/// <summary>
	/// True while the non-shadow sprites carry the -10 sorting shift. Callers test it before
	/// calling ChangeSorting so the shift is applied only once.
	/// </summary>
	public bool behind;
	
	private Rigidbody2D _rigidbody;
	private Animator _animator;    
	private SpriteRenderer[] _sprites;
	private Vector3 startPos;
	
	public Rigidbody2D Rigid
	{
		get { return _rigidbody; }
	}
	
	public Animator Anim
	{
		get { return _animator; }
	}
	
	public SpriteRenderer[] Sprites
	{
		get { return _sprites; }
	}
	
	void Awake()
	{                 
		// Requires children named shadow, body, groundCollider, jumpParticles and endParticles.
		// The body starts kinematic, and the start position is kept for Reset.
		shadow = transform.FindChild("shadow").gameObject;
		_sprites = GetComponentsInChildren<SpriteRenderer>();
		
		_rigidbody = GetComponent<Rigidbody2D>();
		_rigidbody.isKinematic = true;
		_animator = transform.FindChild("body").GetComponent<Animator>();
		
		groundCollider = transform.FindChild("groundCollider").GetComponent<Collider2D>();
		startPos = transform.position;
		
		jumpParticles = transform.FindChild("jumpParticles").GetComponent<ParticleSystem>();
		endParticles = transform.FindChild("endParticles").GetComponent<ParticleSystem>();
	}
	
	void Update()
	{                
		// Puts a slowed or paused animator back to normal speed whenever the game is not started.
		if (!IslandsManager.Instance.currentGameObject.isGameStarted && _animator.speed != 1)
		{
			_animator.speed = 1;
		}
		
		if (IslandsManager.Instance.currentGameObject.isRunning)
		{			
			// Move runs before CheckGround so the ground test sees this frame's position.
			// HandleJump runs after it, so an expired grace period first matters on the next
			// frame.
			Move();
			CheckGround();
			HandleJump();
			HandleShadow();
		}
	}
	
	void OnCollisionEnter2D(Collision2D coll)
	{
		// A deadly contact stops both the character and the game speed, marks it dead and bursts
		// 50 end particles.
		if	(coll.gameObject.tag == "Deadly") 
		{			
			game.spiderSound.clip = game.dieClip;
			game.spiderSound.Play();
			moving = false;			
			_animator.SetBool("moving",moving);            
			speed = 0;        
			game.speed = 0;
			dead = true;
			_rigidbody.velocity = Vector2.zero;
			
			endParticles.Emit(50);
		}
		
		if (coll.gameObject.tag == "Safe") 
		{            
			// Attachment under a platform happens only when the Safe object is above the character
			// and it is rising or still under positive gravity.
			if (transform.position.y < coll.transform.position.y)
			{
				if (_rigidbody.velocity.y >= 0 && _rigidbody.gravityScale > 0) 
				{
					// Three 300-unit upward raycasts, from 50 units behind and from the centre,
					// confirm a ground or end platform overhead before gravity is reversed.
					RaycastHit2D checker1 = Physics2D.Raycast(new Vector3(transform.position.x - 50,transform.position.y,0), Vector2.up,300,groundLayer);
					RaycastHit2D checker2 = Physics2D.Raycast(new Vector3(transform.position.x - 50,transform.position.y,0), Vector2.up,300,endPlatformLayer);
					RaycastHit2D checker3 = Physics2D.Raycast(new Vector3(transform.position.x,transform.position.y,0), Vector2.up,300,endPlatformLayer);
					
					if (checker1.collider != null || checker2.collider != null || checker3.collider != null)
					{
						_rigidbody.gravityScale = -gravityValue;
						// Finishing the previous scale tween first keeps two tweens from fighting
						// over Y scale. The same step comes before every DOScaleY here.
						scaleTween.Complete();
						scaleTween = transform.DOScaleY(-1,0.1f);   
					} 
				}
			}                                    
		} 
	}
	
	void OnTriggerEnter2D(Collider2D other)
	{
		if (other.tag == "Interactive")
		{
			// A collected fly shows points at its position, leaves the spawner's list, is hidden
			// and adds flyPoints to the score.
			game.SpawnPoints(other.transform.position);			
			platforms.currentFlies.Remove(other.gameObject);
			other.gameObject.SetActive(false);
			IslandsManager.Instance.currentGameObject.ChangeScore(flyPoints);
			game.collectSound.Play();
		}
	}
	
	/// <summary>
	/// Acts on the current lane, where up is true for an upward input. Starting jumps set jumping,
	/// a 0.1 s timer and canBeGrounded false, so the platform just left cannot end the jump at
	/// once. Downward mid-air inputs set canBeGrounded true and the timer to 0, so the next ground
	/// contact ends the slam.
	/// </summary>
	public void Jump(bool up)
	{
		if (position == 1)
		{
			if (up)
			{					
				if (grounded)
				{					
					jumping = true;
					jumpTimer = 0.1f;
					canBeGrounded = false;							
					
					game.runSound.Stop();
					_rigidbody.AddForce(transform.up * jumpPower,ForceMode2D.Impulse); 
					jumpParticles.transform.localEulerAngles = new Vector3(90,90,0);
					jumpParticles.Emit(15);
					
					game.spiderSound.clip = game.jumpClip;
					game.spiderSound.Play();
				}				
			}
			else
			{				
				if (!grounded)
				{					
					jumping = true;
					jumpTimer = 0;
					canBeGrounded = true;					
					_rigidbody.AddForce(Vector2.down * jumpPower,ForceMode2D.Impulse);			
				}				
			}
		} 
		else if (position == 2)
		{
			// In lane 2, up is accepted even in mid-air unless already jumping. It turns the
			// character upright, lifts it 250 units, gives a sixth of the impulse and restores
			// normal gravity.
			if (up && !jumping)
			{				
				jumping = true;
				jumpTimer = 0.1f;
				canBeGrounded = false;						
				scaleTween.Complete();
				scaleTween = transform.DOScaleY(1,0.1f);										
				game.runSound.Stop();
				
				transform.position = new Vector3(transform.position.x, transform.position.y + 250, 0);
				_rigidbody.AddForce(transform.up * jumpPower / 6,ForceMode2D.Impulse); 
				_rigidbody.gravityScale = gravityValue;
			}
			else if (!up)
			{
				// Down while grounded in lane 2 lets go: gravity turns positive and scale upright,
				// with no impulse.
				if (grounded)
				{
					jumping = true;
					jumpTimer = 0.1f;
					canBeGrounded = false;							
					
					game.runSound.Stop();
					scaleTween.Complete();
					scaleTween = transform.DOScaleY(1,0.1f);
					
					_rigidbody.gravityScale = gravityValue;
					jumpParticles.transform.localEulerAngles = new Vector3(-90,90,0);
					jumpParticles.Emit(15);
					
					game.spiderSound.clip = game.jumpClip;
					game.spiderSound.Play();
				}
				else
				{
					jumping = true;
					jumpTimer = 0;
					canBeGrounded = true;					
					_rigidbody.AddForce(Vector2.down * jumpPower,ForceMode2D.Impulse);
				}
			}
		}
		else if (position == 3)
		{
			if (up && grounded)
			{					
				jumping = true;
				jumpTimer = 0.1f;
				canBeGrounded = false;							
				
				game.runSound.Stop();
				// The lane-3 jump is weaker: 2200 / 1.4 is about 1571.
				_rigidbody.AddForce(transform.up * jumpPower / 1.4f,ForceMode2D.Impulse); 
				jumpParticles.transform.localEulerAngles = new Vector3(90,90,0);
				jumpParticles.Emit(15);
				
				game.spiderSound.clip = game.jumpClip;
				game.spiderSound.Play();
			}
			else if (!up)
			{
				if (!grounded)
				{					
					jumping = true;
					jumpTimer = 0;
					canBeGrounded = true;					
					_rigidbody.AddForce(Vector2.down * jumpPower / 1.5f,ForceMode2D.Impulse);			
				} 
				else
				{                                        
					// Down while grounded in lane 3 moves under the lane-2 platform. It sets the
					// lane directly, flips Y scale to -1, drops 250 units and reverses gravity.
					position = 2;
					jumping = true;
					jumpTimer = 0.1f;
					canBeGrounded = false;						
					scaleTween.Complete();
					scaleTween = transform.DOScaleY(-1,0.1f);										
					game.runSound.Stop();
					
					transform.position = new Vector3(transform.position.x, transform.position.y - 250, 0);
					_rigidbody.AddForce(transform.up * jumpPower / 6,ForceMode2D.Impulse); 
					_rigidbody.gravityScale = -gravityValue;
				}
			}
		}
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
		// The lane is reassigned only while grounded and inside a height band. Heights between
		// bands keep the old lane, and lane 3 alone sends the sprites behind.
		if (groundCollider.IsTouchingLayers(groundLayer.value) || groundCollider.IsTouchingLayers(endPlatformLayer.value))
		{
			grounded = true;
			
			if (transform.position.y < -250)
			{                                
				if (transform.position.y > -350 && position != 1)
				{						
					position = 1;
					if (behind)
					{
						ChangeSorting(false);
					} 
				}
			}
			else if (transform.position.y < 0)
			{
				if (transform.position.y > -50 && position != 2)
				{
					position = 2;
					if (behind)
					{
						ChangeSorting(false);
					} 
				}
			}
			else if (transform.position.y > 100 && position != 3)
			{				
				position = 3;
				if (!behind)
				{
					ChangeSorting(true);
				} 
			}							
		}
		else
		{
			grounded = false;
		}        
		
		// Landing restarts the run loop and plays the hit clip unless another spider clip is still
		// sounding. Leaving the ground stops the loop.
		if (grounded && !game.runSound.isPlaying) 
		{
			game.runSound.Play();
			
			if (!game.spiderSound.isPlaying)
			{
				game.spiderSound.clip = game.hitClip;
				game.spiderSound.Play();
			}
		}
		else if (!grounded && game.runSound.isPlaying)
		{
			game.runSound.Stop();
		}
		
		_animator.SetBool("grounded",grounded);
		
		// A jump ends only on ground contact once canBeGrounded is true, that is, after the grace
		// period or a downward input.
		if (jumping && grounded && canBeGrounded)
		{
			jumping = false;
		}
		
		// Being airborne in lane 2 without jumping means the character left the underside, so
		// upright scale and normal gravity return.
		if (position == 2 && !jumping && !grounded)
		{
			_rigidbody.gravityScale = gravityValue;
			scaleTween.Complete();
			scaleTween = transform.DOScaleY(1,0.1f);			
			
			if (behind)
			{
				ChangeSorting(false);
			}  
		}
		
		if (position == 0 && !jumping && !grounded)
		{
			_rigidbody.gravityScale = gravityValue;
			scaleTween.Complete();
			scaleTween = transform.DOScaleY(1,0.1f);			
		}
		
		// Since && binds tighter than ||, this reads as: lane 3, airborne and not jumping; or lane
		// 3 with the body's sorting order above 0.
		if (position == 3 && !grounded && !jumping || position == 3 && transform.FindChild("body").GetComponent<SpriteRenderer>().sortingOrder > 0)
		{			
			if (behind)
			{
				ChangeSorting(false);
			}  
		}			
		
		// Once airborne and past the grace period, upward raycasts look for a ceiling. Without
		// one, a character on reversed gravity has lost its platform.
		if (!grounded && canBeGrounded)
		{
			RaycastHit2D checker = Physics2D.Raycast(new Vector3(transform.position.x,transform.position.y,0), Vector2.up,300,groundLayer);
			RaycastHit2D checker2 = Physics2D.Raycast(new Vector3(transform.position.x,transform.position.y,0), Vector2.up,300,endPlatformLayer);
			
			if (position == 2 && checker.collider == null && checker2.collider == null)
			{
				// Upward speed is capped before gravity turns positive, so 800 becomes 500.
				if (_rigidbody.velocity.y > 500)
				{
					_rigidbody.velocity = new Vector2(_rigidbody.velocity.x,500);
				}

				_rigidbody.gravityScale = gravityValue;
				scaleTween.Complete();
				scaleTween = transform.DOScaleY(1,0.1f);				
				jumping = true;                
			} 

			if (position == 1 && jumping)
			{
				// In lane 1, only a jump that rose above y 0 on reversed gravity and has nothing
				// overhead falls back to normal gravity.
				if (transform.position.y > 0 && _rigidbody.gravityScale < 0 && checker.collider == null && checker2.collider == null)
				{
					if (_rigidbody.velocity.y > 500)
					{
						_rigidbody.velocity = new Vector2(_rigidbody.velocity.x,500);
					}

					_rigidbody.gravityScale = gravityValue;
					scaleTween.Complete();
					scaleTween = transform.DOScaleY(1,0.1f);	
				}                        
			}             
		}
	}    
	
	private void HandleJump()
	{
		// At 60 fps the 0.1 s timer lasts roughly six or seven frames, then reloads to 0.1 and
		// allows grounding.
		if (jumping && !canBeGrounded)
		{			
			if (jumpTimer > 0)
			{
				jumpTimer -= Time.deltaTime;
			}
			else
			{
				jumpTimer = 0.1f;
				canBeGrounded = true;
			}
		}   
	}
	
	/// <summary>
	/// Moves every child renderer 10 sorting steps down for behind or up for front. It skips
	/// renderers whose sprite matches the shadow's, so the shadow keeps its order.
	/// </summary>
	private void ChangeSorting(bool isBehind)
	{
		if (isBehind)
		{
			SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>();
			
			foreach (SpriteRenderer sr in sprites)
			{
				if (sr.sprite != transform.FindChild("shadow").GetComponent<SpriteRenderer>().sprite)
				{
					sr.sortingOrder -= 10;
				}
				
				behind = true;
			}
		}
		else
		{
			SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>();
			
			foreach (SpriteRenderer sr in sprites)
			{
				if (sr.sprite != transform.FindChild("shadow").GetComponent<SpriteRenderer>().sprite)
				{
					sr.sortingOrder += 10;
				}
				behind = false;
			}
		} 
	}
	
	private void HandleShadow()
	{
		// Both rays start 130 units behind and run 1000 units down, one per platform layer.
		RaycastHit2D checker3 = Physics2D.Raycast(new Vector3(transform.position.x - 130, transform.position.y, 0), -Vector2.up, 1000, endPlatformLayer);    
		RaycastHit2D checker4 = Physics2D.Raycast(new Vector3(transform.position.x - 130, transform.position.y, 0), -Vector2.up, 1000, groundLayer);    
		
		float minScale = 0.2f;
		float maxScale = 1f;
		
		// The shadow is hidden when the surface below is an end platform above y 100 or ground
		// above y 0, or when nothing is below.
		if (checker3.collider != null && checker3.collider.transform.position.y > 100 || checker4.collider != null && checker4.collider.transform.position.y > 0 || checker3.collider == null && checker4.collider == null)
		{
			shadow.SetActive(false);
		}
		else
		{
			shadow.SetActive(true);
			
			if (checker3.collider != null)
			{
				// Shadow size is 200 / distance clamped to 0.2–1. A distance of 400 gives 0.5, 100
				// gives 2 clamped to 1, and 1000 gives 0.2.
				Vector3 scale = new Vector3(1 / checker3.distance * 200, 1 / checker3.distance * 200, 1);
				scale.x = Mathf.Clamp(scale.x, minScale, maxScale);
				scale.y = Mathf.Clamp(scale.y, minScale, maxScale);
				shadow.transform.localScale = scale;
				// Sits 40 units above the hit platform's origin; the end platform is preferred
				// over ground.
				shadow.transform.position = new Vector3(transform.position.x - 130, checker3.collider.transform.position.y + 40);
			}                
			else if (checker4.collider != null)
			{
				Vector3 scale = new Vector3(1 / checker4.distance * 200, 1 / checker4.distance * 200, 1);
				scale.x = Mathf.Clamp(scale.x, minScale, maxScale);
				scale.y = Mathf.Clamp(scale.y, minScale, maxScale);
				shadow.transform.localScale = scale;
				shadow.transform.position = new Vector3(transform.position.x - 130, checker4.collider.transform.position.y + 40);
			}
			else
			{
				shadow.SetActive(false);
			}
		}            
	}
	
	public void Reset()
	{
		transform.position = startPos;
		transform.localScale = Vector3.one;
		shadow.SetActive(true);
		shadow.transform.position = new Vector3(transform.position.x - 130, transform.position.y - 60);
		shadow.transform.localScale = Vector3.one;
		moving = false;
		dead = false;
		_rigidbody.isKinematic = true;
		_rigidbody.gravityScale = gravityValue;
		position = 1;
		jumpParticles.transform.localEulerAngles = new Vector3(90,90,0);
		jumpParticles.Clear();
		endParticles.Clear();
		
		_animator.SetBool("moving",moving);
		// Places the camera 250 units ahead of the start position at height 0.
		Camera.main.transform.position = new Vector3(transform.position.x + 250,0,-10);
		
		foreach (SpriteRenderer spr in _sprites)
		{
			spr.color = Color.white;
		}
		
		// The sorting shift is undone only if it was applied, so the sprites end up at their front
		// order.
		if (behind)
		{
			ChangeSorting(false);
		}
	}    
}
