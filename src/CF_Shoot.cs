/*
 * Moves the fish sprite up and down between two camera-relative heights while the game runs, and
 * pauses its Animator and bubbles when the game stops with the fish visible. KillSharks is called
 * from outside. It tints the fish with the CF_SetColor channels and closes its eyes. It destroys
 * each listed shark whose szczeka colour matches the fish, then sets killing. Update then grows
 * the "shot" child for timeLeft seconds and calls StopKilling, which restores the look, resets
 * CF_SetColor and tells CF_Variables to reset its colour state.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CF_Shoot : MonoBehaviour
{
	float yMax;
	float yMin;
	static float moveSpeed;

	public bool killing;
	internal int coeShark;
	bool up;
	float timeLeft;
	float scale;

	public AudioClip sDeadFish;
	public AudioClip sShoot;
	public AudioClip sColor;

	// Use this for initialization
	void Start()
	{
		killing = false;
		up = true;
		timeLeft = 0.5f;
		scale = 0.0f;

		// Bounds sit just below the camera centre: with orthographicSize 100 and camera y 0, yMin
		// is -15 and yMax is -13, a 2-unit band.
		yMin = Camera.main.transform.position.y - Camera.main.orthographicSize * 2.0f * 0.075f;
		yMax = Camera.main.transform.position.y - Camera.main.orthographicSize * 2.0f * 0.065f;
		// Static, so shared by every CF_Shoot; cameraDependence is orthographicSize times aspect
		// once CF_Variables.InitVariables has run.
		moveSpeed = GameObject.Find("buttons").GetComponent<CF_Variables>().cameraDependence / 74.0f;
	}
	
	// Update is called once per frame
	void Update()
	{
		if (IslandsManager.Instance.currentGame.isRunning)
		{

			// Direction flips only after a bound is reached, so the fish may pass it by one
			// frame's step.
			if (gameObject.transform.position.y >= yMax) {
				up = false;
			} else if(gameObject.transform.position.y <= yMin) {
				up = true;
			}

			if(up) {
				transform.Translate(Vector3.up * moveSpeed * Time.deltaTime);
			}
			else {
				transform.Translate(Vector3.down * moveSpeed * Time.deltaTime);
			}

			if(killing) {
				// The shot lasts timeLeft seconds (0.5 after StopKilling or ResetData); scale
				// grows 10 per second, reaching about 1 after 0.1 s and then stops growing, e.g.
				// 0.95 plus a 0.1 step ends at 1.05.
				if(timeLeft > 0.0f) {
					timeLeft -= Time.deltaTime;
					if(scale < 1.0f) {
						scale += Time.deltaTime * 10.0f;
					}
					transform.Find("shot").localScale = new Vector3(scale, 1.0f, scale);
				}
				else {
					killing = false;
					StopKilling();	
				}
			}
			// Undoes the pause done in the else branch once the game runs again.
			if(GetComponent<Animator>().enabled == false) {
				GetComponent<Animator>().enabled = true;
			}
			if(transform.Find("bubbles").GetComponent<ParticleSystem>().isPaused) {
				transform.Find("bubbles").GetComponent<ParticleSystem>().Play();
			}
		}
		else
		{
			if (GameObject.Find("fish").GetComponent<SpriteRenderer>().enabled)
			{
				if (GetComponent<Animator>().enabled)
				{
					GetComponent<Animator>().enabled = false;
				}
				transform.Find("bubbles").GetComponent<ParticleSystem>().Pause();
			}
		}
	}

	public void KillSharks()
	{
		transform.Find("bubbles").GetComponent<ParticleSystem>().Play();
		//swallowing jaw
		transform.Find("szczeka").transform.rotation = Quaternion.Slerp(transform.rotation, new Quaternion(0f, 0f, -0.1f, 0f), 0.4f);

		//tears
		transform.Find("droplet").GetComponent<SpriteRenderer>().enabled = true;

		//fish color setting
		Vector4 fishColor = new Vector4(this.gameObject.GetComponent<CF_SetColor>().r, this.gameObject.GetComponent<CF_SetColor>().g, this.gameObject.GetComponent<CF_SetColor>().b, 1.0f);
		this.gameObject.GetComponent<SpriteRenderer>().color = fishColor;

		// Includes every child renderer, so eyes and droplet are recoloured here and then set back
		// to white just below.
		foreach (var sprite in GetComponentsInChildren<SpriteRenderer>())
		{
			sprite.color = fishColor;
		}

		//eyes and tears color setting
		transform.Find("oczy1").GetComponent<SpriteRenderer>().color = Color.white;
		transform.Find("oczy2").GetComponent<SpriteRenderer>().color = Color.white;
		transform.Find("droplet").GetComponent<SpriteRenderer>().color = Color.white;
		
		//closing eyes
		transform.Find("powieki1").GetComponent<SpriteRenderer>().enabled = true;
		transform.Find("powieki2").GetComponent<SpriteRenderer>().enabled = true;

		//shot
		if (transform.Find("shot").localScale.x <= 0)
		{
			// A shot starts only while "shot" has zero width, so a call mid-shot does not restart
			// it; StopKilling zeroes the scale to allow the next one.
			scale = 0.0f;
			killing = true;
			transform.Find("shot").localScale = new Vector3(0.0f, 0.0f, 0.0f);
		}

		//kill
		if (GameObject.Find("fish").GetComponent<SpriteRenderer>().enabled)
		{
			// Iterates a reversed copy so removing from the shared list inside the loop does not
			// break enumeration; destroyed entries test false and are skipped.
			List<GameObject> reversed = GameObject.Find("buttons").GetComponent<CF_Variables>().sharks.ToList();
			reversed.Reverse();

			foreach (var shark in reversed)
			{
				if (shark)
				{
					// Compares against the colour just applied to this fish at the top of the
					// method.
					if (shark.transform.Find("szczeka").GetComponent<SpriteRenderer>().color == GetComponent<SpriteRenderer>().color)
					{
						GameObject.Find("buttons").GetComponent<CF_Variables>().sharks.Remove(shark);
						shark.GetComponent<CF_MoveShark>().DestroyShark();
					}
				}
			}
		}
		//sound
		GetComponent<AudioSource>().clip = sShoot;
		GetComponent<AudioSource>().Play();
	}

	void StopKilling()
	{
		//jaw
		transform.Find("szczeka").transform.rotation = Quaternion.Slerp(transform.rotation, new Quaternion(0f, 0f, 0.0f, 0f), 0.4f);
		// Zeroing the shot width here is what lets the next KillSharks start a new shot.
		transform.Find("shot").localScale = new Vector3(0.0f, 0.0f, 0.0f);

		GetComponent<CF_SetColor>().ResetColor();

		// Case 6 sets color to -1 and lightColor to 0 and starts the button fade.
		GameObject.Find("buttons").GetComponent<CF_Variables>().SetVariables(6);

		transform.Find("powieki1").GetComponent<SpriteRenderer>().enabled = false;
		transform.Find("powieki2").GetComponent<SpriteRenderer>().enabled = false;

		transform.Find("droplet").GetComponent<SpriteRenderer>().enabled = false;

		killing = false;
		timeLeft = 0.5f;
	}

	public void ResetData()
	{
		// Puts the fish in its idle state without the CF_Variables reset and without touching
		// colour or szczeka rotation.
		transform.Find("shot").localScale = new Vector3(0.0f, 0.0f, 0.0f);
		transform.Find("bubbles").GetComponent<ParticleSystem>().Stop();
		transform.Find("droplet").GetComponent<SpriteRenderer>().enabled = false;
		transform.Find("powieki1").GetComponent<SpriteRenderer>().enabled = false;
		transform.Find("powieki2").GetComponent<SpriteRenderer>().enabled = false;
		killing = false;
		timeLeft = 0.5f;
		coeShark = 0;
	}
}
