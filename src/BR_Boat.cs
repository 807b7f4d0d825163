/*
 * A boat that carries one food item across the screen from a start marker to an end marker,
 * rocking as it goes, and reports its progress to BR_GameManager. InitData must run before Update,
 * because it looks up the manager and the markers. It takes the first id in foodToSpawn, shows the
 * matching food child, adds it to boatFood and finds the shelf item with the same id. When the
 * boat passes the checkpoint x, that shelf item's count is reduced once. If the food is still
 * active when the boat leaves view, the manager's bar drops and the boat is deactivated.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using static Minigame;

public class BR_Boat : MonoBehaviour
{
	public List<GameObject> food;
	public Animator anim;
    /// <summary>
    /// Cleared in InitData and never set in this code.
    /// </summary>
    internal bool hasFood;

	BR_GameManager gameManager;
	Vector2 startBoat;
	Vector2 endBoat;
    public GameObject foodToActivate;
    float firstCheckPoint;
	/// <summary>
	/// Shuffled on each InitData; its first element picks which way the boat starts tilted.
	/// </summary>
	int[] draw = {0, 1};
    BR_Food shelToRemoveCount;

	void Start()
	{

	}

	void Update () 
	{
		if (IslandsManager.Instance.currentGameObject.isRunning)
		{
			// Nulling the reference makes RemoveFromCount run once per trip.
			if (transform.position.x >= firstCheckPoint && shelToRemoveCount != null)
            {
				shelToRemoveCount.RemoveFromCount();
				shelToRemoveCount = null;
            }


            // Resumes the animation that was frozen while the game was not running.
            if (anim.speed == 0)
            {
				anim.speed = 0.4f;
            }
		}
		else
		{
			anim.speed = 0;

			// With no lives left, the boat and its food are hidden.
			if (gameManager.lifes <= 0)
            {
                if (foodToActivate != null)
                {
                    foodToActivate.SetActive(false);
                }

                gameObject.SetActive(false);
            }
		}
	}

    internal void InitData()
    {
        hasFood = false;
		gameManager = GameObject.Find("game").GetComponent<BR_GameManager>();
		startBoat = GameObject.Find("startBoat").transform.position;
		endBoat = GameObject.Find("endBoat").transform.position;
		firstCheckPoint = GameObject.Find("checkPointBoat").transform.position.x;
        foodToActivate = null;
        shelToRemoveCount = null;
        
		foreach (GameObject item in food)
		{
			// Children whose name contains "boat" stay visible; all others are hidden, so only the
			// chosen food shows.
			if (!item.name.Contains("boat"))
            {
				item.SetActive(false);
            }
		}

		if (gameManager.foodToSpawn.Count > 0)
		{
            foodToActivate = food[gameManager.foodToSpawn[0]];
            foodToActivate.SetActive(true);

			gameManager.boatFood.Add(foodToActivate);

			foreach (Transform item in gameManager.shelfs.transform)
            {
                // If several shelves match, the last one checked is used.
                if (item.GetChild(0).GetComponent<BR_Food>().foodId == gameManager.foodToSpawn[0])
                {
                    shelToRemoveCount = item.GetChild(0).GetComponent<BR_Food>();
                }
            }

			// Removes the first occurrence of that value, which is the entry at index 0.
			gameManager.foodToSpawn.Remove(gameManager.foodToSpawn[0]);
		}

        transform.position = startBoat;

        draw.Shuffle();
        // The boat starts at -5 degrees and rocks to +5 over 3 s, back and forth forever. The
        // tween is registered so the minigame can stop it.
        if (draw[0] == 0)
        {
            transform.rotation = Quaternion.Euler(new Vector3(0, 0, -5));
            IslandsManager.Instance.currentGameObject.RegisterManagedItem(
            transform.DORotate(new Vector3(0, 0, 5), 3).SetLoops(-1, LoopType.Yoyo), 
            ManagedItemBehaviour.Stop);
        }
        else
        {
            transform.rotation = Quaternion.Euler(new Vector3(0, 0, 5));
            IslandsManager.Instance.currentGameObject.RegisterManagedItem(
            transform.DORotate(new Vector3(0, 0, -5), 3).SetLoops(-1, LoopType.Yoyo), 
            ManagedItemBehaviour.Stop);
        }
        
        // Linear drift to the end marker's x over timeToMoveBoat seconds.
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(
        transform.DOMoveX(endBoat.x, gameManager.timeToMoveBoat).SetEase(Ease.Linear), 
        ManagedItemBehaviour.Stop);
    }

	void OnBecameInvisible() 
	{
		if (gameManager.boatFood.Count > 0)
        {
			gameManager.boatFood.Remove(foodToActivate);
        }    

        if (foodToActivate != null)
        {
            if (foodToActivate.activeSelf)
            {
                // Food still showing means it was not collected, so the bar falls by 0.05 over 0.5
                // s and the angry icon pulses to scale 1 and back.
                gameManager.bar.DOFillAmount(gameManager.bar.fillAmount - 0.05f, 0.5f);
				gameManager.angry.transform.DOScale(Vector3.one * 1, 0.25f).SetLoops(2, LoopType.Yoyo);
            }

            foodToActivate.SetActive(false);
        } 

		// Kills this boat's tweens before it is deactivated.
		transform.DOKill();
		gameObject.SetActive(false);

        // The boat is removed from the manager's list only while the game is running.
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            gameManager.boats.Remove(gameObject);
        }
	}
}
