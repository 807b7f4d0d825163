using UnityEngine;
using UnityEngine.UI;

/* This class is the main manager of the Jötunn Hunter Minigame, adding and removing enemys, making checks and initializing all the parameters of the game.
 */
public class JOT_GameController : MonoBehaviour 
{  
	/* Variable that contains the enemy spawner component of the game. */
    public JOT_EnemySpawner spawner;  
	/* Variable that contains the balista component of the game. */
    public JOT_Balista balista; 
	/* Variable that contains the input module component of the game. */
    public JOT_Input input; 
	/* Variable that contains the arrows audio source component of the game. */
    public AudioSource arrowSound; 
	/* Variable that contains the enemy 1 audio source component of the game. */
    public AudioSource enemySound1; 
	/* Variable that contains the enemy 2 audio source component of the game. */
    public AudioSource enemySound2; 
	/* Variable that contains the enemy 3 audio source component of the game. */
    public AudioSource enemySound3; 
	/* Variable that contains the vikings audio source component of the game. */
    public AudioSource vikingsSound;
	/* Variable that contains the audio clip of enemys walking sound of the game. */
	public AudioClip walkClip; 
	/* Variable that contains the audio clip of the enemys explosion when shot sound of the game. */
	public AudioClip explosionClip; 
	/* Variable that contains the audio clip of the vikings idle sound of the game. */
	public AudioClip tauntClip; 
	/* Variable that contains the audio clip of the vikings loose sound of the game. */
	public AudioClip loseClip;
	/* Variable that contains the audio clip of the vikings win sound of the game. */
	public AudioClip winClip;
	/* Variable that contains the audio clip of the arrow hit sound of the game. */
	public AudioClip arrowHitClip; 
	/* Variable that contains the audio clip of the arrow shoot sound of the game. */
	public AudioClip arrowShootClip; 
	/* Variable that contains the audio clip of the arrow load sound of the game. */
	public AudioClip arrowLoadClip; 
	/* Variable that contains the animator component of the ginger viking of the game. */
	public Animator gingerViking; 
	/* Variable that contains the animator component of the blonde viking of the game. */
	public Animator blondeViking; 
	/* Variable that contains the gameobject component of the hit of the game. */
    public GameObject hit; 
	/* Variable that contains the gameobject component of the second hit of the game. */
    public GameObject hit2; 
	/* Variable that contains the gameobject component of the third hit of the game. */
    public GameObject hit3; 
	/* Variable that contains the gameobject component of the hitted enemy of the game. */
    public GameObject hittedEnemy; 
	/* Variable that contains the gameobject component of the second hitted enemy of the game. */
    public GameObject hittedEnemy2; 
	/* Variable that contains the gameobject component of the third hitted enemy of the game. */
    public GameObject hittedEnemy3; 
	/* Variable that contains the reference of the points pool of the game. */
	public ObjectsPool pointsPool;
	/* Variable that contains the points text color component of the game. */
	public Color pointsColor; 
	/* Variable that contains the points text parent component of the game. */
	public RectTransform pointsParent; 
    /* Variable that contains the image component of the first life indicator of the game. */
    public Image life1; 
	/* Variable that contains the image component of the second life indicator of the game. */
    public Image life2; 
	/* Variable that contains the image component of the third life indicator of the game. */
    public Image life3; 
	/* Variable that contains the combo text of the hit of the game. */
	private string comboString;
	/* Variable that acts as the points of each enemy killed of the game. */
	public int pointsForEnemy = 50;
	/* Variable that acts as the amount of lifes the player will have of the game. */
	public int lifes = 3; 
	/* Variable that acts as the timer of the hit of the game. */
	private float hitTimer = 0.7f; 
	/* Variable that acts as the timer of the second hit of the game. */
    private float hit2Timer = 0.7f; 
	/* Variable that acts as the timer of the third hit of the game. */
    private float hit3Timer = 0.7f; 
	/* Variable that acts as the timer of the vikings idle sound of the game. */
	private float tauntTimer = 5; 
	/* Variable that acts as the timer for the end-game of the game. */
	private float endGameTimer = 0.7f; 
	/* Variable that acts as the difficulty of the game. */
	private float difficulty = 1;
	/* Variable that acts as the difficulty of the game. */
	public float Difficulty { get { return difficulty; } }
    /* This method is called when this minigame gameobject is enabled.
    */
    void Start () 
	{
		// The combo text is fetched again with the hit count in SpawnPoints, so this first value
		// is only used until the first combo.
		this.comboString = TranslationManager.Instance.GetTranslation("jotunHunter", "combo");
		
		// Difficulty is read from the current minigame and falls between 0.75 and 1.25 (the two
		// bounds passed in).
		difficulty = IslandsManager.Instance.currentGameObject.GetDifficultyLerp(0.75f, 1.25f);

        // These sources are registered to be stopped by the minigame, so they do not keep playing
        // once it stops.
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(arrowSound, Minigame.ManagedItemBehaviour.Stop, true);
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(vikingsSound, Minigame.ManagedItemBehaviour.Stop, true);
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(enemySound1, Minigame.ManagedItemBehaviour.Stop, true);
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(enemySound2, Minigame.ManagedItemBehaviour.Stop, true);
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(enemySound3, Minigame.ManagedItemBehaviour.Stop, true);
    }

