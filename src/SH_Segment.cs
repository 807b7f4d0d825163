/*
 * A bridge segment that reacts to trigger contacts. Segments other than the last only play the
 * ground-hit sound. The last one, until it is marked end, awards points and sets the grounded,
 * perfect and good flags that SH_GameController reads.
 */
using UnityEngine;
using static Minigame;

public class SH_Segment : MonoBehaviour 
{
	public bool  	isLast;
	public bool		grounded;
	public bool		end;
	public bool		perfect;
	public bool		good;

	private SH_GameController	game;

	void Start()
	{
		game = GameObject.Find("character").GetComponent<SH_GameController>();
	}

	void Update () 
	{
	
	}

	void OnTriggerEnter2D(Collider2D other) 
	{
		if(!end && !isLast)
		{
			if(!game.hitGroundSound.isPlaying)
				game.hitGroundSound.Play();
		}
		else if(isLast && !end)
		{
			if(other == null)
				grounded = false;

			// Landing on a "Safe" collider gives 75 points. A "perfect" or "good" trigger adds 45
			// or 20 more through AddBonus, with perfectSound played at full volume or at lower
			// volume and pitch.
			if(other.tag == "Safe")
			{
				IslandsManager.Instance.currentGameObject.ChangeScore(75);
				grounded = true;
			}
			
            if(other.name == "perfect")
			{
				perfect = true;
				AddBonus();
				game.perfectSound.volume = 1f;
				game.perfectSound.pitch = 1;
				game.perfectSound.Play();
			}

			if(other.name == "good")
			{
				good = true;
				AddBonus();

				if(!game.perfectSound.isPlaying)
				{
					game.perfectSound.volume = 0.25f;
					game.perfectSound.pitch = 0.75f;
					game.perfectSound.Play();
				}
			}
		}
	}

	/// <summary>
	/// perfect is checked before good, so a segment with both flags set shows the perfect bonus.
	/// </summary>
	void AddBonus()
	{
		if(perfect)
		{
			IslandsManager.Instance.currentGameObject.ShowText(game.Perfect + " + 45", new Vector3(0f, 200f, 0f), 1f, Color.white, new Vector3(1.75f,1.75f,1.75f), TextAnimType.Scale, TextAnimType.Fade, null);
			IslandsManager.Instance.currentGameObject.ChangeScore(45);
		}
		else if(good)
		{
			IslandsManager.Instance.currentGameObject.ShowText(game.Good + " + 20", new Vector3(0f, 200f, 0f), 1f, Color.white, new Vector3(1.75f,1.75f,1.75f), TextAnimType.Scale, TextAnimType.Fade, null);
			IslandsManager.Instance.currentGameObject.ChangeScore(20);
		}
	}
}
