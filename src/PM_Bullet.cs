/*
 * A projectile that detaches from the object that spawned it, joins the game manager's bullets
 * list, reports a shot and ignores collisions with every bullet already listed. Each physics step
 * while the current island game runs, or the ship is hidden and not animating, it waits out a
 * one-second delay, then grows toward unit scale and is driven toward the cannon, toward its
 * gradient, or along its own right once returning. When play stops, its velocity is stored in velo
 * and zeroed, then restored on resume. Every destroy path first removes it from the bullets list.
 */
using System.Collections.Generic;
using UnityEngine;

public class PM_Bullet : MonoBehaviour
{
    /// <summary>
    /// Set on the first stay inside the gradient trigger; from then on the bullet is pushed along
    /// its local right instead of being pulled to the gradient.
    /// </summary>
    internal bool returnToEnemy;
    internal bool inScope;
    internal Vector3 previousPos;
    internal Vector3 velocity;
    internal Vector3 orgScale;
    private float scale;
    /// <summary>
    /// Seconds counted down before any steering; during this time the bullet keeps the velocity it
    /// already has.
    /// </summary>
    private float timeToStart;

    private GameObject parent;
    private GameObject dzialko;
    private GameObject gradient;
    private GameObject game;
    private GameObject ship;

    /// <summary>
    /// Velocity saved while paused; zero means nothing is saved, so a bullet paused at rest gets
    /// nothing restored.
    /// </summary>
    private Vector3 velo;
    private Vector3 startPos;

    private PM_GameManager gameComponent;

    void Start()
    {
        //poczatkowy stan
        SetReturnFlag(false);
        scale = 0;
        velo = Vector3.zero;
        inScope = false;
        timeToStart = 1.0f;
        // szukanie ojca
        dzialko = GameObject.Find("dzialko");
        gradient = dzialko.transform.Find("gradient").gameObject;
        game = GameObject.Find("game");
        ship = GameObject.Find("ship");
        // Read before SetParent(null), because after detaching transform.parent no longer reaches
        // the spawner.
        parent = transform.parent.gameObject;
        // zerwanie powiazania z ojcem
        transform.SetParent(null);
        // dodanie siebie do listy pociskow
        game.GetComponent<PM_GameManager>().bullets.Add(gameObject);
        //wlaczenie widocznosci
        GetComponent<SpriteRenderer>().enabled = true;
        //wylaczenie kinematyk
        GetComponent<Rigidbody2D>().isKinematic = false;
        //wlaczenie trail
        GetComponent<TrailRenderer>().enabled = true;
        // startowa pozycja x do obliczania nowych v
        startPos = transform.position;

        gameComponent = GameObject.Find("game").GetComponent<PM_GameManager>();
        //powiadomienie o wystrzale
        gameComponent.shoot = true;
        gameComponent.timeToNextShoot = 1.0f;

        // The list already holds this bullet, so with one entry there is no other collider to
        // ignore; null entries are destroyed bullets.
        if(game.GetComponent<PM_GameManager>().bullets.Count > 1)
        {
            foreach(GameObject go in game.GetComponent<PM_GameManager>().bullets)
            {
                if(go != null)
                {
                    Physics2D.IgnoreCollision(gameObject.GetComponent<Collider2D>(), go.GetComponent<Collider2D>());
                }
            }
        }
    }

