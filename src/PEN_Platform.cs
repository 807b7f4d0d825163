/*
 * Drives one pooled level piece, chosen by its name: a platform (left, center or right), a bonus
 * or a spike. InitStart runs on every enable after the first; it registers the piece in the shared
 * lists on PEN_GameManager and places it relative to the previous entry. Platform and spike setup
 * keep spawning followers until 13 platform groups or 20 spikes are counted. In Update, pieces far
 * left of the camera are removed and replaced, left platforms show a fading arrow, and an armed
 * countdown drops a whole group. Platforms sharing an id form one group: a left, its centers and a
 * right.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using Satsuma;

public class PEN_Platform : MonoBehaviour
{
    /// <summary>
    /// Found through the "game" object in InitStart; it owns the shared platform, spike and bonus
    /// lists and the pools pieces are spawned from.
    /// </summary>
    PEN_GameManager mainGame;
    /// <summary>
    /// Set by the first OnEnable so that enable skips InitStart.
    /// </summary>
    bool activate;
    /// <summary>
    /// Marks the final center platform of a group, so CreateNextPlatform spawns the right platform
    /// next.
    /// </summary>
    internal bool last;
    internal bool shake;
    /// <summary>
    /// Group id copied from mainGame.idPlatform; only a right platform advances that counter, so a
    /// whole group shares one value.
    /// </summary>
    internal int id;
    public Sprite spike1;
    public Sprite spike2;
    public Sprite spike3;
    internal GameObject arrow;
    internal GameObject cliff;
    internal GameObject hero;
    GameObject arrowParentPos;
    /// <summary>
    /// Height choices for a new left platform, read after a shuffle: 0 picks pointUp, 2 picks
    /// pointDown, 1 keeps the previous platform's height.
    /// </summary>
    int[] randomPosY = new int[] { 0, 1, 2 };
    /// <summary>
    /// Seconds left before group idPlatform falls; -1000 means idle, and StartCoPlatofrm arms it.
    /// </summary>
    float timeToFallAllPlatforms;
    int idPlatform;

    void Start()
    {
        
    }
	
    // Update is called once per frame
    void Update()
    {
        // Everything below runs only while the current game reports isRunning.
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            // Counts down while positive; at zero or below the group drops, and FallAllPlatfrom
            // resets the value to -1000 so it fires once.
            if (timeToFallAllPlatforms > -1000)
            {
                if (timeToFallAllPlatforms > 0)
                {
                    timeToFallAllPlatforms -= Time.deltaTime;
                }
                else
                {
                    FallAllPlatfrom(idPlatform);
                }
            }
            // orthographicSize * aspect is half the view width, so the cutoff lies 2.5 view widths
            // left of the camera; with size 5 and aspect 1.6 it is camera x minus 40.
            if (transform.position.x <= Camera.main.transform.position.x - (Camera.main.orthographicSize * Camera.main.aspect * 5))
            {
                if (name.Contains("platform"))
                {
                    // Only the right platform recycles its group; left and center members are
                    // removed together with it here.
                    if (name.Contains("right"))
                    {
                        // Loops over a copy because matching platforms are removed from
                        // mainGame.platforms inside the loop.
                        foreach (var item in mainGame.platforms.ToArray())
                        {
                            if (item.GetComponent<PEN_Platform>().id == id)
                            {
                                timeToFallAllPlatforms = -1000;
                                item.SetActive(false);
                                mainGame.platforms.Remove(item);
                                if (arrow != null)
                                {
                                    arrow.SetActive(false);
                                    arrow = null;
                                }
                            }
                        }
                        // One group fewer on display, then a new piece is appended after the
                        // newest listed platform.
                        mainGame.countDisplayPlatforms--;
                        CreateNextPlatform();
                    }
                }
                else if (name.Contains("bonus"))
                {
                    // A recycled bonus spawns its replacement before leaving the list.
                    mainGame.bonusPoints.Spawn();
                    mainGame.bonuses.Remove(gameObject);
                    gameObject.SetActive(false);
                }
                else
                {
                    // The count still includes this spike, so a replacement is spawned only while
                    // fewer than 20 are listed; the score picks the pool: below 750 spike01, below
                    // 2500 spike02, otherwise spike03.
                    if (mainGame.spikes.Count < 20)
                    {
                        if (IslandsManager.Instance.currentGameObject.GetScore() < 750)
                        {
                            mainGame.spike01.Spawn();
                        }
                        else if (IslandsManager.Instance.currentGameObject.GetScore() < 2500)
                        {
                            mainGame.spike02.Spawn();
                        }
                        else
                        {
                            mainGame.spike03.Spawn();
                        }
                    }
                    mainGame.spikes.Remove(gameObject);
                    gameObject.SetActive(false);
                }
            }
            // For left platforms the arrow is shown only while the camera is below the cliff's y
            // plus a sixth of its height, and the platform's x is within orthographicSize of the
            // camera x.
            if (name.Contains("left"))
            {
                if (Camera.main.transform.position.y < cliff.transform.position.y + cliff.GetComponent<SpriteRenderer>().bounds.size.y / 6)
                {
                    if (transform.position.x > Camera.main.transform.position.x - Camera.main.orthographicSize)
                    {
                        if (transform.position.x < Camera.main.transform.position.x + Camera.main.orthographicSize)
                        {
                            // A new arrow is anchored to a middle group member, set transparent
                            // after killing old tweens and faded in over 0.1 s; it is positioned
                            // from the next frame.
                            if (arrow == null)
                            {
                                arrow = mainGame.arrow.Spawn();
                                FindParentForArrow();
                                arrow.GetComponent<SpriteRenderer>().DOKill();
                                arrow.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
                                arrow.GetComponent<SpriteRenderer>().DOFade(1, 0.1f);
                            }
                            else
                            {
                                // Follows the anchor's x, two arrow heights below the top edge of
                                // the view.
                                arrow.transform.position = new Vector2(arrowParentPos.transform.position.x, Camera.main.transform.position.y + Camera.main.orthographicSize -
                                    arrow.GetComponent<SpriteRenderer>().bounds.size.y * 2);
                            }
                        }
                        else
                        {
                            // Out of range, an opaque arrow starts a 0.1 s fade-out and a
                            // half-faded one keeps following; only once alpha is exactly 0 is it
                            // deactivated and released.
                            if (arrow != null)
                            {
                                if (arrow.GetComponent<SpriteRenderer>().color.a == 0)
                                {
                                    arrow.SetActive(false);
                                    arrow = null;
                                }
                                else if (arrow.GetComponent<SpriteRenderer>().color.a == 1)
                                {
                                    arrow.GetComponent<SpriteRenderer>().DOFade(0, 0.1f);
                                    arrow.transform.position = new Vector2(arrowParentPos.transform.position.x, Camera.main.transform.position.y + Camera.main.orthographicSize -
                                        arrow.GetComponent<SpriteRenderer>().bounds.size.y * 2);
                                }
                                else
                                {
                                    arrow.transform.position = new Vector2(arrowParentPos.transform.position.x, Camera.main.transform.position.y + Camera.main.orthographicSize -
                                        arrow.GetComponent<SpriteRenderer>().bounds.size.y * 2);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Same fade-out and release steps, for a platform outside the horizontal
                        // range.
                        if (arrow != null)
                        {
                            if (arrow.GetComponent<SpriteRenderer>().color.a == 0)
                            {
                                arrow.SetActive(false);
                                arrow = null;
                            }
                            else if (arrow.GetComponent<SpriteRenderer>().color.a == 1)
                            {
                                arrow.GetComponent<SpriteRenderer>().DOFade(0, 0.1f);
                                arrow.transform.position = new Vector2(arrowParentPos.transform.position.x, Camera.main.transform.position.y + Camera.main.orthographicSize -
                                    arrow.GetComponent<SpriteRenderer>().bounds.size.y * 2);
                            }
                            else
                            {
                                arrow.transform.position = new Vector2(arrowParentPos.transform.position.x, Camera.main.transform.position.y + Camera.main.orthographicSize -
                                    arrow.GetComponent<SpriteRenderer>().bounds.size.y * 2);
                            }
                        }
                    }
                }
                else
                {
                    // Same fade-out and release steps, once the camera is at or above the cliff
                    // threshold.
                    if (arrow != null)
                    {
                        if (arrow.GetComponent<SpriteRenderer>().color.a == 0)
                        {
                            arrow.SetActive(false);
                            arrow = null;
                        }
                        else if (arrow.GetComponent<SpriteRenderer>().color.a == 1)
                        {
                            arrow.GetComponent<SpriteRenderer>().DOFade(0, 0.1f);
                            arrow.transform.position = new Vector2(arrowParentPos.transform.position.x, Camera.main.transform.position.y + Camera.main.orthographicSize -
                                arrow.GetComponent<SpriteRenderer>().bounds.size.y * 2);
                        }
                        else
                        {
                            arrow.transform.position = new Vector2(arrowParentPos.transform.position.x, Camera.main.transform.position.y + Camera.main.orthographicSize -
                                arrow.GetComponent<SpriteRenderer>().bounds.size.y * 2);
                        }
                    }
                }
            }
        }
        else
        {

        }
    }

    /// <summary>
    /// Resets a reused piece and sets it up by name; killing tweens first stops a bob or fall tween
    /// from its previous use.
    /// </summary>
    void InitStart()
    {
        transform.DOKill();
        mainGame = GameObject.Find("game").GetComponent<PEN_GameManager>();
        cliff = GameObject.Find("start_cliff");
        shake = false;
        last = false;
        GetComponent<Collider2D>().enabled = true;
        arrow = null;
        hero = GameObject.Find("hero");
        timeToFallAllPlatforms = -1000;
        // Positioned before being added, so SetPosition's last list entry is the previously placed
        // platform.
        if (name.Contains("platform"))
        {
            SetPosition();
            mainGame.platforms.Add(gameObject);
            id = mainGame.idPlatform;
            if (name.Contains("right"))
            {
                mainGame.countDisplayPlatforms++;
                mainGame.idPlatform += 1;
            }
            else if (name.Contains("center"))
            {
                mainGame.idCenterPlatform += 1;
                // With countCenterPlatform[0] equal to 3, the third center of the group gets last
                // = true.
                if (mainGame.idCenterPlatform == mainGame.countCenterPlatform[0])
                {
                    last = true;
                }
            }
            // The spawned follower runs this setup too and calls back here, so the chain continues
            // until 13 groups are counted.
            if (mainGame.countDisplayPlatforms < 13)
            {
                CreateNextPlatform();
            }
        }
        else if (name.Contains("bonus"))
        {
            mainGame.bonuses.Add(gameObject);
            // Appears 2.5 orthographic sizes right of the camera, at a random height between the
            // cliff's y and 1.5 sprite heights below it.
            transform.position = new Vector2(Camera.main.transform.position.x + Camera.main.orthographicSize * 2.5f, Random.Range(GameObject.Find("start_cliff").transform.position.y -
                GetComponent<SpriteRenderer>().bounds.size.y * 1.5f, GameObject.Find("start_cliff").transform.position.y));
        }
        else
        {
            mainGame.spikes.Add(gameObject);
            // The int Random.Range excludes its max, so ran is 1, 2 or 3, picking one of the three
            // spike sprites.
            int ran = Random.Range(1, 4);
            Sprite spr = null;
            if (ran == 1)
            {
                spr = spike1;
            }
            else if (ran == 2)
            {
                spr = spike2;
            }
            else
            {
                spr = spike3;
            }
            if (IslandsManager.Instance.currentGameObject.GetScore() < 750)
            {
                GetComponent<SpriteRenderer>().sprite = spr;
            }
            else if (IslandsManager.Instance.currentGameObject.GetScore() < 2500)
            {
                GetComponent<SpriteRenderer>().sprite = spr;
            }
            else
            {
                GetComponent<SpriteRenderer>().sprite = spr;
            }
            // Spikes are laid end to end: each starts at the previous spike's x plus its collider
            // width, at the startSpike height; the first starts at the camera x.
            if (mainGame.spikes.Count > 1)
            {
                transform.position = new Vector2(mainGame.spikes[mainGame.spikes.Count - 2].transform.position.x +
                    mainGame.spikes[mainGame.spikes.Count - 2].GetComponent<BoxCollider2D>().bounds.size.x, GameObject.Find("startSpike").transform.position.y);
            }
            else
            {
                transform.position = new Vector2(Camera.main.transform.position.x, GameObject.Find("startSpike").transform.position.y);
            }
            // Spawning the next spike from here chains setup until 20 spikes are listed.
            if (mainGame.spikes.Count < 20)
            {
                mainGame.spike01.Spawn();
            }
        }
    }

    void OnEnable()
    {
        if (!activate)
        {
            activate = true;
        }
        else
        {
            InitStart();
        }
    }

    /// <summary>
    /// Center and right pieces join the last listed platform; a left piece starts a new group after
    /// a gap.
    /// </summary>
    void SetPosition()
    {
        // The first platform goes to startPoint and clears the flag so later ones are chained.
        if (mainGame.firstPlatform)
        {
            transform.position = GameObject.Find("startPoint").transform.position;
            mainGame.firstPlatform = false;
        }
        else
        {
            float randomPos = 0;
            // Height varies only with more than one star; otherwise a new group keeps the previous
            // height.
            if (IslandsManager.Instance.currentGameObject.GetStars() > 1)
            {
                randomPosY.Shuffle();
                if (randomPosY[0] == 0)
                {
                    randomPos = GameObject.Find("pointUp").transform.position.y;
                }
                else if (randomPosY[0] == 2)
                {
                    randomPos = GameObject.Find("pointDown").transform.position.y;
                }
                else
                {
                    randomPos = mainGame.platforms[mainGame.platforms.Count - 1].transform.position.y;
                }
            }
            else
            {
                randomPos = mainGame.platforms[mainGame.platforms.Count - 1].transform.position.y;
            }
            if (!name.Contains("left"))
            {
                // x plus width / 1.05, about 95% of the previous width, so neighbours overlap
                // slightly and keep its y.
                transform.position = new Vector2(mainGame.platforms[mainGame.platforms.Count - 1].transform.position.x + 
                    (mainGame.platforms[mainGame.platforms.Count - 1].GetComponent<SpriteRenderer>().bounds.size.x / 1.05f),
                    mainGame.platforms[mainGame.platforms.Count - 1].transform.position.y);
            }
            else
            {
                // Gap for a new group: previous width times the first shuffled countSpacePlatform
                // entry, e.g. width 2 and entry 3 adds 6. Resetting idCenterPlatform restarts the
                // center count.
                mainGame.countSpacePlatform.Shuffle();
                transform.position = new Vector2(mainGame.platforms[mainGame.platforms.Count - 1].transform.position.x +
                    mainGame.platforms[mainGame.platforms.Count - 1].GetComponent<SpriteRenderer>().bounds.size.x * mainGame.countSpacePlatform[0], randomPos);
                mainGame.idCenterPlatform = 0;
            }
            if (IslandsManager.Instance.currentGameObject.GetStars() > 1.5f)
            {
                // The int Random.Range(1, 2) always returns 1, so each bob takes 1 s and repeats
                // endlessly as a yoyo.
                transform.DOMoveY(GameObject.Find("movePoint").transform.position.y, Random.Range(1, 2)).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutCubic);
                if (!GameObject.Find("rope").GetComponent<AudioSource>().isPlaying)
                {
                    GameObject.Find("rope").GetComponent<AudioSource>().Play();
                }
                if (!GameObject.Find("ropeController").GetComponent<AudioSource>().isPlaying)
                {
                    GameObject.Find("ropeController").GetComponent<AudioSource>().Play();
                }
            }
        }
    }

    /// <summary>
    /// Picks the next piece from the newest listed platform: after the last center a right (and
    /// countCenterPlatform is reshuffled for the next group), after a right a left, otherwise a
    /// center.
    /// </summary>
    void CreateNextPlatform()
    {
        if (mainGame.platforms[mainGame.platforms.Count - 1].GetComponent<PEN_Platform>().last)
        {
            mainGame.platformRight.Spawn();
            mainGame.countCenterPlatform.Shuffle();
        }
        else if (mainGame.platforms[mainGame.platforms.Count - 1].name.Contains("right"))
        {
            mainGame.platformLeft.Spawn();
        }
        else
        {
            mainGame.platformCenter.Spawn();
        }
    }

    internal void FallPlatform()
    {
        // Sinks over 2 s with an accelerating ease to two sprite heights below the endGame marker.
        transform.DOMoveY(GameObject.Find("endGame").transform.position.y - GetComponent<SpriteRenderer>().bounds.size.y * 2, 2).SetEase(Ease.InCubic);
    }

    /// <summary>
    /// Turns colliders off before the fall so nothing keeps standing on the group; also disarms
    /// this instance's countdown.
    /// </summary>
    void FallAllPlatfrom(int idPlat)
    {
        timeToFallAllPlatforms = -1000;
        foreach (var item in mainGame.platforms)
        {
            if (item.GetComponent<PEN_Platform>().id == idPlat)
            {
                item.GetComponent<Collider2D>().enabled = false;
                item.GetComponent<PEN_Platform>().FallPlatform();
            }
        }
    }

    internal void StartCoPlatofrm(int idP)
    {
        // Armed with mainGame.timeToFall seconds; when it runs out in Update, group idP falls.
        timeToFallAllPlatforms = mainGame.timeToFall;
        idPlatform = idP;
    }

    /// <summary>
    /// Each group member slides right by half its width over 0.15 s and back (two yoyo loops); a
    /// chain child's chain_part turns to 10 degrees in two quick loops.
    /// </summary>
    internal void ShakeIt()
    {
        foreach (var item in mainGame.platforms)
        {
            if (item.GetComponent<PEN_Platform>().id == id)
            {
                if (item.transform.childCount > 0)
                {
                    if (item.transform.FindChild("chain"))
                    {
                        item.transform.FindChild("chain").FindChild("chain_part").transform.DOLocalRotate(new Vector3(0, 0, 10), 0.05f).SetLoops(2);
                    }
                }
                item.transform.DOLocalMoveX(item.transform.position.x + item.GetComponent<SpriteRenderer>().bounds.size.x / 2, 0.15f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutCirc);
            }
        }
    }

    void FindParentForArrow()
    {
        int index = 0;
        List<GameObject> list = new List<GameObject>();
        foreach (var item in mainGame.platforms)
        {
            if (item.GetComponent<PEN_Platform>().id == id)
            {
                list.Add(item);
                index++;
            }
        }
        // index / 2 is integer division before rounding, so a group of 5 gives 2 and list[1], the
        // member after the left platform.
        index = Mathf.RoundToInt(index / 2);
        arrowParentPos = list[index - 1];
    }
}
