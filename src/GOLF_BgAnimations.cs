/*
 * Spawns short-lived bubble and drip effects at level-specific background positions while the game
 * runs. Each Update picks a random spot for the current level. If that effect's cooldown flag is
 * clear, it instantiates the prefab as a child at that local position and destroys it after 0.7 s
 * for a bubble or 1 s for a drop. It then starts a coroutine that blocks the next spawn for 3 to 5
 * seconds. Level 5 gets neither effect, and level 4 gets only bubbles.
 */
using UnityEngine;
using System.Collections;

public class GOLF_BgAnimations : MonoBehaviour
{

	public GOLF_GameControll game;
	public GameObject bubble;
	public GameObject[] drops;
	
	private bool isBubble;
	private bool isDrop;

	void Start()
	{
		
	}

	void Update()
	{
		if(IslandsManager.Instance.currentGame.isRunning)
		{
			CreateAnimationBubble();
			CreateAnimationDrop();
		}
	}

	private void CreateAnimationBubble()
	{
		// A position is drawn every frame even while the cooldown blocks spawning; it is used only
		// on the frame the flag is clear.
		int plane = 0;
		int randX = 0;
		int randY = 0;
		// Integer Random.Range excludes its upper bound, so the cooldown is 3, 4 or 5 seconds.
		int randTime = Random.Range(3, 6);

		if(game.currentLevel == 1)
		{
			// Range(0, 2) yields 0 or 1, choosing one of two spawn areas.
			plane = Random.Range(0, 2);

			if(plane == 0)
			{
				randX = Random.Range(-660, -600);
				randY = Random.Range(-503, -435);
			}
			else
			{
				randX = Random.Range(569, 666);
				randY = Random.Range(-363, -265);
			}
		}
		else if(game.currentLevel == 2)
		{
			randX = Random.Range(-253, -63);
			randY = Random.Range(-338, -312);
		}
		else if(game.currentLevel == 3)
		{
			plane = Random.Range(0, 2);

			if(plane == 0)
			{
				randX = Random.Range(735, 844);
				randY = Random.Range(-73, -20);
			}
			else
			{
				randX = Random.Range(-85, -16);
				randY = Random.Range(-504, -475);
			}
		}
		else if(game.currentLevel == 4)
		{
			// Level 4 chooses among three spots, two of them fixed points.
			plane = Random.Range(0, 3);

			if(plane == 0)
			{
				randX = 880;
				randY = 247;
			}
			else if(plane == 1)
			{
				randX = 759;
				randY = Random.Range(230, 249);
			}
			else
			{
				randX = 810;
				randY = 255;
			}
		}
		else if(game.currentLevel == 6)
		{
			plane = Random.Range(0, 3);

			if(plane == 0)
			{
				randX = Random.Range(214, 467);
				randY = Random.Range(-167, -155);
			}
			else if(plane == 1)
			{
				randX = Random.Range(1019, 1285);
				randY = Random.Range(22, 38);
			}
			else if(plane == 2)
			{
				randX = Random.Range(2460, 2644);
				randY = Random.Range(-273, -233);
			}
		}
		else if(game.currentLevel == 7)
		{
			plane = Random.Range(0, 3);

			if(plane == 0)
			{
				randX = Random.Range(2121, 2254);
				randY = Random.Range(-477, -450);
			}
			else if(plane == 1)
			{
				randX = Random.Range(1774, 2110);
				randY = 276;
			}
			else if(plane == 2)
			{
				randX = Random.Range(476, 860);
				randY = Random.Range(229, 290);
			}
		}
		else if(game.currentLevel == 8)
		{
			plane = Random.Range(0, 3);

			if(plane == 0)
			{
				randX = Random.Range(171, 220);
				randY = Random.Range(-926, -919);
			}
			else if(plane == 1)
			{
				randX = Random.Range(-295, -173);
				randY = Random.Range(-887, -826);
			}
			else if(plane == 2)
			{
				randX = Random.Range(110, 223);
				randY = 176;
			}
		}

		// Levels with no branch above, such as 9, leave randX and randY at 0, so their bubble
		// appears at this object's origin.
		if(!isBubble && game.currentLevel != 5)
		{
			GameObject newBubble = Instantiate(bubble);
			newBubble.transform.SetParent(transform);
			newBubble.transform.localPosition = new Vector3(randX, randY);
			Destroy(newBubble, 0.7f);

			StartCoroutine(ChangeBubbleState(randTime));
		}
	}

