/*
 * Drives the viking's punch visuals and its death delay. Punch swaps the idle sprite and helmet
 * for one fist object and places `punchWind` by direction; HandlePunching restores the idle look
 * after 0.2 seconds. Die counts down 1.4 seconds once `dead` is set from outside, then ends the
 * game. Reset puts every part, timer and flag back to its starting state.
 */
using UnityEngine;

public class FIST_Viking : MonoBehaviour 
{
	public GameObject punchWind;

	FIST_GameController game;	
	GameObject fist;
	GameObject fistBack;
	GameObject fistSide;
	GameObject viking_idle;
	GameObject helmet;
	public bool punching = false;
	float punchTimer = 0.2f;
	public bool dead = false;
	float deadTimer = 1.4f;

	// Use this for initialization
	void Start () 
	{
		// Children are looked up by name, so the prefab must contain these exact child names or
		// Start throws.
		game = GameObject.Find ("game_root").GetComponent<FIST_GameController>();		
		fist = transform.FindChild("fist").gameObject;
		fistBack = transform.FindChild("fistBack").gameObject;
		fistSide = transform.FindChild("fistSide").gameObject;
		helmet = transform.FindChild("helmet").gameObject;
		viking_idle = transform.FindChild("vinking-idle").gameObject;
		punchWind.GetComponent<Animator>().speed = 2;
	}

	void Update ()
	{ 		
		// Any non-1 animator speed is put back to 1 as soon as the game is not paused.
		if(!IslandsManager.Instance.currentGameObject.isGamePaused && GetComponent<Animator>().speed != 1)
			GetComponent<Animator>().speed = 1;

		if(IslandsManager.Instance.currentGameObject.isRunning)
		{
			HandlePunching();
			Die();
		}
	}

	public void Punch(string direction)
	{
		// A new punch is ignored while one is still showing or the viking is dead.
		if(!punching && !dead)
		{			
			game.vikingSound.clip = game.throwPunchClip;
			game.vikingSound.Play();

			if(direction == "left")
			{				
				helmet.SetActive(false);
				viking_idle.SetActive(false);

				fistSide.transform.localScale = Vector3.one;
				fistSide.SetActive(true);
				punchWind.transform.position = new Vector3(-100, 30, 0);
				punchWind.transform.localEulerAngles = new Vector3(0, 0, -90);
				punchWind.SetActive(true);
			}
			else if(direction == "right")
			{				
				helmet.SetActive(false);
				viking_idle.SetActive(false);

				// The same side fist is mirrored on x for a right punch.
				fistSide.transform.localScale = new Vector3(-1, 1, 1);
				fistSide.SetActive(true);
				punchWind.transform.position = new Vector3(100, 30, 0);
				punchWind.transform.localEulerAngles = new Vector3(0, 0, 90);
				punchWind.SetActive(true);
			}
			else if(direction == "up")
			{				
				helmet.SetActive(false);
				viking_idle.SetActive(false);

				fistBack.SetActive(true);
				punchWind.transform.position = new Vector3(-30, 170, 0);
				punchWind.transform.localEulerAngles = new Vector3(0, 0, 180);
				punchWind.SetActive(true);
			}
			else if(direction == "down")
			{
				helmet.SetActive(false);
				viking_idle.SetActive(false);

				fist.SetActive(true);
				punchWind.transform.position = new Vector3(30, -100, 0);
				punchWind.transform.localEulerAngles = new Vector3(0, 0, 0);
				punchWind.SetActive(true);
			}
		}
		// Set outside the guard, so every call restarts the punch state, even ignored ones.
		punching = true;
	}

	void HandlePunching()
	{
		if(punching)
		{
			if(punchTimer > 0)
			{
				punchTimer -= Time.deltaTime;
			}
			else
			{
				punching = false;
				// Only the first active fist is hidden; Punch shows one at a time.
				if(fist.activeSelf)
					fist.SetActive(false);
				else if(fistBack.activeSelf)
					fistBack.SetActive(false);
				else if(fistSide.activeSelf)
					fistSide.SetActive(false);

				helmet.SetActive(true);
				viking_idle.SetActive(true);
				punchWind.SetActive(false);

				// The timer is refilled here so the next punch again lasts 0.2 seconds.
				punchTimer = 0.2f;
			}
		}
	}

	void Die()
	{
		if(dead)
		{
			// `deadTimer` starts at 1.4 seconds and only counts down while the game is running.
			if(deadTimer > 0)
			{
				deadTimer -= Time.deltaTime;
			}
			else
			{
				IslandsManager.Instance.currentGameObject.EndGame(false);
			}
		}
	}

	public void Reset()
	{
		punching = false;

		if(fist.activeSelf)
			fist.SetActive(false);
		else if(fistBack.activeSelf)
			fistBack.SetActive(false);
		else if(fistSide.activeSelf)
			fistSide.SetActive(false);
		
		helmet.SetActive(true);
		viking_idle.SetActive(true);
		punchWind.SetActive(false);
		
		punchTimer = 0.2f;
		dead = false;
		deadTimer = 1.4f;

		// Restarts the idle animation from its first frame on layer 0.
		GetComponent<Animator>().Play("viking_idle", 0, 0f);
	}
}
