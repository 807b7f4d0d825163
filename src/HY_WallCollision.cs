/*
 * Shows ice particle effects and plays disc sounds where objects touch this wall. Start finds
 * three emitters by name, and each is keyed to a kind of colliding object: the disc, anything
 * whose name contains "player1", and anything else. Contact enter and stay move the matching idle
 * emitter to the first contact point and start it. Exit stops that emitter and both disc sounds.
 * Update resumes paused emitters while the game runs and pauses them while it is paused.
 */
using UnityEngine;

public class HY_WallCollision : MonoBehaviour {


	GameObject iceDisc;
	GameObject iceBlue;
	GameObject iceRed;
	
	ParticleSystem pD; 
	ParticleSystem pB; 
	ParticleSystem pR; 

	HY_Ice iceD; 
	HY_Ice iceB; 
	HY_Ice iceR; 

	/// <summary>
	/// iceDisc, iceBlue and iceRed must exist, each with a ParticleSystem and an HY_Ice component.
	/// </summary>
	void Start ()
	{
		iceDisc = GameObject.Find ("iceDisc");
		iceBlue = GameObject.Find ("iceBlue");
		iceRed = GameObject.Find ("iceRed");

		pD = iceDisc.GetComponent<ParticleSystem> ();
		pB = iceBlue.GetComponent<ParticleSystem> ();
		pR = iceRed.GetComponent<ParticleSystem> ();

		iceD = iceDisc.GetComponent<HY_Ice> ();
		iceB = iceBlue.GetComponent<HY_Ice> ();
		iceR = iceRed.GetComponent<HY_Ice>();
	}
	
	void Update () 
	{
		if(IslandsManager.Instance.currentGameObject.isRunning)
		{
			if (pD.isPaused) 
			{
				pD.Play();
			}
			
			if (pB.isPaused) 
			{
				pB.Play();
			}
			
			if (pR.isPaused) 
			{
				pR.Play();
			}
		}
		
		
		else if(IslandsManager.Instance.currentGameObject.isGamePaused)
		{
			if (pD.isPlaying) 
			{
				pD.Pause();
			}
			
			if (pB.isPlaying) 
			{
				pB.Pause();
			}
			
			if (pR.isPlaying) 
			{
				pR.Pause();
			}
		}
		
	}
	
	private void OnCollisionEnter2D (Collision2D col) 
	{
		// Each branch also requires its emitter to be idle, so an emitter that is already playing
		// is not moved.
		if (col.gameObject.name.Contains ("disc") && !pD.isPlaying)
		{ 
			iceD.SetPos (col.contacts[0].point);
			iceDisc.transform.position = col.contacts [0].point;
			iceDisc.GetComponent<HY_Ice> ().StartEmit ();
			pD.Play ();
		}
		else if (col.gameObject.name.Contains ("player1") && !pB.isPlaying)
		{ 
			iceB.SetPos (col.contacts[0].point);
			iceBlue.transform.position = col.contacts [0].point;
			iceBlue.GetComponent<HY_Ice> ().StartEmit ();
			pB.Play ();
		}
		else if (!pR.isPlaying)
		{
			iceR.SetPos (col.contacts[0].point);
			iceRed.transform.position = col.contacts [0].point;
			iceRed.GetComponent<HY_Ice>().StartEmit ();
			pR.Play ();
		}

		// Any contact starts both the disc's "cien" child sound and its own AudioSource if they
		// are idle.
		if(GameObject.Find ("disc").transform.FindChild("cien").GetComponent<AudioSource>().isPlaying == false)
		{
			GameObject.Find ("disc").transform.FindChild("cien").GetComponent<AudioSource>().Play ();
		}
		
		if ( GameObject.Find ("disc").GetComponent<AudioSource>().isPlaying == false)
		{
			GameObject.Find ("disc").GetComponent<AudioSource>().Play ();
		}


		// Only an exact "disc" name reaches this; Play restarts that AudioSource from its
		// beginning.
		if(col.gameObject.name=="disc")
		{
			GameObject.Find ("disc").GetComponent<Collider2D> ().sharedMaterial.bounciness = 0.9f; 
			GameObject.Find ("disc").GetComponent<AudioSource>().Play ();
		}
	}
	
	private void OnCollisionExit2D (Collision2D col) 
	{
		// Exit uses the same name test without the idle check, then stops both disc sounds
		// whichever object left.
		if (col.gameObject.name.Contains ("disc"))
		{ 
			pD.Stop ();
		}
		else if (col.gameObject.name.Contains ("player1"))
		{ 
			pB.Stop ();
		}
		else 
		{
			pR.Stop ();
		}

		if(GameObject.Find ("disc").transform.FindChild("cien").GetComponent<AudioSource>().isPlaying)
		{
			GameObject.Find ("disc").transform.FindChild("cien").GetComponent<AudioSource>().Stop ();

		}
		
		if (GameObject.Find ("disc").GetComponent<AudioSource>().isPlaying)
		{
			GameObject.Find ("disc").GetComponent<AudioSource>().Stop ();
		}
		

		if(col.gameObject.name=="disc")
		{
			GameObject.Find ("disc").GetComponent<Collider2D> ().sharedMaterial.bounciness = 0.9f; 
		}
	}
	
	/// <summary>
	/// Repeats the enter logic on each step of contact, so an emitter that stops while contact
	/// lasts restarts at the current first contact point.
	/// </summary>
	private void OnCollisionStay2D (Collision2D col) 
	{
		if (col.gameObject.name.Contains ("disc") && !pD.isPlaying)
		{ 
			iceD.SetPos (col.contacts[0].point);
			iceDisc.transform.position = col.contacts [0].point;
			iceDisc.GetComponent<HY_Ice> ().StartEmit ();
			pD.Play ();
		}
		else if (col.gameObject.name.Contains ("player1") && !pB.isPlaying)
		{ 
			iceB.SetPos (col.contacts[0].point);
			iceBlue.transform.position = col.contacts [0].point;
			iceBlue.GetComponent<HY_Ice> ().StartEmit ();
			pB.Play ();
		}
		else if (!pR.isPlaying)
		{
			iceR.SetPos (col.contacts[0].point);
			iceRed.transform.position = col.contacts [0].point;
			iceRed.GetComponent<HY_Ice>().StartEmit ();
			pR.Play ();
		}
	}
}
