/*
 * Pulses a sprite between red and blue at its authored alpha, starting from blue and heading to
 * red first.
 */
using UnityEngine;

public class FPD_ReflectorBlue : MonoBehaviour
{
    private bool headingToBlue;
    public float progress = 0.5f;
    private float alpha;

    // Use this for initialization
    private void Start()
    {
        gameObject.GetComponent<SpriteRenderer>().color = new Color(0f, 0f, 1f, alpha);
    }

    private void OnEnable()
    {
        // OnEnable runs before Start, so alpha is read from the renderer before Start overwrites
        // the colour.
        alpha = gameObject.GetComponent<SpriteRenderer>().color.a;
    }

    // Update is called once per frame
    private void Update()
    {
        if (!headingToBlue)
        {
            // Each frame closes a fixed half of the remaining gap. Unity's Color equality is
            // approximate, so repeated halving eventually counts as arrival and flips the
            // direction.
            gameObject.GetComponent<SpriteRenderer>().color = Color.Lerp(gameObject.GetComponent<SpriteRenderer>().color, new Color(1, 0, 0, alpha), progress);
        }

        if (gameObject.GetComponent<SpriteRenderer>().color == new Color(1, 0, 0, alpha))
        {
            headingToBlue = true;
        }

        if (headingToBlue)
        {
            gameObject.GetComponent<SpriteRenderer>().color = Color.Lerp(gameObject.GetComponent<SpriteRenderer>().color, new Color(0, 0, 1, alpha), progress);
        }

        if (gameObject.GetComponent<SpriteRenderer>().color == new Color(0, 0, 1, alpha))
        {
            headingToBlue = false;
        }
    }
}
