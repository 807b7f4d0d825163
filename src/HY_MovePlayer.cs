/*
 * Controls the human player and the match setup around it. InitData shows the side-choice menu and
 * hides the players and disc. When a side is picked, ChoosePlayer places both players and runs
 * SetVariables, which resets scores, shows round 1 and calls StartGame. While the minigame runs,
 * FixedUpdate moves the player toward the held pointer, and Update times the round that the first
 * disc touch in OnCollisionEnter2D starts; HY_Goal reads timeToGoal to price a goal and drives
 * timeToHappy. When the minigame stops running, the disc's velocity is stored, and it is restored
 * on resume.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HY_MovePlayer : MonoBehaviour, HY_AbstractPlayer
{
	/// <summary>
	/// Set through SetGoal by HY_Goal; while it is true, the pointer does not move the player.
	/// </summary>
	private bool goal;
	/// <summary>
	/// Pause flag paired with discVelocity: the disc velocity saved when the minigame stopped
	/// running, put back on the first running step.
	/// </summary>
	private bool pause;
	private Vector2 startPos;
	private Vector2 startPosDisc;
	private Vector2 discVelocity;
	/// <summary>
	/// Message countdown driven by HY_Goal: 1.5 right after a goal, then counting down, and -10
	/// when idle.
	/// </summary>
	internal float timeToHappy;
	
	//gameobjecty partie
	public GameObject bgStart;
	public GameObject canvas;
	public GameObject player1;
	public GameObject player2;
	
	public HY_MovePlayer movePlayer;
	
	public Sprite blue;
	public Sprite red;

	public Text chooseObject;
	
	//id zawodnika red(0) czy blue(1)
	internal int idPlayer;
	
	//czy rozpoczol sie ciach
	internal bool startRound;

	internal HY_Goal bramka1Script;
	internal HY_Goal bramka2Script;
	/// <summary>
	/// Seconds since the first disc touch of the round. The -20 set by InitData keeps Update from
	/// counting until OnCollisionEnter2D sets it to 0.
	/// </summary>
	public float timeToGoal;
	
	GameObject disc;

	//dzwiek mwiacy gdzie zawodnik dojedzie
	private AudioSource sound;

	public void Start () {InitData();}

	//liczy czas do bramki jesli rozegrywka rozpoczeta
	void Update () { 
		// The clock stops while the round message counts down or while either goal is in its
		// post-goal phase, so only open play is timed.
		if(startRound && timeToGoal>=0f && timeToHappy<0f && !bramka1Script.goal && !bramka2Script.goal)
		{	
			timeToGoal+=Time.deltaTime;
		} }

	void FixedUpdate ()
	{
		if(IslandsManager.Instance.currentGameObject.isRunning){
		//po wyborze zawodnika
        if(!bgStart.GetComponent<Image>().enabled)
        {
			//jezeli byla pauza przywracamy predkosc dysku
			if(pause)
			{
				// Resume: gives the disc back the velocity captured while paused.
				GameObject.Find("disc").GetComponent<Rigidbody2D>().velocity = discVelocity;
				discVelocity = Vector2.zero;
				pause = false;
			}
			//jezeli nie ma goala
            if(!goal)
            {				
				//jesli nie trzymamy przycisku zawodnik ma byc nieruchomy
  				if(!IslandsManager.Instance.currentGameObject.IsOverPauseButton() && Input.GetMouseButtonUp (0))
				{
					
					// Releasing the button stops the player; it keeps moving only while the button
					// is held.
					GetComponent<Rigidbody2D>().velocity = Vector3.zero;
				}

					//nadajemy predkosc zawodnikowi w zaleznosci od miejsca klikniecia
					Vector3 dir = Camera.main.ScreenToWorldPoint(Input.mousePosition) - this.gameObject.transform.position;
					
					
					//jesli dostali sie podany punkt zawodnik przestaje sie ruszac
	  				if(!IslandsManager.Instance.currentGameObject.IsOverPauseButton() && Input.GetMouseButton (0))
					{
						if(transform.position == dir)
						{
							GetComponent<Rigidbody2D>().velocity = Vector2.zero;
						}
						else
						{
							// MovePosition covers ten times the pointer offset per second, so each
							// step shrinks as the player nears the pointer. An offset of 2 units
							// with a 0.02 s fixed step moves 0.4 units.
							GetComponent<Rigidbody2D>().MovePosition(transform.position + dir * Time.fixedDeltaTime * 10);
							//ktos dotyka ekran zawsze gra piosenka osiagniete
								if(!sound.isPlaying)
								{
									sound.Play();
								}
						         
						}
					}
			}
		}
		}
		//jak pauza zatrzymaj dysk
		else
		{ 
			// Runs when the minigame is not running. The check keeps the first captured velocity,
			// so later steps, which see the disc already at zero, do not overwrite it.
			pause = true;
			if(discVelocity == Vector2.zero)
			{
				discVelocity = GameObject.Find("disc").GetComponent<Rigidbody2D>().velocity;
			}
			GameObject.Find("disc").GetComponent<Rigidbody2D>().velocity = Vector2.zero; 
		}
	}

	public void RestartGame ()
	{
		InitData();
	}

	/// <summary>
	/// Puts the scene back to the side-choice menu; it is run from Start and from RestartGame.
	/// </summary>
	public void InitData () {

		//asset tlumaczace menu wyboru gracza na dany jezyk
		chooseObject.text = TranslationManager.Instance.GetTranslation("hockey","choose");

		//ukrywamy graczy
        player1.gameObject.GetComponent<SpriteRenderer>().enabled = false;
        player2.gameObject.GetComponent<SpriteRenderer>().enabled = false;
		
		//ukrywamy glowy graczy
		foreach (Transform t in player1.transform)
		{
				t.GetComponent<SpriteRenderer>().enabled = false;
		}
		foreach (Transform t in player2.transform)
		{
				t.GetComponent<SpriteRenderer>().enabled = false;
		}
		
		//tworzymy menu wyboru gracza
		bgStart.GetComponent<Image>().enabled = true;
		canvas.SetActive(true);

		//znajdujemy dzwiek alarmowy
		sound = transform.FindChild("cien").GetComponent<AudioSource>();

		//znajdujemy dysk ukrywamy go i particle jego scady
        disc = GameObject.Find("disc");
        disc.gameObject.GetComponent<SpriteRenderer>().enabled = false;
		disc.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;
        disc.gameObject.GetComponent<TrailRenderer>().enabled = false;

		// Both goal scripts are cached here for Update and OnCollisionEnter2D, so InitData must
		// run before either of them uses these fields.
		bramka1Script = GameObject.Find("bramka1").GetComponent<HY_Goal>();
		bramka2Script = GameObject.Find("bramka2").GetComponent<HY_Goal>();

		bramka1Script.ResetData();
		bramka2Script.ResetData();

		startRound = false;

		//reset danych

	    GameObject.Find("score1").GetComponent<Text>().text = "0";
		GameObject.Find("score2").GetComponent<Text>().text = "0";
		GameObject.Find("roundId").GetComponent<Text>().text = "1";

		timeToGoal =-20f;
	}

    public void SetGoal(bool value)
    {
        goal = value;
    }

	internal bool GetGoal()
	{
		return goal;
	}

	//funkcja gracza dysku do jego pozycji
	public Vector2 GetDiscPos()
    {
        return startPosDisc;
    }

	//funkca gracza do jego pozycji
    public Vector2 GetStartPos()
    {
        return startPos;
    }

	//odbicie dysku od zawodnika - jesli nie jest startRound i nie jest goalem - start Round i licznik czasu na 0
	void OnCollisionEnter2D(Collision2D col)
	{
        // The first disc touch while neither goal is in its post-goal phase starts the round clock
        // at 0.
        if (col.gameObject.name == "disc")
        {
		if(!startRound && !bramka1Script.goal && !bramka2Script.goal)
		{
		startRound = true;
		timeToGoal=0f;
		}

			// Restores the bounce that HY_Goal.SetGoal sets to 0.
			GameObject.Find("disc").GetComponent<Collider2D>().sharedMaterial.bounciness = 0.9f;

			if (!GameObject.Find("disc").GetComponent<AudioSource>().isPlaying)
			{
				GameObject.Find("disc").GetComponent<AudioSource>().Play();
			}
		}
	}

	//funkcja wyboru zawodnika 0 - czerwony, 1 - niebieski

    public void ChoosePlayer (int id)
    {
        // An id of 0 places this player at startRed and the AI player2 at startBlue; any other id
        // is treated as blue and swaps them.
        if(id == 0)
        {
			idPlayer = 0;
			transform.position = GameObject.Find("startRed").transform.position;
			player2.GetComponent<HY_PlayerAI>().InitData();
            player2.transform.position = GameObject.Find("startBlue").transform.position;
			player2.GetComponent<HY_PlayerAI>().startPosX = GameObject.Find("startBlue").transform.position.x;
			player2.GetComponent<HY_PlayerAI>().startPosY = GameObject.Find("startBlue").transform.position.y;
			
			GetComponent<SpriteRenderer>().sprite = red;
			player2.GetComponent<SpriteRenderer>().sprite = blue;
		}
        else
        {
            idPlayer = 1;
			transform.position = GameObject.Find("startBlue").transform.position;
			player2.GetComponent<HY_PlayerAI>().InitData();
            player2.transform.position = GameObject.Find("startRed").transform.position;
			player2.GetComponent<HY_PlayerAI>().startPosX = GameObject.Find("startRed").transform.position.x;
			player2.GetComponent<HY_PlayerAI>().startPosY = GameObject.Find("startRed").transform.position.y;
			GetComponent<SpriteRenderer>().sprite = blue;
			player2.GetComponent<SpriteRenderer>().sprite = red;
		}

		disc.gameObject.GetComponent<SpriteRenderer>().enabled = true;
		disc.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = true;
        disc.gameObject.GetComponent<TrailRenderer>().enabled = true;
		
		// Must follow the side choice, because SetVariables reads idPlayer to pick the start
		// points.
		SetVariables();

	}
	
    //ustawnienei pomocniczych zmiennych
    private void SetVariables () 
    {
		//funkcja ignorowania zlych kolizji ludzika i dysku
    Physics2D.IgnoreCollision(GameObject.Find("disc").GetComponent<Collider2D>(), GameObject.Find("center").GetComponent<Collider2D>());
	// Together with the line above, this stops the disc from colliding with the center, right and
	// left objects.
	Physics2D.IgnoreCollision(GameObject.Find("disc").GetComponent<Collider2D>(), GameObject.Find("right").GetComponent<Collider2D>());
	Physics2D.IgnoreCollision(GameObject.Find("disc").GetComponent<Collider2D>(), GameObject.Find("left").GetComponent<Collider2D>());

		//wybrany start dajemy zawodnikom pozycji startow
        if(idPlayer == 0)
        {
			// startPos and startPosDisc are what GetStartPos and GetDiscPos return to HY_Goal
			// during the post-goal return.
			startPos = GameObject.Find("startRed").transform.position;
			startPosDisc = GameObject.Find("startRedDisc").transform.position;
        }
        else
        {
			startPos = GameObject.Find("startBlue").transform.position;
			startPosDisc = GameObject.Find("startBlueDisc").transform.position;
        }

			transform.position = startPos;
			GameObject.Find("disc").transform.position = startPosDisc;
			
	    GameObject.Find("disc").GetComponent<TrailRenderer>().sortingOrder=2;
        GameObject.Find("disc").GetComponent<TrailRenderer>().enabled = true;
		
	    GetComponent<TrailRenderer>().sortingOrder=2;
		
		//reset danych
        GameObject.Find("bramka1").GetComponent<HY_Goal>().score = 0;
		// Clears both goals' counts and catchDisc, so a new match starts at 0:0.
		GameObject.Find("bramka2").GetComponent<HY_Goal>().score = 0;
        GameObject.Find("bramka1").GetComponent<HY_Goal>().catchDisc = false;
		GameObject.Find("bramka2").GetComponent<HY_Goal>().catchDisc = false;

	    GameObject.Find("score1").GetComponent<Text>().text = "0";
		GameObject.Find("score2").GetComponent<Text>().text = "0";
		GameObject.Find("roundId").GetComponent<Text>().text = "1";
        
		//nadajemy elastycznosc dyskowi po zderzeniach
        GameObject.Find("disc").GetComponent<Collider2D>().sharedMaterial.bounciness = 0.9f;
		//widzalnosc dysku
		GameObject.Find("disc").GetComponent<SpriteRenderer>().enabled = true;
		foreach (SpriteRenderer t2 in GameObject.Find("disc").GetComponentsInChildren<SpriteRenderer>())
		{
				t2.enabled = true;
		}
		
		goal = false;
		pause = false;
		discVelocity = Vector2.zero;
		// -10 is the idle value of the message countdown, which lets the round clock run once the
		// round starts.
		timeToHappy = -10f;

		//tlo wyboru gracza wylaczane
		 GameObject.Find("roundText").GetComponent<Text>().text = TranslationManager.Instance.GetTranslation("hockey","round");
		 GameObject.Find("bramka2").GetComponent<AudioSource>().Play();
		 // Shows round 1 directly; later rounds are announced by HY_Goal.
		 IslandsManager.Instance.currentGameObject.ShowText(TranslationManager.Instance.GetTranslationFormat("blockthebug","round",1),Vector2.zero,0.5f,Color.white,Vector3.one*2,Minigame.TextAnimType.Scale,Minigame.TextAnimType.Fade,null);
		player1.gameObject.GetComponent<SpriteRenderer>().enabled = true;
		player2.gameObject.GetComponent<SpriteRenderer>().enabled = true;
		bgStart.gameObject.GetComponent<Image>().enabled = false;
		canvas.SetActive(false);
		

		//pokazanie graczy
		foreach (Transform t in player1.transform)
		{
				t.GetComponent<SpriteRenderer>().enabled = true;
		}
		foreach (Transform t in player2.transform)
		{
				t.GetComponent<SpriteRenderer>().enabled = true;
		}

			GameObject.Find("game").GetComponent<AudioSource>().Play();

		// StartGame comes last, after the players, disc and labels are set up.
		IslandsManager.Instance.currentGameObject.StartGame();
		
    }

}
