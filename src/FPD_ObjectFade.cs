/*
 * Fades a sprite out while an object named "fireman" overlaps it, adding one point per physics
 * step, and destroys it when alpha reaches zero. Once the overlap ends, alpha climbs back toward 1
 * at the regen rate. Both changes happen only while the minigame runs.
 */
using UnityEngine;

public class FPD_ObjectFade : MonoBehaviour
{
    private bool onAnim;
    private bool regenerate;
    public float alpha;
    public float fireHpFallAmount = 0.5f;
    public float regen = 0.1f;

    private void Awake()
    {
        // The starting alpha is read from the renderer, so fading begins from the sprite's
        // authored transparency.
        alpha = gameObject.GetComponent<SpriteRenderer>().color.a;
    }

    // Use this for initialization
    private void Start()
    {

    }

    private void FixedUpdate()
    {
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            if (onAnim)
            {
                // Inside FixedUpdate, Time.deltaTime returns the fixed step, so with a fall amount
                // of 0.5 an alpha of 1 empties after 2 seconds of contact.
                alpha -= Time.deltaTime * fireHpFallAmount;
                gameObject.GetComponent<SpriteRenderer>().color = new Color(gameObject.GetComponent<SpriteRenderer>().color.r, gameObject.GetComponent<SpriteRenderer>().color.g, gameObject.GetComponent<SpriteRenderer>().color.b, alpha);

                IslandsManager.Instance.currentGameObject.ChangeScore(1);

                if (alpha <= 0)
                {
                    Destroy(gameObject);
                    onAnim = false;
                }

            }

            if (regenerate)
            {
                Regenerate();
            }

        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.name == "fireman")
        {
            onAnim = true;
            regenerate = false;
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.name == "fireman")
        {
            onAnim = false;
            regenerate = true;
        }
    }

    private void Regenerate()
    {
        if (alpha <= 1)
        {
            alpha += Time.deltaTime * regen;
            gameObject.GetComponent<SpriteRenderer>().color = new Color(gameObject.GetComponent<SpriteRenderer>().color.r, gameObject.GetComponent<SpriteRenderer>().color.g, gameObject.GetComponent<SpriteRenderer>().color.b, alpha);
        }
        // The last step can overshoot, for example 0.999 plus a step of 0.002, so alpha is held at
        // 1.
        if (alpha > 1)
        {
            alpha = 1;
        }
    }
}
