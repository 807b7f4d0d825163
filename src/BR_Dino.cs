/*
 * Drives one dinosaur through a single visit. InitData resets its state and timers, and
 * SetPosition raises it from the end line to its start height. Update then sets sorting layers and
 * a random food wish, counts down the patience timer, and drains the game manager's bar once the
 * cloud has reddened. A click goes through EatFromBoat, which arms the BR_Eat head, and the head's
 * happy value decides whether the timeout path runs. Once the dino has risen, it sinks back near
 * endPosY, withdraws its food wish and deactivates itself.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class BR_Dino : MonoBehaviour
{
    public GameObject cloud;
    public List<GameObject> foodToEat;
    internal List<GameObject> childsOfGameobject = new List<GameObject>();
    public GameObject head;
    public List<GameObject> neck;
    public List<AudioClip> audioSources;
    public Animator animator;
    public AudioSource audioSource;
    BR_Eat headEating;
    internal BR_GameManager gameManager;
    /// <summary>
    /// Index into gameManager.positionsFlags; OnDisable writes 0 there to free the slot.
    /// </summary>
    internal int posFlag;
    internal bool click;
    internal bool returnDino;
    /// <summary>
    /// Food picked by Update once the dino has risen; BR_Eat compares it by name with what the head
    /// grabs.
    /// </summary>
    internal GameObject foodChoosen;
    /// <summary>
    /// Base sorting order for the body; head parts use idLayer + 1 and the cloud idLayer + 2, e.g.
    /// idLayer 5 gives 5, 6 and 7.
    /// </summary>
    internal int idLayer;
    internal int randomizerId;
    SpriteRenderer cloudSpriteRenderer;
    float startPosY, endPosY;
    string namePos;
    /// <summary>
    /// -10 marks that no paused animator speed is stored; any other value is restored on the next
    /// running frame.
    /// </summary>
    float lastSpeed = -10;
    public float timeToBack = 10.0f;
    /// <summary>
    /// Set once the dino has risen near startPosY; gates layer setup, the food wish and removal at
    /// the bottom.
    /// </summary>
    internal bool setLayers;
    internal bool back;
    /// <summary>
    /// Keeps the timeout departure in Update from running more than once per visit.
    /// </summary>
    private bool animState;

    void Start()
    {

    }

    void Update()
    {
        // Everything below advances only while the current game runs; the else branch freezes the
        // animator and keeps its speed.
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            if (!back)
            {
                if (timeToBack >= 0)
                {
                    timeToBack -= Time.deltaTime;
                    if (timeToBack <= 6 && cloudSpriteRenderer.color == Color.white)
                    {
                        IslandsManager.Instance.currentGameObject.RegisterManagedItem(cloud.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), .5f).SetLoops(-1, LoopType.Yoyo));
                    }
                }
                else if (timeToBack < 0 && headEating.happy == 0)
                {
                    back = true;
                    click = true;
                    timeToBack = 0;
                }
            }
            if (back)
            {
                AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
                // Runs only once the animator is back in idle, and animState stops it from
                // repeating on later frames.
                if (stateInfo.IsName("idle") && !animState)
                {
                    animator.speed = 0;
                    back = true;
                    click = true;
                    timeToBack = 0;
                    cloud.transform.DOKill();
                    cloud.SetActive(false);
                    foreach (GameObject objectChild in childsOfGameobject)
                    {
                        if (objectChild.GetComponent<SpriteRenderer>())
                            objectChild.GetComponent<SpriteRenderer>().sortingLayerName = "Default";
                    }

                    // Sink tween to endPosY; the bottom check below removes the dino when it
                    // arrives.
                    IslandsManager.Instance.currentGameObject.RegisterManagedItem(transform.DOMoveY(endPosY, .75f));
                    gameManager.RemoveLifes(timeToBack);
                    gameManager.angry.transform.DOScale(Vector3.one * 1f, .25f).SetLoops(2, LoopType.Yoyo);
                    audioSource.PlayOneShot(audioSources[0]);
                    animState = true;
                }
            }

            // Bottom counts as reached within half the collider height of endPosY, e.g. endPosY -5
            // and height 4 give y <= -3. setLayers prevents removal before the dino has risen,
            // since SetPosition starts it at endPosY.
            if (transform.position.y <= endPosY + GetComponent<BoxCollider2D>().bounds.size.y / 2f)
            {
                if (setLayers)
                {
                    RemoveWhatYouShould();
                }
            }

            if (!setLayers)
            {
                // Layer setup fires once the rising dino is within 10 units of startPosY, e.g.
                // startPosY 2 triggers at y >= -8.
                if (this.transform.position.y >= startPosY - 10.0f)
                {
                    setLayers = true;
                    foreach (GameObject objectChild in childsOfGameobject)
                    {
                        if (objectChild.GetComponent<SpriteRenderer>())
                        {
                            // Head, jaw, eye and the first two neck pieces go to Foreground; neck
                            // needs at least two entries.
                            if (objectChild.name.Contains("head") || objectChild.name.Contains("jaw") || objectChild.name.Contains("eye")
                                || objectChild == neck[0] || objectChild == neck[1])
                                objectChild.GetComponent<SpriteRenderer>().sortingLayerName = "Foreground";
                            else objectChild.GetComponent<SpriteRenderer>().sortingLayerName = "Default";

                            if (objectChild.name.Contains("head"))
                                objectChild.GetComponent<SpriteRenderer>().sortingOrder = idLayer + 1;
                            else objectChild.GetComponent<SpriteRenderer>().sortingOrder = idLayer;
                        }
                    }
                    cloudSpriteRenderer.sortingOrder = idLayer + 2;
                    foreach (Transform objectTransform in cloud.transform)
                    {
                        if (objectTransform.gameObject.GetComponent<SpriteRenderer>())
                            objectTransform.GetComponent<SpriteRenderer>().sortingOrder = idLayer + 2;
                    }

                    // Shuffling makes the pick random within the kind: dino01 and dino02 take the
                    // first vege, dino03 and dino04 the first meat, any other dino the first fish.
                    // With no match, foodChoosen keeps its earlier value.
                    foodToEat.Shuffle();
                    foreach (GameObject go in foodToEat)
                    {
                        if (this.name.Contains("dino01") || this.name.Contains("dino02"))
                        {
                            if (go.name.Contains("vege")) { foodChoosen = go; break; }
                            continue;
                        }
                        if (this.name.Contains("dino03") || this.name.Contains("dino04"))
                        {
                            if (go.name.Contains("meat")) { foodChoosen = go; break; }
                            continue;
                        }
                        else if (go.name.Contains("fish")) { foodChoosen = go; break; }
                    }
                    gameManager.choosenFood.Add(foodChoosen);
                    // On the UI layer the cloud sits one above the head and the food two above, so
                    // the food draws over the cloud.
                    cloudSpriteRenderer.sortingOrder = head.GetComponent<SpriteRenderer>().sortingOrder + 1;
                    cloudSpriteRenderer.sortingLayerName = "UI";

                    foodChoosen.GetComponent<SpriteRenderer>().sortingLayerName = "UI";
                    foodChoosen.GetComponent<SpriteRenderer>().sortingOrder = head.GetComponent<SpriteRenderer>().sortingOrder + 2;
                    cloud.SetActive(true);
                    foodChoosen.SetActive(true);
                }
            }

            // Hides the wish cloud as soon as the head has a result.
            if (head.GetComponent<BR_Eat>().happy != 0 && cloud.activeSelf)
                cloud.SetActive(false);

            // Restores the speed saved while paused, then resets the marker so it restores only
            // once.
            if (lastSpeed != -10)
            {
                animator.speed = lastSpeed;
                lastSpeed = -10;
            }

            // Drain starts once the cloud's blue channel, tweened from 1 toward .7 by InitData,
            // falls below .9; it drains a fixed amount per frame, more once at least one star is
            // earned.
            if (cloudSpriteRenderer.color.b < .9f)
            {
                if (IslandsManager.Instance.currentGameObject.GetStars() < 1)
                    gameManager.bar.fillAmount -= .00025f + 0;
                else gameManager.bar.fillAmount -= .00031f + 0;
            }
        }
        else
        {
            // Saves the speed only on the first paused frame, so later frames do not store the 0
            // set here.
            if (lastSpeed == -10)
            {
                lastSpeed = animator.speed;
                animator.speed = 0;
            }

            if (gameManager.lifes <= 0)
                this.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Resets the dino for a new visit. The object name must be at least six characters and start
    /// with its marker suffix, e.g. "dino03_a" looks up "startYdino03".
    /// </summary>
    internal void InitData()
    {
        gameManager = GameObject.Find("game").GetComponent<BR_GameManager>();
        namePos = "startY" + this.gameObject.name.Substring(0, 6);

        // A stored speed of .1 makes the first running Update set the animator to .1.
        lastSpeed = .1f;
        headEating = head.GetComponent<BR_Eat>();
        startPosY = GameObject.Find(namePos).transform.position.y;
        endPosY = GameObject.Find("endYPos").transform.position.y;
        cloudSpriteRenderer = cloud.GetComponent<SpriteRenderer>();

        click = false;
        setLayers = false;
        animState = false;
        head.GetComponent<BR_Eat>().InitData();
        cloud.SetActive(false);
        // E.g. timeToBackDino 10 gives 9.5 for a dino04, then 10.5 if it stands right of the
        // camera.
        timeToBack = gameManager.timeToBackDino;
        if (name.Contains("dino04")) timeToBack -= .5f;
        if (transform.position.x > Camera.main.transform.position.x) timeToBack++;
        back = false;
        returnDino = false;
        // Kills tweens left from a previous visit before the cloud colour and scale restart.
        transform.DOKill();
        cloud.GetComponent<SpriteRenderer>().DOKill();
        cloud.GetComponent<SpriteRenderer>().color = Color.white;
        cloud.transform.DOKill();
        cloud.transform.localScale = Vector3.one;
        animator.enabled = true;
        animator.speed = .1f;
        animator.Play("idle");
        animator.SetFloat("Blend", 0);
        // Cloud reddens over timeToBack - 2 seconds, e.g. 8 s for a timer of 10; Update reads this
        // colour for the bar drain.
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(cloudSpriteRenderer.DOColor(new Color(1f, .7f, .7f, 1), timeToBack - 2.0f));

        // Cleared first because GetAllChilds only appends.
        if (childsOfGameobject.Count > 0)
            childsOfGameobject.Clear();
        GetAllChilds(this.gameObject);
        foreach (GameObject objectChild in childsOfGameobject)
        {
            if (objectChild.GetComponent<SpriteRenderer>())
            {
                objectChild.GetComponent<SpriteRenderer>().sortingLayerName = "Default";
                objectChild.transform.position = new Vector3(objectChild.transform.position.x, objectChild.transform.position.y,0);
                if (objectChild.name.Contains("head"))
                    objectChild.GetComponent<SpriteRenderer>().sortingOrder = idLayer + 1;
                else objectChild.GetComponent<SpriteRenderer>().sortingOrder = idLayer;
            }
        }

    }

    /// <summary>
    /// Places the dino at endPosY and raises it to its start height in .35 s, so InitData must have
    /// set endPosY. startPosY 0 is taken as not yet looked up. The idLayer field is not changed
    /// here.
    /// </summary>
    internal void SetPosition(float posX, int idLayer)
    {
        if (startPosY == 0)
        {
            namePos = "startY" + this.gameObject.name.Substring(0, 6);
            startPosY = GameObject.Find(namePos).transform.position.y;
        }
        this.transform.position = new Vector3(posX, endPosY, 0);
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(transform.DOMoveY(startPosY, .35f));
        audioSource.PlayOneShot(audioSources[0]);
    }

    /// <summary>
    /// Depth-first walk that appends each descendant to childsOfGameobject after its own
    /// descendants; anything named cloud, or whose parent is, is skipped with its subtree. The
    /// field holds the results, not the returned list.
    /// </summary>
    List<GameObject> GetAllChilds(GameObject transformForSearch)
    {
        List<GameObject> retVal = new List<GameObject>();

        foreach (Transform objectTransform in transformForSearch.transform)
        {
            if (objectTransform.name.Contains("cloud") || objectTransform.parent.name.Contains("cloud"))
            { }
            else
            {
                GetAllChilds(objectTransform.gameObject);
                childsOfGameobject.Add(objectTransform.gameObject);
            }
        }
        return retVal;
    }

    /// <summary>
    /// Click handler: acts only while idle, risen and not leaving. It starts the eat animation,
    /// hides the cloud and arms the head's per-frame food check.
    /// </summary>
    internal void EatFromBoat()
    {
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("idle") && setLayers && !back)
        {
            animator.speed = .45f;
            animator.Play("eat");
            click = true;
            cloud.SetActive(false);
            CheckHeadEating();
        }
    }

    /// <summary>
    /// gameManager is null until InitData runs. If the dino is still listed, frees its position
    /// slot and drops the entry.
    /// </summary>
    void OnDisable()
    {
        if (gameManager)
        {
            if (gameManager.dinos.Contains(this.gameObject))
            {
                click = false;
                back = false;
                gameManager.positionsFlags[posFlag] = 0;
                gameManager.dinos.Remove(this.gameObject);
            }
        }
    }

    /// <summary>
    /// Withdraws and hides the wished food, then removes and deactivates the dino.
    /// </summary>
    void RemoveWhatYouShould()
    {
        if (foodChoosen != null)
        {
            gameManager.choosenFood.Remove(foodChoosen);
            foodChoosen.SetActive(false);
        }
        gameManager.dinos.Remove(this.gameObject);
        this.gameObject.SetActive(false);
    }

    internal void SetRandomizerId(int id)
    {
        randomizerId = id;
    }

    internal void CheckHeadEating()
    {
        headEating.SetEatingCheck(true);
    }

    internal void UncheckHeadEating()
    {
        headEating.SetEatingCheck(false);
    }

    /// <summary>
    /// Runs the head's food search once, right away.
    /// </summary>
    internal void Omnomnomnom()
    {
        headEating.Omnomnom();
    }
}
