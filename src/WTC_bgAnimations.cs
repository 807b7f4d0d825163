/*
 * Plays background lava drips. While the minigame runs, one random drop prefab at a time is
 * spawned at a fixed spot with its own clip and pitch, destroyed after a short lifetime, and
 * followed by a random pause.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class WTC_bgAnimations : MonoBehaviour
{
    //Audio
    public AudioSource lavaSound;
    public AudioClip lava1;
    public AudioClip lava2;
    public AudioClip lava3;

    public GameObject[] drops;

    bool isAnim;

    void Start()
    {
        //register in the managed items
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(lavaSound, Minigame.ManagedItemBehaviour.Stop);
    }

    void Update()
    {
        if (IslandsManager.Instance.currentGame.isRunning)
        {
            int randDrop = Random.Range(0, drops.Length);
            // Integer Random.Range excludes its upper bound, so randTime is 5 to 9.
            int randTime = Random.Range(5, 10);
            if (!isAnim)
            {
                GameObject thisDrop = Instantiate(drops[randDrop]);
                thisDrop.transform.SetParent(transform);
                thisDrop.transform.localScale = new Vector3(1, 1, 1);
                if (randDrop == 0)
                {
                    thisDrop.transform.localPosition = new Vector3(435, 216, 0);
                    lavaSound.pitch = 0.5f;
                    lavaSound.clip = lava1;
                    lavaSound.Play();
                    Destroy(thisDrop, 1.5f);
                }
                else
                if (randDrop == 1)
                {
                    thisDrop.transform.localPosition = new Vector3(-618, 251, 0);
                    lavaSound.pitch = 1.5f;
                    lavaSound.clip = lava2;
                    lavaSound.Play();
                    Destroy(thisDrop, 1f);
                }
                else
                if (randDrop == 2)
                {
                    thisDrop.transform.localPosition = new Vector3(-526, 35, 0);
                    lavaSound.pitch = 1;
                    lavaSound.clip = lava3;
                    lavaSound.Play();
                    Destroy(thisDrop, 0.75f);
                }

                // ChangeAnimState sets isAnim before its first yield, so no second drop spawns on
                // the next frame.
                StartCoroutine(ChangeAnimState(randTime));
            }
        }
    }

    public IEnumerator ChangeAnimState(int randTime)
    {
        isAnim = true;
        // randTime/2 is integer division, so the pause is 2, 3 or 4 s; for example, 5 gives 2 and
        // 9 gives 4.
        yield return new WaitForSeconds(randTime/2);
        isAnim = false;
    }
}
