using UnityEngine;

/// <summary>
/// One object on the climb: a column or creature on a wall, a fish, a gold coin or a shield
/// (idBarrier 0 and 1 columns left and right, 2 gold, 3 shield, 4 and 5 purple creatures, 6 fish).
/// The octopus dies on the harmful ones (BC_Octopus); gold and the shield are picked up. Whatever
/// falls below the view goes back to its pool and leaves the manager's lists, so new ones come on
/// above.
/// </summary>
public class BC_Barrier : MonoBehaviour
{
	public int idBarrier;
	public int goldPoints = 50;

	internal bool isGold;

	private BC_GameManager gameManager;

	internal void InitData(bool gold)
	{
		gameManager = FindObjectOfType<BC_GameManager>();
		isGold = gold;
		GetComponent<Collider2D>().enabled = true;
	}

	void Update()
	{
		if (transform.position.y < Camera.main.transform.position.y - Camera.main.orthographicSize * 1.5f)
		{
			Remove();
		}
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		if (other.GetComponent<BC_Octopus>() == null)
			return;

		if (isGold)
		{
			IslandsManager.Instance.currentGameObject.ChangeScore(goldPoints);
			gameManager.pointsText.GetComponent<TextMesh>().text = "+" + goldPoints;
			gameManager.pointsText.transform.position = transform.position;
			gameManager.ShowText();
			gameManager.timerText = 1f;
			gameManager.collectAnim.transform.position = transform.position;
			gameManager.collectAnim.GetComponent<SpriteRenderer>().enabled = true;
			gameManager.collectAnim.Play("collect", 0, 0);
			gameManager.audioOcto.PlayOneShot(gameManager.clipGold);
		}
		else if (idBarrier == 3)
		{
			gameManager.octoScript.ShieldActivate();
		}
		Remove();
	}

	void Remove()
	{
		gameManager.barriersLeft.Remove(gameObject);
		gameManager.barriersRight.Remove(gameObject);
		gameManager.gold.Remove(gameObject);
		gameManager.shields.Remove(gameObject);
		gameManager.purpleCreaturesLeft.Remove(gameObject);
		gameManager.purpleCreaturesRight.Remove(gameObject);
		gameManager.fishes.Remove(gameObject);
		gameObject.SetActive(false);
	}
}
