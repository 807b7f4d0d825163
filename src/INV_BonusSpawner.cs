/*
 * Drops a bonus crate under a swinging parachute and handles its two explosions. Setting ready
 * starts DropBonus on the next running frame, which shows both parts and marks the bonus dropped;
 * Update then moves it each frame until the crate falls to y -1000. ExplodeParachute lets the
 * crate fall straight down, while ExplodeCrate also hides the parachute and turns on the game's
 * enhanced state and boost. Either explosion holds its flag for 0.9 seconds.
 */
using UnityEngine;

public class INV_BonusSpawner : MonoBehaviour 
{
    public INV_GameController game;

    public GameObject parachute;
    public GameObject crate;
    public GameObject rotationPoint;

    /// <summary>
    /// Set from outside to request a drop; DropBonus clears it so the drop happens once.
    /// </summary>
    public bool ready;

    private bool dropped;
    private bool parachuteExplosion;
    private bool crateExplosion;
    private bool rotateLeft;

    private float explodeTimer = 0.9f;
    private float rotateSpeed = 20;

    private void Start() {}

    private void Update() 
    {
        if(IslandsManager.Instance.currentGame.isRunning)
        {
            if(ready)
            {
                DropBonus();
            }

            // The crate stands for the whole bonus: once it is at or below y -1000, dropped is
            // cleared and the bonus stops moving.
            if(dropped && crate.transform.position.y > -1000 && !crateExplosion)
            {
                GetComponent<SpriteRenderer>().enabled = false;
                rotationPoint.SetActive(true);

                MoveBonus();
            }
            else if(crate.transform.position.y <= -1000)
            {
                dropped = false;
            }


            if(parachuteExplosion || (crateExplosion))
            {
                if(explodeTimer > 0)
                {
                    explodeTimer -= Time.deltaTime;
                }
                else
                {
                    explodeTimer = 0.9f;
                    parachuteExplosion = false;
                    crateExplosion = false;
                }
            }
        }
    }

    private void DropBonus()
    {
        rotationPoint.SetActive(false);

        parachute.GetComponent<SpriteRenderer>().enabled = true;
        parachute.GetComponent<BoxCollider2D>().enabled = true;
        parachute.transform.FindChild("explosion").gameObject.SetActive(false);
        crate.GetComponent<SpriteRenderer>().enabled = true;
        crate.GetComponent<BoxCollider2D>().enabled = true;
        crate.transform.FindChild("explosion").gameObject.SetActive(false);
        GetComponent<SpriteRenderer>().enabled = false;

        // The pivot sits 50 left and 74 above the spawner; ResetBonus uses the same offset.
        rotationPoint.transform.position = new Vector3(transform.position.x-50,transform.position.y+74);

        dropped = true;
        ready = false;

        GetComponent<SpriteRenderer>().enabled = true;

        game.bonusDropSound.Play();
    }

    private void MoveBonus()
    {
        // A visible parachute means the crate still hangs: the pivot sinks 2.5 units per frame and
        // the crate is held at local (1, -177) under it so it swings along. After the parachute
        // explodes, the crate falls 10 units per frame in world space.
        if(parachute.GetComponent<SpriteRenderer>().enabled)
        {
            rotationPoint.transform.position = new Vector3(rotationPoint.transform.position.x,rotationPoint.transform.position.y-2.5f);
            crate.transform.localPosition = new Vector3(1,-177,0);
            RotateBonus();
        }
        else
        {
            crate.transform.position = new Vector3(crate.transform.position.x,crate.transform.position.y-10);
        }
    }

    public void ExplodeParachute()
    {
        parachute.transform.FindChild("explosion").gameObject.SetActive(true);
        parachute.transform.FindChild("explosion").GetComponent<Animator>().Play("explosion",0,0);
        parachute.transform.FindChild("explosion").localScale = new Vector3(0.75f,0.75f);

        parachute.GetComponent<SpriteRenderer>().enabled = false;
        parachute.GetComponent<BoxCollider2D>().enabled = false;

        parachuteExplosion = true;


        game.bonusExplosionSound.clip = game.parachuteExplosion;
        game.bonusExplosionSound.Play();
    }

    public void ExplodeCrate()
    {
        crate.transform.FindChild("explosion").gameObject.SetActive(true);
        crate.transform.FindChild("explosion").GetComponent<Animator>().Play("explosion",0,0);
        crate.transform.FindChild("explosion").localScale = new Vector3(0.5f,0.5f);

        crate.GetComponent<SpriteRenderer>().enabled = false;
        crate.GetComponent<BoxCollider2D>().enabled = false;

        parachute.GetComponent<SpriteRenderer>().enabled = false;
        parachute.GetComponent<BoxCollider2D>().enabled = false;

        crateExplosion = true;


        // Hitting the crate, not the parachute, is what grants the bonus.
        game.enhanced = true;
        game.boost.SetActive(true);
        game.bonusEngineSound.Play();
        game.bonusExplosionSound.clip = game.crateExplosion;
        game.bonusExplosionSound.Play();
    }

    private void RotateBonus()
    {
        // Swings the pivot between about z 335 and z 25, that is 25 degrees either side of
        // upright. Starting at 0 with rotateLeft false, the last branch lowers z past 0 to 359 and
        // down to 335; the first branch flips rotateLeft; the second raises z back through 0 to
        // 25; and the third flips it again. Each flip frame makes no turn.
        if(rotationPoint.transform.eulerAngles.z <= 335 && rotationPoint.transform.eulerAngles.z > 30 && !rotateLeft)
        {
            rotateLeft = true;
        }
        else if((rotationPoint.transform.eulerAngles.z < 25 || rotationPoint.transform.eulerAngles.z > 330) && rotateLeft)
        {
            // Uses fixedDeltaTime from Update, so each call turns a fixed step, 0.4 degrees at a
            // fixedDeltaTime of 0.02, whatever the frame time.
            rotationPoint.transform.rotation = Quaternion.Euler(0,0,rotationPoint.transform.rotation.eulerAngles.z + Time.fixedDeltaTime * rotateSpeed);
        }
        else if(rotationPoint.transform.eulerAngles.z >= 25 && rotationPoint.transform.eulerAngles.z < 300 && rotateLeft)
        {
            rotateLeft = false;
        }
        else if((rotationPoint.transform.eulerAngles.z >= 0 && rotationPoint.transform.eulerAngles.z <= 26 || rotationPoint.transform.eulerAngles.z > 335) && !rotateLeft)
        {
            rotationPoint.transform.rotation = Quaternion.Euler(0,0,rotationPoint.transform.rotation.eulerAngles.z - Time.fixedDeltaTime * rotateSpeed);
        }
    }

    public void ResetBonus()
    {
        ready = false;
        dropped = false;
        parachuteExplosion = false;
        rotateLeft = false;

        explodeTimer = 0.9f;

        transform.position = new Vector3(-1230,transform.position.y);
        rotationPoint.transform.position = new Vector3(transform.position.x-50,transform.position.y+74);
        // Places the crate 1 right and 177 below the pivot, matching the hanging offset in
        // MoveBonus.
        crate.transform.position = new Vector3(rotationPoint.transform.position.x+1,rotationPoint.transform.position.y-177);
        rotationPoint.transform.rotation = Quaternion.identity;
    }
}
