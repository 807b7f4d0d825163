/*
 * Plays the hero's idle, jump and splash animations; InitData must run first, because it caches
 * the Animator that Jump and Die use.
 */
using UnityEngine;

public class JP_Hero : MonoBehaviour
{
	internal Animator anim = null;
	internal GameObject currentPlatform = null;

	JP_GameManager gameManager;

	public int idCurrentSymbol = 0;
	
	void Start ()
	{
	
	}
	
	void Update ()
	{
	
	}

	internal void InitData ()
	{
		anim = GetComponent<Animator> ();
		anim.Play ("pharaoh_idle");
	}

	internal void Jump ()
	{
		anim.Play ("pharaoh_jump2");
	}

	internal void Die ()
	{
		anim.Play ("pharaoh_splash");
	}
}
