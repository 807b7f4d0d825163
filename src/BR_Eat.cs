/*
 * Handles the dino's head. While the parent's animator is in the eat state and the check is armed,
 * Omnomnom looks for boat food near the tongue, sets happy to 1 for the wished food or 2 for any
 * other, and shakes the boat. Update then reacts once to the happy or barf state, adjusting
 * timers, score and lives, and sends the dino down through ReturnDino; a bite that finds nothing
 * puts the dino back to waiting. InitData must run first, since it caches the animator, BR_Dino,
 * collider and orient point.
 */
using UnityEngine;
using DG.Tweening;

public class BR_Eat : MonoBehaviour
{
    public GameObject parent;

    Animator animator;
    BR_Dino dinoClass;

    internal bool notEat; //dino didn't eat correct food/didn't eat at all
    /// <summary>
    /// 0 no result yet, 1 wished food eaten, 2 wrong food; BR_Dino reads it to hide the cloud and
    /// skip its timeout.
    /// </summary>
    public int happy;

    float returnPosY;
    BoxCollider2D colliderTongue;
    bool checkEating;
    /// <summary>
    /// Set when food was grabbed above the eat line; Update removes it once the orient point drops
    /// below.
    /// </summary>
    bool waitToRemoveFood;
    public GameObject foodToEat;
    GameObject orientPoint;
    GameObject boatToShake;

    internal void InitData()
    {
        animator = parent.GetComponent<Animator>();
        dinoClass = parent.GetComponent<BR_Dino>();
        foodToEat = null;
        returnPosY = GameObject.Find("endYPos").transform.position.y;
        colliderTongue = GetComponent<BoxCollider2D>();
        // Requires a child named point, the tongue reference for the search and the eat line
        // check.
        orientPoint = transform.FindChild("point").gameObject;
        notEat = false;
        happy = 0;
        checkEating = false;
        waitToRemoveFood = false;
    }

    void Start()
    {

    }

    void Update()
    {
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("idle"))
            {
                // After a bite that found nothing, the dino waits again at a random slow speed,
                // with its cloud shown and clicks allowed.
                if (notEat && happy == 0 && parent.GetComponent<BR_Dino>().setLayers)
                {
                    notEat = false;
                    animator.speed = Random.Range(.1f, .3f);
                    dinoClass.cloud.SetActive(true);
                    dinoClass.click = false;
                    checkEating = false;
                }
            }
            else if (animator.GetCurrentAnimatorStateInfo(0).IsName("happy") && !dinoClass.returnDino)
            {
                // Runs once, since ReturnDino sets returnDino. Each happy bite lowers
                // timeToBackDino by .05 while it is at least 1; while timeToMoveBoat exceeds 1 it
                // drops .03, and both boat timings drop .0051 while timeForBoat exceeds .01.
                animator.speed = .5f;
                dinoClass.audioSource.PlayOneShot(dinoClass.audioSources[1]);

                //Decrease Timers
                if (dinoClass.gameManager.timeToBackDino >= 1)
                    dinoClass.gameManager.timeToBackDino -= .05f;
                if (dinoClass.gameManager.timeToMoveBoat > 1f)
                {
                    dinoClass.gameManager.timeToMoveBoat -= .03f;
                    if (dinoClass.gameManager.timeForBoat > .01f)
                    {
                        dinoClass.gameManager.timeForBoat -= .0051f;
                        dinoClass.gameManager.timeToCreateBoat -= .0051f;
                    }
                }

                // Adds .05 to the bar over half a second, only while it is below full.
                if (dinoClass.gameManager.bar.fillAmount < 1)
                    dinoClass.gameManager.bar.DOFillAmount(dinoClass.gameManager.bar.fillAmount + 0.05f, .5f);
                IslandsManager.Instance.currentGameObject.ChangeScore(75);
                dinoClass.gameManager.happy.transform.DOScale(Vector3.one * 1f, .25f).SetLoops(2, LoopType.Yoyo);

                // Past 650 points the game manager's maxDinosCount is raised to 3.
                if (dinoClass.gameManager.maxDinosCount < 3 && IslandsManager.Instance.currentGameObject.GetScore() > 650)
                    dinoClass.gameManager.maxDinosCount = 3;
                ReturnDino();
            }
            else if (animator.GetCurrentAnimatorStateInfo(0).IsName("barf") && !dinoClass.returnDino)
            {
                // Wrong-food branch, also once per visit: costs lives scaled by the dino's
                // remaining timeToBack and sends it down.
                animator.speed = .5f;
                animator.Play("barf");
                dinoClass.audioSource.PlayOneShot(dinoClass.audioSources[2]);
                dinoClass.gameManager.RemoveLifes(dinoClass.timeToBack);
                dinoClass.gameManager.angry.transform.DOScale(Vector3.one * 1f, .25f).SetLoops(2, LoopType.Yoyo);
                ReturnDino();
            }
            else if (animator.GetCurrentAnimatorStateInfo(0).IsName("eat") && checkEating)
            {
                // Repeats the search on each frame of the eat state until food is found, which
                // disarms the check.
                Omnomnom();
            }

