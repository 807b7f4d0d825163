/*
 * Drives one meat pickup's animations from Update and freezes them while the game is not running.
 * After dead is set, DestroyMeat plays the destroy clip and waits 0.6 seconds. It then restores
 * the sprite and deactivates the object for reuse. Until dead is set, GlowMeat plays a short glow
 * at intervals.
 */
using UnityEngine;

public class ICY_Meat : MonoBehaviour
{
    public bool dead = false;
    public bool glowing = false;
    private float destroyTime = 0.6f;
    private float timeToGlow = 5;
    private float glowTime = 0.5f;

    private Sprite defaultSprite;

    // Use this for initialization
    void Start ()
    {
        defaultSprite = GetComponent<SpriteRenderer>().sprite;
	}

    void Update()
    {
        if(!IslandsManager.Instance.currentGameObject.isRunning)
        {
            return;
        }
        DestroyMeat();
        GlowMeat();
    }

    void DestroyMeat()
    {
        if (dead)
        {
            // destroyTime still equal to its starting 0.6 marks the first dead frame, so the clip
            // starts once; the reset below re-arms this check.
            if(destroyTime==0.6f)
            {
                GetComponent<Animator>().enabled = true;
                GetComponent<Animator>().Play("destroyMeat",0,0);
                destroyTime -= Time.deltaTime;
            }
            else if(destroyTime > 0)
            {
                destroyTime -= Time.deltaTime;
            }
            else
            {
                dead = false;
                destroyTime = 0.6f;
                GetComponent<Animator>().enabled = false;
                GetComponent<SpriteRenderer>().sprite = defaultSprite;
                gameObject.SetActive(false);
            }
        }
    }
    void GlowMeat()
    {
        if (!dead)
        {
            if (!glowing)
            {
                if(timeToGlow > 0)
                {
                    timeToGlow -= Time.deltaTime;
                }
                else
                {
                    glowing = true;
                    GetComponent<Animator>().enabled = true;
                    GetComponent<Animator>().Play("glowMeat", 0, 0);
                    // The int overload of Random.Range excludes its top value, so the next glow
                    // waits 3 to 7 whole seconds.
                    timeToGlow = Random.Range(3, 8);
                }
            }
            else if (glowing)
            {
                if(glowTime > 0)
                {
                    glowTime -= Time.deltaTime;
                }
                else
                {
                    glowing = false;
                    glowTime = 0.5f;
                    GetComponent<Animator>().enabled = false;
                    // The default sprite is put back by hand after the Animator is turned off.
                    GetComponent<SpriteRenderer>().sprite = defaultSprite;
                }
            }
        }
    }
}