    void FixedUpdate()
    {
        if (IslandsManager.Instance.currentGameObject.isRunning || (!ship.GetComponent<SpriteRenderer>().enabled && !ship.GetComponent<PM_Ship>().anim))
        { 
            if (timeToStart > 0.0f)
            {
                timeToStart -= Time.deltaTime;
            }
            else
            {
                if (velo != Vector3.zero)
                {
                    GetComponent<Rigidbody2D>().velocity = velo;
                    velo = Vector3.zero;
                }
                // jesli nie ma ojca (mial)
                if (parent == null || (parent != null && parent.transform.Find("explosion").GetComponent<Animation>().isPlaying))
                {
                    // A bullet still growing when its spawner is gone or exploding is discarded,
                    // taking one from countBullets only if it was in scope.
                    if (transform.localScale.x < 1.0f)
                    {
                        if (inScope == true && dzialko.GetComponent<PM_InputManager>().countBullets > 0)
                        {
                            dzialko.GetComponent<PM_InputManager>().countBullets -= 1;
                        }
                        game.GetComponent<PM_GameManager>().bullets.Remove(gameObject);
                        Destroy(gameObject);
                    }
                }
                // nie ma ojca
                if (transform.localScale.x < 1.0f)
                {
                    transform.SetParent(game.transform);
                    // Lerp factor rises 0.5 per second, e.g. 0.01 after one 0.02 s step; since it
                    // lerps from the current scale, it reaches 1 in under two seconds.
                    scale += 0.5f * Time.deltaTime;
                    transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(1.0f, 1.0f, 1.0f), scale);
                }
                // zeby reagowal na wszystkie sterki
                if (inScope)
                {
                    if (returnToEnemy == true)
                    {
                        // Force of 50 times fixedDeltaTime along the bullet's rotated x axis,
                        // added every step, so speed keeps building.
                        GetComponent<Rigidbody2D>().AddRelativeForce(Vector2.right * Time.fixedDeltaTime * 50);
                    }
                    else
                    {
                        transform.localScale = orgScale;
                        transform.SetParent(dzialko.transform);
                        // Speed is proportional to the distance left: 2 units away at a 0.02 s
                        // step gives 2 × 150 × 0.02 = 6.
                        Vector2 v = (gradient.transform.position - transform.position) * 150.0f * Time.deltaTime;
                        GetComponent<Rigidbody2D>().velocity = v;
                    }
                }
                else
                {
                    // Direction is fixed from the start position, not the current one: offset
                    // (3,0), bulletSpeed 50, step 0.02 give velocity (3,0).
                    Vector2 v = (dzialko.transform.position - startPos) * gameComponent.bulletSpeed * Time.deltaTime;
                    GetComponent<Rigidbody2D>().velocity = v;
                }
                // jak wraca i jest niewidoczna to destroy
                if (returnToEnemy == true && GetComponent<SpriteRenderer>().isVisible == false)
                {
                    game.GetComponent<PM_GameManager>().bullets.Remove(gameObject);
                    Destroy(gameObject);
                }
            }
        }
        else
        {
            if (!IslandsManager.Instance.currentGameObject.isRunning)
            {
                // Saved only once, so later paused steps do not overwrite it with the zero set
                // below.
                if (velo == Vector3.zero)
                {
                    velo = GetComponent<Rigidbody2D>().velocity;
                } 
                GetComponent<Rigidbody2D>().velocity = Vector3.zero;
            }
        }
    }

    internal void SetReturnFlag(bool value)
    {
        returnToEnemy = value;
    }
    internal bool GetReturnFlag()
    {
        return returnToEnemy;
    }

    void OnBecameInvisible()
    {
        // game is only assigned in Start, so a bullet that turns invisible before Start is neither
        // unlisted nor destroyed here.
        if (game != null)
        {
            game.GetComponent<PM_GameManager>().bullets.Remove(gameObject);
            Destroy(gameObject);
        }
    }

    void OnTriggerStay2D(Collider2D col)
    {
        // do dzialka nie wraca
        if (col.gameObject.name == "gradient" && returnToEnemy == false)
        {
            // Making the gradient collider solid ends its trigger contact, and the flag keeps this
            // branch from running again.
            GetComponent<Rigidbody2D>().isKinematic = false;
            col.gameObject.GetComponent<Collider2D>().isTrigger = false;
            returnToEnemy = true;
        }
        else if (col.gameObject.name == "comet")
        {
            // Same decrement rule as the growing-bullet discard: only in-scope bullets reduce a
            // positive countBullets.
            if (dzialko.GetComponent<PM_InputManager>().countBullets > 0 && GetComponent<PM_Bullet>().inScope)
            {
                dzialko.GetComponent<PM_InputManager>().countBullets -= 1;
            }
            game.GetComponent<PM_GameManager>().bullets.Remove(gameObject);
            Destroy(gameObject);
        }
    }
}