            if (waitToRemoveFood)
            {
                if (orientPoint.transform.position.y < dinoClass.gameManager.eatLine.transform.position.y)
                {
                    RemoveFood();
                }
            }
        }
    }

    /// <summary>
    /// Searches only while nothing is grabbed. notEat is set first, so an empty bite leads to
    /// Update's reset once idle.
    /// </summary>
    internal void Omnomnom()
    {
        if (foodToEat == null)
        {
            notEat = true;
            foreach (GameObject food in dinoClass.gameManager.boatFood)
            {
                // Takes the first boat food whose x lies from 1.3 tongue widths left to 1/1.5
                // width right of the point; e.g. point x 0 and width 3 give -3.9 to 2.
                if (food.transform.position.x <= orientPoint.transform.position.x +
                    (colliderTongue.size.x / 1.5f))
                {
                    if (food.transform.position.x >= orientPoint.transform.position.x -
                        (colliderTongue.size.x * 1.3f))
                    {
                        foodToEat = food;
                        boatToShake = foodToEat.transform.parent.gameObject;
                        break;
                    }
                }
            }

            if (foodToEat != null)
            {
                checkEating = false;
                // Matched by name: the wished food's name must contain the grabbed one's, e.g.
                // "meat01" contains "meat".
                if (dinoClass.foodChoosen.name.Contains(foodToEat.name))
                {
                    happy = 1;
                    animator.SetFloat("Blend", .5f);
                    // Boat dips a tenth of its collider height in .1 s, returns in .2 s and
                    // wobbles; only the looping rotation is registered with the current game.
                    boatToShake.transform.DOMoveY(boatToShake.transform.position.y - (boatToShake.transform.GetComponent<BoxCollider2D>().bounds.size.y / 10f), .1f)
                        .SetEase(Ease.OutExpo);
                    boatToShake.transform.DOMoveY(boatToShake.transform.position.y, .2f).SetEase(Ease.InExpo).SetDelay(.1f);
                    boatToShake.transform.DORotate(new Vector3(0, 0, boatToShake.transform.rotation.z + 10), .15f).SetLoops(4, LoopType.Yoyo).SetEase(Ease.Linear);
                    IslandsManager.Instance.currentGameObject.RegisterManagedItem(boatToShake.transform.DORotate(new Vector3(0, 0, -5), 3f).SetLoops(-1, LoopType.Yoyo).SetDelay(.6f));
                    dinoClass.gameManager.waterParticles.transform.position = boatToShake.transform.position;
                    dinoClass.gameManager.waterParticles.Play();
                }
                else
                {
                    happy = 2;
                    animator.SetFloat("Blend", 1);
                    boatToShake.transform.DOMoveY(boatToShake.transform.position.y - (boatToShake.transform.GetComponent<BoxCollider2D>().bounds.size.y / 10f), .1f)
                        .SetEase(Ease.OutExpo);
                    boatToShake.transform.DOMoveY(boatToShake.transform.position.y, .2f).SetEase(Ease.InExpo).SetDelay(.1f);
                    boatToShake.transform.DORotate(new Vector3(0, 0, boatToShake.transform.rotation.z + 10), .15f).SetLoops(4, LoopType.Yoyo).SetEase(Ease.Linear);
                    IslandsManager.Instance.currentGameObject.RegisterManagedItem(boatToShake.transform.DORotate(new Vector3(0, 0, -5), 3f).SetLoops(-1, LoopType.Yoyo).SetDelay(.6f));
                    dinoClass.gameManager.waterParticles.transform.position = boatToShake.transform.position;
                    dinoClass.gameManager.waterParticles.Play();
                }

                // Removes at once if the point is at or below the eat line, otherwise Update
                // waits.
                if ((orientPoint.transform.position.y) <= dinoClass.gameManager.eatLine.transform.position.y)
                {
                    RemoveFood();
                }
                else waitToRemoveFood = true;
            }
        }
    }

    internal void SetEatingCheck(bool value)
    {
        checkEating = value;
    }

    /// <summary>
    /// Marks the dino as leaving so the happy and barf branches do not repeat, drops its sprites to
    /// Default and sinks it to endYPos, where BR_Dino.Update deactivates it.
    /// </summary>
    void ReturnDino()
    {
        dinoClass.returnDino = true;
        foreach (GameObject objectChild in dinoClass.childsOfGameobject)
        {
            if (objectChild.GetComponent<SpriteRenderer>())
                objectChild.GetComponent<SpriteRenderer>().sortingLayerName = "Default";
        }
        IslandsManager.Instance.currentGameObject.RegisterManagedItem(parent.transform.DOMoveY(returnPosY, 0.5f).SetEase(Ease.OutExpo));
        dinoClass.cloud.SetActive(false);
    }

    /// <summary>
    /// Plays the splash at the food, takes it out of boatFood and hides it; the wait flag clears
    /// even with no food.
    /// </summary>
    void RemoveFood()
    {
        if (foodToEat != null)
        {
            dinoClass.gameManager.mlask.gameObject.transform.position = foodToEat.transform.position;
            dinoClass.gameManager.mlask.Play();
            dinoClass.gameManager.mlaskAudio.Play();
            dinoClass.gameManager.boatFood.Remove(foodToEat);
            foodToEat.gameObject.SetActive(false);
        }
        waitToRemoveFood = false;
    }
}
