/*
 * While the current game is running, this spawns one randomly chosen bubble prefab at a time as a
 * child of this object and destroys it 0.7 seconds later. The isAnim flag, raised and lowered by
 * the ChangeAnimState coroutine, holds off the next spawn for one or two seconds.
 */
using UnityEngine;
using System.Collections;

public class BOU_bgAnimations : MonoBehaviour
{
    #region propierties

    public GameObject[] bubbles;

    /// <summary>
    /// Gate for spawning. It is true while a ChangeAnimState wait is in progress.
    /// </summary>
    bool isAnim = false;
    #endregion //propierties

    #region methods

    //Use this for initialization
    void Start ()
    {
	
	}
	
	//Update is called once per frame
	void Update ()
    {
	    if(IslandsManager.Instance.currentGame.isRunning)
        {
            // Integer Random.Range excludes its upper bound, so these give a prefab index, y from
            // -60 to 1, x from 169 to 303 and a time from 3 to 5. They are drawn every frame, even
            // when no bubble is spawned.
            int randBubble = Random.Range(0, bubbles.Length);
            int randYpos = Random.Range(-60, 2);
            int randXpos = Random.Range(169, 304);
            int randTime = Random.Range(3, 6);

            if(!isAnim)
            {
                GameObject bubble = Instantiate(bubbles[randBubble]);
                bubble.transform.SetParent(transform);

                if (randBubble == 0)
                {
                    randBubble = Random.Range(1, 2);
                    if (randBubble == 1)
                    {
                        bubble.transform.localPosition = new Vector3(208f, randYpos, 0f);
                    }
                    else
                    {
                        bubble.transform.localPosition = new Vector3(randXpos, -18f, 0f);
                    }
                    
                }
                else
                {
                    randBubble = Random.Range(0, 2);
                    if (randBubble == 0)
                    {
                        bubble.transform.localPosition = new Vector3(473f, -201f, 0f);
                    }
                    else if(randBubble == 1)
                    {
                        bubble.transform.localPosition = new Vector3(394f, -170f, 0f);
                    }
                    else
                    {
                        bubble.transform.localPosition = new Vector3(331f, -115f, 0f);
                    }
                }

                Destroy(bubble, 0.7f);

                // StartCoroutine runs the coroutine up to its first yield at once, so isAnim is
                // already true by the next frame.
                StartCoroutine(ChangeAnimState(randTime));
            }

        }
	}

    public IEnumerator ChangeAnimState(int randTime)
    {
        isAnim = true;
        // randTime / 2 is integer division, so a time of 3 waits 1 second and a time of 4 or 5
        // waits 2.
        yield return new WaitForSeconds(randTime / 2);
        isAnim = false;
    }
    #endregion //methods
}
