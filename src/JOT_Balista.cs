/*
 * Drives a launcher that takes arrows from a pool, charges them over FullLoadTime and fires them
 * with a physics impulse. Load spawns an arrow and starts the charge. HandleLoading runs each
 * frame while the game is running: it lights the pointer sprites, tints them and marks a fully
 * charged arrow as super. A Shoot request made during charging only sets the shoot flag, and the
 * arrow fires once the charge passes halfway or completes. HandleArrows retires arrows that leave
 * the play area, and Reset returns every arrow to the pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class JOT_Balista : MonoBehaviour
{
    /// <summary>
    /// Tint for the pointer sprites once an arrow is fully charged.
    /// </summary>
    private Color red = new Color(1, 0, 0, 0.59f);
    public JOT_GameController game;
    public GameObject pointer;
    public bool loading;
    public JOT_Arrow currentArrow;
    public ObjectsPool arrowsPool;
    public List<GameObject> currentArrows;
    /// <summary>
    /// Counts down from FullLoadTime during a charge, and the charge fraction is 1 - loadTimer /
    /// FullLoadTime.
    /// </summary>
    float loadTimer = 1;
    public float FullLoadTime = 1;
    SpriteRenderer[] pointers;
    /// <summary>
    /// Pending fire request, stored when Shoot is called mid-charge and cleared when an arrow
    /// actually leaves.
    /// </summary>
    public bool shoot;
    private AudioSource mFullLoadSound;

    // Use this for initialization
    void Start()
    {
        pointers = pointer.GetComponentsInChildren<SpriteRenderer>();
        mFullLoadSound = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            HandleArrows();
            HandleLoading();
        }
    }

    public void Load()
    {
        if (!loading)
        {
            SpawnArrow();
            loading = true;
            loadTimer = FullLoadTime;
            GetComponent<Animator>().Play("load", 0, 0);
            GetComponent<Animator>().SetBool("shoot", false);
            game.arrowSound.pitch = 0.5f;
            game.arrowSound.clip = game.arrowLoadClip;
            game.arrowSound.Play();
            pointer.SetActive(true);
            foreach (SpriteRenderer s in pointers)
            {
                s.color = Color.white;
            }
            // All pointers start hidden, and HandleLoading enables them one at a time as the
            // charge grows.
            for (int i = 0; i < pointers.Length; i++)
            {
                pointers[i].enabled = false;
            }
        }
    }

    public void Shoot()
    {
        if (!loading)
        {
            game.arrowSound.pitch = 1;
            game.arrowSound.clip = game.arrowShootClip;
            game.arrowSound.Play();
            GetComponent<Animator>().SetBool("shoot", true);
            // Turning off kinematic mode hands the arrow to physics, so the impulse along the
            // launcher's up direction moves it.
            currentArrow.GetComponent<Rigidbody2D>().isKinematic = false;
            currentArrow.GetComponent<Rigidbody2D>().AddForce(5000 * transform.up, ForceMode2D.Impulse);
            pointer.SetActive(false);
            // Reparenting detaches the arrow from the launcher, so later rotation or the next
            // spawned arrow doesn't drag it along.
            currentArrow.transform.parent = game.transform;
            shoot = false;
        }
        else
        {
            // While charging, the request is only stored, and HandleLoading calls Shoot again when
            // the charge allows it.
            shoot = true;
        }
    }

    public void SpawnArrow()
    {
        GameObject newArrow = arrowsPool.Spawn();
        newArrow.transform.parent = transform;
        // Arrows start at local y 145; HandleLoading lowers them during the charge and snaps them
        // to y 60 at full charge.
        newArrow.transform.localPosition = new Vector3(1.5f, 145, 0);
        newArrow.transform.localEulerAngles = Vector3.zero;
        // Pooled arrows keep state from earlier flights, so hit count, super flag and kinematic
        // mode are reset before reuse.
        newArrow.GetComponent<JOT_Arrow>().hitCounter = 0;
        newArrow.GetComponent<JOT_Arrow>().isSuper = false;
        newArrow.GetComponent<Rigidbody2D>().isKinematic = true;
        currentArrows.Add(newArrow);
        currentArrow = newArrow.GetComponent<JOT_Arrow>();
    }

    void HandleLoading()
    {
        if (loading)
        {
            // With FullLoadTime 1 and loadTimer 0.25 this is 0.75, and with five pointers the
            // index is floor(4 * 0.75) = 3. Min keeps the index in range once loadTimer dips below
            // zero.
            float interpolation = 1 - loadTimer / FullLoadTime;
            int index = Mathf.Min(Mathf.FloorToInt((pointers.Length - 1) * interpolation), pointers.Length - 1);
            pointers[index].enabled = true;
            if (interpolation < 1)
            {
                loadTimer -= Time.deltaTime;
                // The arrow sinks 1.5 units per frame while charging, so this step is not scaled
                // by deltaTime.
                currentArrow.transform.localPosition = new Vector3(currentArrow.transform.localPosition.x, currentArrow.transform.localPosition.y - 1.5f, 0);
                if (interpolation > 0.5f)
                {
                    if (shoot)
                    {
                        // Shoot runs while loading is still true, so it only sets shoot again; the
                        // arrow leaves in the check at the end of this method after loading is
                        // cleared.
                        Shoot();
                        loading = false;
                        loadTimer = FullLoadTime;
                    }
                }
                else
                {
                    float temp = Utils.Interpolate(1, 0, interpolation * 2, Utils.InterpolationFunction.Quadratic);
                    Color c = new Color(temp, 1, temp, 1);
                    foreach (SpriteRenderer s in pointers)
                    {
                        s.color = c;
                    }
                }
            }
            else
            {
                // The isSuper check makes the full-charge sound and red tint happen once per
                // arrow, even though this branch repeats every frame.
                JOT_Arrow arrow = currentArrow.GetComponent<JOT_Arrow>();
                if (!arrow.isSuper)
                {
                    arrow.isSuper = true;
                    mFullLoadSound.Play();
                    foreach (SpriteRenderer s in pointers)
                    {
                        s.color = red;
                    }
                }
                currentArrow.transform.localPosition = new Vector3(1.5f, 60, 0);
                if (shoot)
                {
                    Shoot();
                    loading = false;
                }
            }
        }
        if (!loading)
        {
            if (shoot)
            {
                Shoot();
            }
        }
    }

    void HandleArrows()
    {
        foreach (GameObject g in currentArrows)
        {
            // Only one arrow is removed per frame, and the break is needed because removing from
            // the list while enumerating it would invalidate the foreach.
            if (g.transform.position.y > 1500 || g.transform.position.x < -800 || g.transform.position.x > 800)
            {
                g.SetActive(false);
                currentArrows.Remove(g);
                break;
            }
        }
    }

    public void Reset()
    {
        GetComponent<Animator>().Play("wait", 0, 0);
        GetComponent<Animator>().SetBool("shoot", false);
        transform.eulerAngles = Vector3.zero;
        loading = false;
        pointer.SetActive(false);
        currentArrows.Clear();
        arrowsPool.KillAll();
    }
}
