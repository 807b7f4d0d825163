/*
 * Loops a piece of scenery during a started game. Once the item rises above the top of the view by
 * its own height, it jumps back below the bottom edge by a random whole multiple of that height,
 * and the range depends on id. Start caches the manager from the object named "game", the sprite
 * height and the starting position. SetOriginPos and RestartData save and restore that position.
 * Only y changes; x is kept.
 */
using UnityEngine;

public class JP_Stuff : MonoBehaviour 
{
	public int id;
	private Vector2 orgPos;
	private JP_GameManager gameManager;

	private float height, startPosY;

	private bool setOrg;

	void Start () 
	{
		// Needs a scene object named "game" that carries a JP_GameManager.
		gameManager = GameObject.Find("game").GetComponent<JP_GameManager>();
		height = GetComponent<SpriteRenderer>().bounds.size.y;
		startPosY = GameObject.Find("start").transform.position.y;
		setOrg = false;
		// The start position taken here is what RestartData returns to, unless SetOriginPos
		// replaces it.
		orgPos = transform.position;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// The item must clear the top edge (camera y + orthographicSize) by one full height before
		// it is moved.
		if (transform.position.y > Camera.main.transform.position.y + Camera.main.orthographicSize + height)
		{
			if (gameManager.start)
			{
				ChangePosition();
			}
		}
	}
	internal void RestartData()
	{
		transform.position = orgPos;
	}
	internal void SetOriginPos()
	{
		orgPos = transform.position;
	}
	/// <summary>
	/// Integer Random.Range excludes its maximum, so for id 0 Range(2, 5) yields 2, 3 or 4. With
	/// camera y 0, size 5, height 2 and a roll of 3, the new y is -5 - 6 = -11. Ids outside 0 to 10
	/// are left where they are.
	/// </summary>
	void ChangePosition()
	{
		if (id == 0)
		{
			transform.position = new Vector2(transform.position.x,
				Camera.main.transform.position.y - Camera.main.orthographicSize - height * Random.Range(2, 5));
		}
		else if (id == 1)
		{
			transform.position = new Vector2(transform.position.x,
				Camera.main.transform.position.y - Camera.main.orthographicSize - height * Random.Range(3, 6));
		}
		else if(id == 2)
		{
			transform.position = new Vector2(transform.position.x,
				Camera.main.transform.position.y - Camera.main.orthographicSize - height * Random.Range(4, 7));
		}
		else if (id == 3)
		{
			transform.position = new Vector2(transform.position.x,
				Camera.main.transform.position.y - Camera.main.orthographicSize - height * Random.Range(5, 8));
		}
		else if (id == 4)
		{
			transform.position = new Vector2(transform.position.x,
				Camera.main.transform.position.y - Camera.main.orthographicSize - height * Random.Range(3, 6));
		}
		else if (id == 5)
		{
			// Id 5 goes the farthest below, 10 to 15 heights, so it comes back the least often.
			transform.position = new Vector2(transform.position.x,
				Camera.main.transform.position.y - Camera.main.orthographicSize - height * Random.Range(10, 16));
		}
		else if (id == 6)
		{
			transform.position = new Vector2(transform.position.x,
				Camera.main.transform.position.y - Camera.main.orthographicSize - height * Random.Range(3, 6));
		}
		else if (id == 7)
		{
			transform.position = new Vector2(transform.position.x,
				Camera.main.transform.position.y - Camera.main.orthographicSize - height * Random.Range(2, 6));
		}
		else if (id == 8)
		{
			transform.position = new Vector2(transform.position.x,
				Camera.main.transform.position.y - Camera.main.orthographicSize - height * Random.Range(4, 7));
		}
		else if (id == 9)
		{
			transform.position = new Vector2(transform.position.x,
				Camera.main.transform.position.y - Camera.main.orthographicSize - height * Random.Range(4, 7));
		}
		else if (id == 10)
		{
			transform.position = new Vector2(transform.position.x,
				Camera.main.transform.position.y - Camera.main.orthographicSize - height * Random.Range(4, 7));
		}
	}
}