    /* This method is called once per frame and calls the HandleHit, HandleAnimations and End methods of the game.
     */
	void Update () 
	{
		// Nothing advances while the minigame is not running, so timers and hit effects freeze
		// during pause.
		if (IslandsManager.Instance.currentGameObject.isRunning)
		{
			HandleHit();
			HandleAnimations();
			// End runs after HandleHit so a hit resolved this frame still plays before the
			// end-game countdown is checked.
			End();
		}
	}

	/// <summary>
	/// Same reset as RestartGame except spawner.Reset(true); lives, timers, sounds, input, hits,
	/// balista and points all go back to their start state.
	/// </summary>
	private void ContinueGame()
	{
		lifes = 3;
		life1.enabled = true;
		life2.enabled = true;
		life3.enabled = true;
		this.hitTimer = 0.7f;
		this.hit2Timer = 0.7f; 
		this.hit3Timer = 0.7f;
		this.enemySound1.Stop();
		this.enemySound2.Stop();
		this.enemySound3.Stop();
		this.vikingsSound.Stop();
		this.arrowSound.Stop();
		input.Reset();
		// Particles are cleared before the hit objects are hidden so no leftover burst shows when
		// a hit is reused.
		hit.transform.FindChild("hitParticles").GetComponent<ParticleSystem>().Clear();
		hit2.transform.FindChild("hitParticles").GetComponent<ParticleSystem>().Clear();
		hit3.transform.FindChild("hitParticles").GetComponent<ParticleSystem>().Clear();
		hit.SetActive(false);
		hit2.SetActive(false); 
		hit3.SetActive(false); 
		spawner.Reset(true);
		balista.Reset();
		pointsPool.KillAll();
		// Animators were frozen by PauseGame at the end, so their speed must be set back to 1
		// here.
		ResumeGame();
	}

	/// <summary>
	/// Only animator speeds are zeroed; the other updates are held back by the isRunning checks
	/// instead.
	/// </summary>
	private void PauseGame()
	{
		this.blondeViking.speed = 0;
		this.gingerViking.speed = 0;
		foreach (GameObject enemy in this.spawner.currentEnemys)
			enemy.GetComponent<Animator>().speed = 0;
		
	}
	
	private void ResumeGame()
	{
		this.blondeViking.speed = 1;
		this.gingerViking.speed = 1;	
		foreach (GameObject enemy in this.spawner.currentEnemys)
			enemy.GetComponent<Animator>().speed = 1;
		
	}

	/// <summary>
	/// Differs from ContinueGame only in passing false to spawner.Reset.
	/// </summary>
	private void RestartGame()
	{
		lifes = 3;
		life1.enabled = true;
		life2.enabled = true;
		life3.enabled = true;
		this.hitTimer = 0.7f;
		this.hit2Timer = 0.7f; 
		this.hit3Timer = 0.7f;
		this.enemySound1.Stop();
		this.enemySound2.Stop();
		this.enemySound3.Stop();
		this.vikingsSound.Stop();
		this.arrowSound.Stop();
		input.Reset();
		hit.transform.FindChild("hitParticles").GetComponent<ParticleSystem>().Clear();
		hit2.transform.FindChild("hitParticles").GetComponent<ParticleSystem>().Clear();
		hit3.transform.FindChild("hitParticles").GetComponent<ParticleSystem>().Clear();
		hit.SetActive(false);
		hit2.SetActive(false); 
		hit3.SetActive(false); 
		spawner.Reset(false);
		balista.Reset();
		pointsPool.KillAll();
		ResumeGame();
	}