	private void CreateAnimationDrop()
	{
		// plane is drawn for every level and both picks the spot and indexes drops, so drops needs
		// at least two entries.
		int plane = Random.Range(0, 2);
		int randTime = Random.Range(3, 6);
		int randX = 0;
		int randY = 0;
		int rand = 0;

		if(game.currentLevel == 1)
		{
			if(plane == 0)
			{
				randX = 635;
				randY = -705;
			}
			else if(plane == 1)
			{
				randX = 537;
				randY = -535;
			}
		}
		else if(game.currentLevel == 2)
		{
			if(plane == 0)
			{
				randX = -105;
				randY = -691;
			}
			else if(plane == 1)
			{
				randX = -295;
				randY = -545;
			}
		}
		else if(game.currentLevel == 3)
		{
			if(plane == 0)
			{
				randX = 819;
				randY = -419;
			}
			else if(plane == 1)
			{
				randX = 742;
				randY = -263;
			}
		}
		else if(game.currentLevel == 6)
		{
			// On level 6, rand picks one of three spot pairs, and plane then picks the spot within
			// the pair along with the prefab.
			rand = Random.Range(0, 3);

			if(rand == 0)
			{
				if(plane == 0)
				{
					randX = 1462;
					randY = -494;
				}
				else if(plane == 1)
				{
					randX = 615;
					randY = -525;
				}
			}
			else if(rand == 1)
			{
				if(plane == 0)
				{
					randX = 2649;
					randY = -664;
				}
				else if(plane == 1)
				{
					randX = 2350;
					randY = -542;
				}
			}
			else if(rand == 2)
			{
				if(plane == 0)
				{
					randX = 269;
					randY = -535;
				}
				else if(plane == 1)
				{
					randX = -145;
					randY = -520;
				}
			}
		}
		else if(game.currentLevel == 7)
		{
			if(plane == 0)
			{
				randX = 1333;
				randY = -550;
			}
			else if(plane == 1)
			{
				randX = 1296;
				randY = -425;
			}
		}
		else if(game.currentLevel == 8)
		{
			// On level 8, rand picks one of two spot pairs in the same way.
			rand = Random.Range(0, 2);
			
			if(rand == 0)
			{
				if(plane == 0)
				{
					randX = 209;
					randY = -1267;
				}
				else if(plane == 1)
				{
					randX = -168;
					randY = -1088;
				}
			}
			else if(rand == 1)
			{
				if(plane == 0)
				{
					randX = -275;
					randY = -1237;
				}
				else if(plane == 1)
				{
					randX = 253;
					randY = -1100;
				}
			}
		}

		// Drops are skipped on levels 4 and 5; other unlisted levels spawn at the origin.
		if(!isDrop && game.currentLevel != 5 && game.currentLevel != 4)
		{
			GameObject newDrop = Instantiate(drops[plane]);
			newDrop.transform.SetParent(transform);
			newDrop.transform.localPosition = new Vector3(randX, randY);
			Destroy(newDrop, 1f);

			StartCoroutine(ChangeDropState(randTime));
		}
	}

	public IEnumerator ChangeBubbleState(int randTime)
	{
		// The flag is set before the wait, so the spawn check sees it on the very next frame.
		isBubble = true;
		
		yield return new WaitForSeconds(randTime);
		
		isBubble = false;
	}

	public IEnumerator ChangeDropState(int randTime)
	{
		isDrop = true;
		
		yield return new WaitForSeconds(randTime);
		
		isDrop = false;
	}
}
