using UnityEngine;
using DG.Tweening;

/// <summary>
/// A nest on the tree. A falling egg that reaches it is caught: it scores the points the egg has
/// left (fewer after each bounce), a gold egg gives back a life, and the egg settles into the nest
/// and fades. When no egg is left in play the next one comes sooner, as after a broken egg.
/// </summary>
public class CD_Nest : MonoBehaviour 
{
	CD_GameManager gameManager;

	void Start () 
	{
		gameManager = GameObject.Find ("game").GetComponent<CD_GameManager> ();
	}

	internal void CatchTheEgg(Collider2D eggCollider)
	{
		CD_Egg egg = eggCollider.GetComponent<CD_Egg> ();
		Rigidbody2D eggRigidBody = eggCollider.GetComponent<Rigidbody2D> ();

		eggRigidBody.velocity = Vector2.zero;
		eggRigidBody.isKinematic = true;
		eggCollider.enabled = false;
		egg.shadow.SetActive (false);
		egg.transform.DOKill ();
		egg.transform.rotation = Quaternion.identity;

		gameManager.eggs.Remove (egg.gameObject);
		gameManager.AddScore (egg.scoreMax);
		if (egg.GetIdSprite () == 1)
			gameManager.AddLifes ();

		if (gameManager.eggs.Count == 0 && gameManager.timeForEgg < gameManager.timeToCreateEgg - 1)
			gameManager.timeForEgg = gameManager.timeToCreateEgg;

		// The nest sways once under the egg; InitData sets its rotation back on a restart.
		transform.DOKill ();
		transform.eulerAngles = Vector3.zero;
		transform.DOPunchRotation (new Vector3 (0, 0, 10), 0.5f);
		GetComponent<AudioSource> ().Play ();

		egg.transform.DOMove (transform.position, 0.2f);
		egg.GetComponent<SpriteRenderer> ().DOFade (0, 1).SetDelay (0.5f).OnComplete (() => egg.gameObject.SetActive (false));
	}
}