	/* This method is called when we shoot an arrow, shows the hit particles and checks if the vikings victory animation must play.
     */
    public void ShowHit (Vector3 pos, float scale, int space, int points) 
	{
		// Space 0, 1 and 2 pick one of three hit slots, each paired with its own enemy, sound and
		// timer; any value other than 0 or 1 uses the third slot.
		if (space == 0)
		{
			hit.transform.localScale = new Vector3(scale, scale, scale);
        	hit.transform.position = pos;
			hit.SetActive(true);
			hit.GetComponent<Animator>().Play("hit", 0, 0);
				// Points are shown at the enemy's position, not at the hit position, and the
				// arrow's hit counter decides whether combo text appears.
				SpawnPoints(hittedEnemy.transform.position, points, balista.currentArrow.hitCounter);
		}
		else if (space == 1)
		{
			hit2.transform.localScale = new Vector3(scale, scale, scale);
        	hit2.transform.position = pos;
			hit2.SetActive(true);
			hit2.GetComponent<Animator>().Play("hit", 0, 0);
				SpawnPoints(hittedEnemy2.transform.position, points, balista.currentArrow.hitCounter);
		}
		else
		{
			hit3.transform.localScale = new Vector3(scale, scale, scale);
        	hit3.transform.position = pos;
			hit3.SetActive(true);
			hit3.GetComponent<Animator>().Play("hit", 0, 0);
				SpawnPoints(hittedEnemy3.transform.position, points, balista.currentArrow.hitCounter);
		}	
		// The victory animation and sound start only when the vikings' source is idle, so a taunt
		// or earlier win is not cut off.
		if (!this.vikingsSound.isPlaying)
		{
			this.blondeViking.Play("victory", 0, 0);
			this.gingerViking.Play("victory", 0, 0);
			this.vikingsSound.volume = 0.3f;
			this.vikingsSound.clip = this.winClip;
			this.vikingsSound.Play();
		}
	}

    /* This method manages the hit particles timing of the hit.
     */
	void HandleHit () 
	{
		// Each hit slot runs a 0.7 s timer: the first 0.3 s just counts down, then the enemy
		// explodes once, then the rest counts down and the slot hides and resets to 0.7.
		if (hit.activeSelf)
		{
			if (hitTimer > 0.4f)
				hitTimer -= Time.deltaTime;
			else
			if (hitTimer > 0 && hittedEnemy.activeSelf)
			{	
				hit.transform.FindChild("hitParticles").GetComponent<ParticleSystem>().Emit(100);
				// Explosion volume follows the enemy's vertical scale with a floor of 0.5; for
				// example a scale of 0.3 plays at 0.5 and 0.8 plays at 0.8.
				if (hittedEnemy.transform.localScale.y >= 0.5f)
          	 	 	this.enemySound1.volume = hittedEnemy.transform.localScale.y;
				else
					this.enemySound1.volume = 0.5f;
				this.enemySound1.pitch = 1f;
	  		   	this.enemySound1.clip = this.explosionClip;
	  		   	this.enemySound1.loop = false;
          	  	this.enemySound1.Play();
				// The enemy's space is freed (-1) before it is deactivated so the slot can be
				// taken again.
				hittedEnemy.GetComponent<JOT_Enemy>().occupiedSpace = -1;
				hittedEnemy.SetActive(false);
          	}
			else
			if (hitTimer > 0)
          	  	hitTimer -=  Time.deltaTime;
			else
			{
          		hit.SetActive(false);	
				hitTimer = 0.7f;
			}
		}
		
		if (hit2.activeSelf)
		{
			if (hit2Timer > 0.4f)
				hit2Timer -= Time.deltaTime;
			else
			if (hit2Timer > 0 && hittedEnemy2.activeSelf)
			{	
				hit2.transform.FindChild("hitParticles").GetComponent<ParticleSystem>().Emit(100);
				if (hittedEnemy2.transform.localScale.y >= 0.5f)
          	 	 	this.enemySound2.volume = hittedEnemy2.transform.localScale.y;
				else
					this.enemySound2.volume = 0.5f;
				this.enemySound2.pitch = 1f;
	  		   	this.enemySound2.clip = this.explosionClip;
	  		   	this.enemySound2.loop = false;
          	  	this.enemySound2.Play();
				hittedEnemy2.GetComponent<JOT_Enemy>().occupiedSpace = -1;
				hittedEnemy2.SetActive(false);
          	}
			else
			if (hit2Timer > 0)
          	  	hit2Timer -=  Time.deltaTime;
			else
			{
          		hit2.SetActive(false);	
				hit2Timer = 0.7f;
			}
		}

		if (hit3.activeSelf)
		{
			if (hit3Timer > 0.4f)
				hit3Timer -= Time.deltaTime;
			else
			if (hit3Timer > 0 && hittedEnemy3.activeSelf)
			{	
				hit3.transform.FindChild("hitParticles").GetComponent<ParticleSystem>().Emit(100);
				if (hittedEnemy3.transform.localScale.y >= 0.5f)
          	 	 	this.enemySound3.volume = hittedEnemy3.transform.localScale.y;
				else
					this.enemySound3.volume = 0.5f;
				this.enemySound3.pitch = 1f;
	  		   	this.enemySound3.clip = this.explosionClip;
	  		   	this.enemySound3.loop = false;
          	  	this.enemySound3.Play();
				hittedEnemy3.GetComponent<JOT_Enemy>().occupiedSpace = -1;
				hittedEnemy3.SetActive(false);
          	}
			else
			if (hit3Timer > 0)
          	  	hit3Timer -=  Time.deltaTime;
			else
			{
          		hit3.SetActive(false);	
				hit3Timer = 0.7f;
			}
		}
	}

