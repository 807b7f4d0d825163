/*
 * Scores the goal this component sits on and runs the pause that follows each goal. When the disc
 * enters the trigger, SetGoal freezes it, awards points based on how long the round lasted, counts
 * the goal and calls CheckScore, which sets the round number and starts HY_MovePlayer.timeToHappy
 * at 1.5 s. Update then runs two phases in order: setText grows the points label and shows the
 * round message, then goal slides the disc and both players back to their starts. The match ends
 * once the combined count reaches 7. The two goal objects are found by the names bramka1 and
 * bramka2 and read each other's score.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HY_Goal : MonoBehaviour
{
	public Sprite spriteOff;
	public Sprite spriteOn;
	
	/// <summary>
	/// Goals counted by this trigger; it is reset to 0 when the match ends here or in
	/// HY_MovePlayer.SetVariables.
	/// </summary>
	internal int score;
	/// <summary>
	/// True during the phase after the message in which the disc and players glide back; it is
	/// cleared once the disc is within 4 units in x of either disc start.
	/// </summary>
	internal bool goal;
	/// <summary>
	/// True from SetGoal until the points label has grown to full scale, which covers the message
	/// countdown.
	/// </summary>
	internal bool setText;
	/// <summary>
	/// Set by SetGoal and cleared only on trigger exit, so OnTriggerStay2D does not score the same
	/// entry a second time.
	/// </summary>
	internal bool catchDisc;
	public HY_MovePlayer player1Script;
	internal Vector2 startPosDisc1;
	internal Vector2 startPosDisc2;
	/// <summary>
	/// Number of the round about to start: the sum of both goals' scores plus 1. The round label is
	/// written only while it is below 8.
	/// </summary>
	private int roundNumber;
	private string  roundScore;
	
	void Start ()
	{
	}

    // Update is called once per frame
    void Update()
    {
		//czy minigra sie rozpoczela
		if(!IslandsManager.Instance.currentGameObject.isRunning){
			return;
		}
			
			//jesli zdobyto bramke z tablicy znikaja napisy i pac mowi round every... wiadomosc
			if(setText)
			{
				// Lerping toward 1.1 rather than 1.0 lets the scale actually pass 1.0, which the
				// last branch below waits for; a Lerp toward exactly 1.0 would only approach it.
				GameObject.Find("points").transform.localScale = Vector2.Lerp(GameObject.Find("points").transform.localScale, new Vector2(1.1f,1.1f), 2f*Time.deltaTime);
		        
				//czy pac zakonczyl wiadomosc
				if(GameObject.Find("player1").GetComponent<HY_MovePlayer>().timeToHappy >= 0f)
				{
					// Counts down the 1.5 s set by CheckScore before the round message appears.
					GameObject.Find("player1").GetComponent<HY_MovePlayer>().timeToHappy -= Time.deltaTime;
				}	        
				//kiedy wiadomosc jest wyswietlona robimy ciachy
				else if(GameObject.Find("player1").GetComponent<HY_MovePlayer>().timeToHappy>-10f)
				{	
					//uruchamiamy dzwiek
					GameObject.Find("bramka2").GetComponent<AudioSource>().Play();
					//jesli jeszcze nie wszystkie rundy wygrane zmieniamy label z numerem rundy
					if(roundNumber<8)
					GameObject.Find("roundId").GetComponent<Text>().text = roundNumber.ToString();
					//wsiwetlamy napis Round Every Block the bug!
					IslandsManager.Instance.currentGameObject.ShowText(TranslationManager.Instance.GetTranslationFormat("blockthebug","round",roundScore),Vector2.zero,0.5f,Color.white,Vector3.one*2,Minigame.TextAnimType.Scale,Minigame.TextAnimType.Fade,null);
	        		// Setting -10 makes this branch run once: on the next frame both earlier tests
	        		// fail and control falls to the scale check. It also leaves timeToHappy
	        		// negative, which lets HY_MovePlayer.Update resume its clock.
	        		GameObject.Find("player1").GetComponent<HY_MovePlayer>().timeToHappy=-10f;

				}
				else if(GameObject.Find("points").transform.localScale.x>=1.0f)
				{
					//ukrywamy punkty
					GameObject.Find("points").GetComponent<Text>().enabled = false;
	        		// Back to zero scale so the label grows again from nothing at the next goal.
	        		GameObject.Find("points").transform.localScale = Vector3.zero;
					setText = false;
					// Hands over to the return phase below, which starts in this same frame.
					goal = true;
				}
			}
			
			//jesli robimy ciach
	        if(goal)
	        {
				//jesli dysk jest wstanie startu resetujemy
				if(GameObject.Find("disc").transform.position.x<=GameObject.Find("startBlueDisc").transform.position.x+4 && GameObject.Find("disc").transform.position.x>=GameObject.Find("startBlueDisc").transform.position.x-4 || 
				GameObject.Find("disc").transform.position.x<=GameObject.Find("startRedDisc").transform.position.x+4 && GameObject.Find("disc").transform.position.x>=GameObject.Find("startRedDisc").transform.position.x-4)
				{
					// Only x is compared: the disc counts as back at a start when it is within 4
					// units in x of startBlueDisc or startRedDisc, whatever its y. Clearing goal
					// on both players lets them move again.
					GameObject.Find("player1").GetComponent<HY_AbstractPlayer>().SetGoal(false);
					GameObject.Find("player2").GetComponent<HY_AbstractPlayer>().SetGoal(false);
					// Restores the bounce that SetGoal set to 0.
					GameObject.Find("disc").GetComponent<Collider2D>().sharedMaterial.bounciness = 0.9f;
	        		goal = false;
				}
				//jesli to nie koniec ciacha to wysylamy pilke do zawodnikow
				else
				{
					//jesli to bramka 1 to pilke wysylamy do drugiego gracza - do ciachu
					if(this.gameObject.name == "bramka1")
					{	
						// With player1 red (id 0) the disc goes to player2, otherwise to player1,
						// so a goal in bramka1 always sends it to whoever plays blue. The bramka2
						// branch below sends it to the red player in the same way.
						if(GameObject.Find("player1").GetComponent<HY_MovePlayer>().idPlayer == 0)
						GameObject.Find("disc").transform.position = Vector2.Lerp(GameObject.Find("disc").transform.position, GameObject.Find("player2").GetComponent<HY_AbstractPlayer>().GetDiscPos(), 3f*Time.deltaTime);
						else
						GameObject.Find("disc").transform.position = Vector2.Lerp(GameObject.Find("disc").transform.position, GameObject.Find("player1").GetComponent<HY_AbstractPlayer>().GetDiscPos(), 3f*Time.deltaTime);
					}
					//zrobioma ciacha gracz do ktorego poleci krazek w odpowedni srodek
					else
					{
						if(GameObject.Find("player1").GetComponent<HY_MovePlayer>().idPlayer == 0)
						GameObject.Find("disc").transform.position = Vector2.Lerp(GameObject.Find("disc").transform.position, GameObject.Find("player1").GetComponent<HY_AbstractPlayer>().GetDiscPos(), 3f*Time.deltaTime);
						else
						GameObject.Find("disc").transform.position = Vector2.Lerp(GameObject.Find("disc").transform.position, GameObject.Find("player2").GetComponent<HY_AbstractPlayer>().GetDiscPos(), 3f*Time.deltaTime);
					}
					//gracze wracaja na swoje miejsce
					GameObject.Find("player1").transform.position = Vector2.Lerp(GameObject.Find("player1").transform.position, GameObject.Find("player1").GetComponent<HY_AbstractPlayer>().GetStartPos(), 5f*Time.deltaTime);
					// Each Lerp closes 3 (disc) or 5 (players) times deltaTime of the remaining
					// gap per frame; at 60 fps a player covers about 8% of the distance each
					// frame.
					GameObject.Find("player2").transform.position = Vector2.Lerp(GameObject.Find("player2").transform.position, GameObject.Find("player2").GetComponent<HY_AbstractPlayer>().GetStartPos(), 5f*Time.deltaTime);
					
					//jesli zakonczono rozgrywki
					if(GameObject.Find("bramka2").GetComponent<HY_Goal>().score+score==7 || GameObject.Find("bramka1").GetComponent<HY_Goal>().score+score==7)
					{
						
						//koniec gry
						IslandsManager.Instance.currentGameObject.EndGame(false);
						
						//reset pomocniczych obiektow
	        			GameObject.Find("disc").GetComponent<SpriteRenderer>().enabled = false;
						// The match ends when this goal's score plus either goal's score is
						// exactly 7, for example 4 and 3. The disc, its trail and the players'
						// motion are then stopped.
						GameObject.Find("player1").GetComponent<Rigidbody2D>().velocity = Vector2.zero;
						GameObject.Find("player2").GetComponent<Rigidbody2D>().velocity = Vector2.zero;
	        			GameObject.Find("disc").GetComponent<TrailRenderer>().enabled = false;
						
						//reset danych
						GameObject.Find("score1").GetComponent<Text>().text = "0";
						GameObject.Find("score2").GetComponent<Text>().text = "0";
						GameObject.Find("roundId").GetComponent<Text>().text = "1";
						GameObject.Find("bramka2").GetComponent<HY_Goal>().score =0;
						GameObject.Find("bramka1").GetComponent<HY_Goal>().score =0;
						this.score=0;
						
						// Hides every sprite on the disc and its children; SetVariables shows them
						// again when a side is chosen for a new match.
						foreach (SpriteRenderer t2 in GameObject.Find("disc").GetComponentsInChildren<SpriteRenderer>())
						{
								t2.enabled = false;
						}
						
					}
					
				}
			}
			//skrzyneczki oswietlone animuja sie
			if(IslandsManager.Instance.currentGameObject.isRunning && this.gameObject.transform.Find("off1").transform.Find("light").GetComponent<SpriteRenderer>().enabled==true)
			{
				// The lights spin at 200 degrees per second while off1's light is on, which lasts
				// from SetGoal until the disc leaves the trigger or ResetData runs.
				this.gameObject.transform.Find("off1").transform.Find("light").Rotate(0,0,200*Time.deltaTime);
				this.gameObject.transform.Find("off2").transform.Find("light").Rotate(0,0,200*Time.deltaTime);
			}
		
	}

	/// <summary>
	/// Entry always scores, even while catchDisc is still set. The bounciness written here is
	/// replaced with 0 by SetGoal straight away.
	/// </summary>
	void OnTriggerEnter2D(Collider2D col)
	{
		//jesli krazek wjechal w bramke ustawnialny bounciness na zero i odrazu ustalamy czyja jest bramka - od tego zalezy metoda ustalania punktow
		if(col.gameObject == GameObject.Find("disc"))
		{
			GameObject.Find("disc").GetComponent<Rigidbody2D>().velocity = Vector2.zero;
			GameObject.Find("disc").GetComponent<Collider2D>().sharedMaterial.bounciness = 0.9f;
			SetGoal();
		}
	}

	/// <summary>
	/// Leaving the trigger turns off the goal visuals and re-arms catchDisc for the next entry.
	/// </summary>
	void OnTriggerExit2D(Collider2D col)
	{
		//jesli krazek wyjechal z bramki zreset
		if(col.gameObject == GameObject.Find("disc"))
		{
			this.gameObject.transform.Find("off1").transform.Find("light").GetComponent<SpriteRenderer>().enabled = false;
	        this.gameObject.transform.Find("off2").transform.Find("light").GetComponent<SpriteRenderer>().enabled = false;
	        this.gameObject.transform.Find("off1").GetComponent<SpriteRenderer>().sprite = spriteOff;
	        this.gameObject.transform.Find("off2").GetComponent<SpriteRenderer>().sprite = spriteOff;
			catchDisc = false;
		}
	}

  	/// <summary>
  	/// Keeps the disc pinned while it sits inside. It scores only if catchDisc is clear, which is
  	/// no longer the case once OnTriggerEnter2D has run.
  	/// </summary>
  	void OnTriggerStay2D(Collider2D col)
  	{
		//jesli krazek siedzi w bramce ustawiany jest label tip w zaleznosci od id wlascicela bramki i w zalesznosci od czasu gracz moze uzyskac od 750 do 820 punktow
	    if (col.gameObject == GameObject.Find("disc"))
		{
			GameObject.Find("disc").GetComponent<Rigidbody2D>().velocity = Vector2.zero;
			if(!catchDisc)
			{
				SetGoal();
			}
		}
	}

	//ustawienie wlasciwej krawedzi
	private void SetGoal()
	{
		// Marks this entry as scored before anything else, so the stay callback skips it.
		catchDisc = true;
		GameObject.Find("disc").GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		// Zero bounciness keeps the disc from bouncing out while it sits in the goal;
		// HY_MovePlayer.OnCollisionEnter2D and the reset in Update set it back to 0.9.
		GameObject.Find("disc").GetComponent<Collider2D>().sharedMaterial.bounciness = 0;
        //odczyt punktow noszowany w zaleznosci od id wlasciciela bramki
		if(this.gameObject.name == "bramka2")
		{
			// A goal in bramka2 puts the points label over bramka1 in blue. The human player is
			// paid only when playing blue (idPlayer 1); otherwise only player2's sound plays.
			GameObject.Find("points").transform.position = GameObject.Find("bramka1").transform.position;
			GameObject.Find("points").GetComponent<Text>().color = Color.blue;
			if(GameObject.Find("player1").GetComponent<HY_MovePlayer>().idPlayer == 1)
			{
				// Faster rounds pay more: under 5 s gives 820, under 10 s gives 790, under 20 s
				// gives 770, and anything longer gives 750. For example, a timeToGoal of 7.3
				// passes the second test and gives 790.
				if(player1Script.timeToGoal<5){
					IslandsManager.Instance.currentGameObject.ChangeScore(820);
					}
				else if(player1Script.timeToGoal<10){
					IslandsManager.Instance.currentGameObject.ChangeScore(790);
					}
				else if(player1Script.timeToGoal<20){
					IslandsManager.Instance.currentGameObject.ChangeScore(770);
					}
				else{
					IslandsManager.Instance.currentGameObject.ChangeScore(750);
					}	
				// Stops the round clock, so the next disc touch after the reset starts a new
				// round.
				player1Script.startRound = false; 
				if(!GameObject.Find("player1").GetComponent<AudioSource>().isPlaying)
				{
					GameObject.Find("player1").GetComponent<AudioSource>().Play();
				}
			}
			else
			{
					player1Script.startRound = false;
				if(!GameObject.Find("player2").GetComponent<AudioSource>().isPlaying)
				{
					GameObject.Find("player2").GetComponent<AudioSource>().Play();
				}
			}
			
		}
		else
		{
			GameObject.Find("points").transform.position = GameObject.Find("bramka2").transform.position;
			GameObject.Find("points").GetComponent<Text>().color = Color.red;
			// Mirror of the branch above: a goal in bramka1 shows red points over bramka2 and pays
			// the human only when playing red (idPlayer 0).
			if(GameObject.Find("player1").GetComponent<HY_MovePlayer>().idPlayer == 0)
			{
				if(player1Script.timeToGoal<5){
					IslandsManager.Instance.currentGameObject.ChangeScore(820);
					}
				else if(player1Script.timeToGoal<10){
					IslandsManager.Instance.currentGameObject.ChangeScore(790);
					}
				else if(player1Script.timeToGoal<20){
					IslandsManager.Instance.currentGameObject.ChangeScore(770);
					}
				else{
					IslandsManager.Instance.currentGameObject.ChangeScore(750);
					}
						
				player1Script.startRound = false; 
				if(!GameObject.Find("player1").GetComponent<AudioSource>().isPlaying)
				{
					GameObject.Find("player1").GetComponent<AudioSource>().Play();
				}
			}
			else
			{
					player1Script.startRound = false;
				if(!GameObject.Find("player2").GetComponent<AudioSource>().isPlaying)
				{
					GameObject.Find("player2").GetComponent<AudioSource>().Play();
				}
			}
		}
		// Freezes both players' input until the return phase in Update clears it.
		GameObject.Find("player1").GetComponent<HY_AbstractPlayer>().SetGoal(true);
		GameObject.Find("player2").GetComponent<HY_AbstractPlayer>().SetGoal(true);
		GameObject.Find("points").GetComponent<Text>().enabled = true;
		setText = true;
		
		//bramki otwieraja sie
		this.gameObject.transform.Find("off1").transform.Find("light").GetComponent<SpriteRenderer>().enabled = true;
	    this.gameObject.transform.Find("off2").transform.Find("light").GetComponent<SpriteRenderer>().enabled = true;
		this.gameObject.transform.Find("off1").GetComponent<SpriteRenderer>().sprite = spriteOn;
		this.gameObject.transform.Find("off2").GetComponent<SpriteRenderer>().sprite = spriteOn;
		
		
		score+=1;
		// The seventh character of the object name picks the label: bramka1 gives score1 and
		// bramka2 gives score2.
		GameObject.Find("score"+this.gameObject.name.Substring(6,1)).GetComponent<Text>().text = score.ToString();

		// Must follow the increment, because CheckScore counts this goal in the round number.
		CheckScore();
	}

	/// <summary>
	/// Both branches compute the same value: this score plus the other goal's score plus 1. For
	/// example, 2 and 1 goals make round 4.
	/// </summary>
	private void CheckScore()
	{
		//sprawdzenie czyij wynik to wiadomosci i ustawienie timera - 1.5s po jego wyczerpaniu zresetowanie gry
		if(this.gameObject.name == "bramka1")
		{
			roundNumber = score+GameObject.Find("bramka2").GetComponent<HY_Goal>().score+1;
			roundScore = (score+GameObject.Find("bramka2").GetComponent<HY_Goal>().score+1).ToString();
		}
		else
		{
			roundNumber = score+GameObject.Find("bramka1").GetComponent<HY_Goal>().score+1;
			roundScore = (score+GameObject.Find("bramka1").GetComponent<HY_Goal>().score+1).ToString();
		}
		
		// Starts the countdown that Update runs down during the setText phase before showing the
		// message.
		GameObject.Find("player1").GetComponent<HY_MovePlayer>().timeToHappy=1.5f;
		//uruchamiamy dzwiek
		GameObject.Find("bramka1").GetComponent<AudioSource>().Play();
	}

	/// <summary>
	/// Returns this goal to its idle state for a new match; it is called from
	/// HY_MovePlayer.InitData.
	/// </summary>
	internal void ResetData()
	{
		goal = false;
        setText = false;
        catchDisc = false;
        Transform groupIn1 = transform.Find("off1").transform.Find("light");
        Transform groupIn2 = transform.Find("off2").transform.Find("light");
        groupIn1.eulerAngles = Vector3.zero;
        groupIn2.eulerAngles = Vector3.zero;
        groupIn1.GetComponent<SpriteRenderer>().enabled = false;
        groupIn2.GetComponent<SpriteRenderer>().enabled = false;
        GameObject.Find("points").transform.localScale = Vector3.zero;
	}
}
