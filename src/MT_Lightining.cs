/*
 * Deactivates a pooled effect object and removes it from the manager's puff, big-lightning or
 * small-lightning list, chosen by its flags. It does nothing unless destroy is set.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class MT_Lightining : MonoBehaviour
{
	public bool isBig;
	public bool isPuff;
	public bool destroy;

	MT_GameManager gameManager;

	void Start()
	{
		gameManager = GameObject.Find("game").GetComponent<MT_GameManager>();
	}

	void Update()
	{
	}

	public void DestroyLight()
	{
		if (destroy)
		{
			if (isPuff)
			{
				gameManager.puffs.Remove(gameObject);
			}
			else if (isBig)
			{
				gameManager.lightiningsBig.Remove(gameObject);
			}
			else
			{
				gameManager.lightiningsSmall.Remove(gameObject);
			}
			gameObject.SetActive(false);
		}
	}
}