    /* This method manages the idle taunt animation sound.
     */
    void HandleAnimations () 
	{
		// The taunt timer only counts down while the ginger viking is idle, so other animations
		// pause it.
		if (gingerViking.GetCurrentAnimatorStateInfo(0).IsName("idle"))
		{
			if (tauntTimer > 0)
				tauntTimer -= Time.deltaTime;
			else
			{
				gingerViking.Play("taunt", 0, 0);
				blondeViking.Play("taunt", 0, 0);
				if (!this.vikingsSound.isPlaying)
				{
					this.vikingsSound.volume = 0.3f;
					this.vikingsSound.clip = this.tauntClip;
					this.vikingsSound.Play();
				}
				// The next taunt comes 3 to 7 seconds later.
				tauntTimer = Random.Range(3.0f, 7.0f);
			}
		}
	}

	void SpawnPoints(Vector3 pos, int value, int counter)
	{	
		GameObject points = pointsPool.Spawn();
		points.transform.SetParent(pointsParent);
		// The world x is clamped to ±380 so the points text stays inside the screen near the
		// edges.
		if (pos.x >= 380)
			pos = new Vector3(380, pos.y, pos.z);
		else
		if (pos.x <= -380)
			pos = new Vector3(-380, pos.y, pos.z);
		points.transform.position = Camera.main.WorldToScreenPoint(pos);
		
		points.GetComponent<Text>().color = this.pointsColor;
		if (counter <= 1)
			points.GetComponent<Text>().text = "+" + value;
		else
		{
			this.comboString = TranslationManager.Instance.GetTranslationFormat("jotunHunter", "combo", counter.ToString());
			points.GetComponent<Text>().text = "+" + value + "\n" + this.comboString;
		}
		// startPos must match the spawn position, since JOT_Points measures its rise and fade from
		// it.
		points.GetComponent<JOT_Points>().startPos = Camera.main.WorldToScreenPoint(pos);
	}
    /* This method ends this minigame when the spawner reports the player as dead.
    */
    void End ()
	{
		// spawner.dead starts a 0.7 s delay before the game ends; the flag and timer are reset
		// first so the end runs only once.
		if (spawner.dead)
		{
			if (endGameTimer > 0)
				endGameTimer -= Time.deltaTime;
			else
			{
				this.spawner.dead = false;
				this.endGameTimer = 0.7f;
				// The vikings and enemies are frozen before EndGame(false) reports the loss.
				this.PauseGame();
				IslandsManager.Instance.currentGameObject.EndGame(false);

            }	
		}
	}
}
