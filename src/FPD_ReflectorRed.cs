/*
 * Pulses a sprite between red and blue at its authored alpha, starting from red and heading to
 * blue, so at the start it runs opposite to the blue-starting pulser.
 */
using UnityEngine;

public class FPD_ReflectorRed : MonoBehaviour
{
    private bool headingToBlue = true;
    public float progress = 0.5f;
    private float alpha;

    // Use this for initialization
    private void Start()
    {
        gameObject.GetComponent<SpriteRenderer>().color = new Color(1f, 0f, 0f, alpha);
    }

    private void OnEnable()
    {
        // OnEnable runs before Start, so the authored alpha is captured before Start replaces the
        // colour with pure red.
        alpha = gameObject.GetComponent<SpriteRenderer>().color.a;
    }

    // Update is called once per frame
    private void Update()
    {
        if (!headingToBlue)
        {
            gameObject.GetComponent<SpriteRenderer>().color = Color.Lerp(gameObject.GetComponent<SpriteRenderer>().color, new Color(1, 0, 0, alpha), progress);
        }

        if (gameObject.GetComponent<SpriteRenderer>().color == new Color(1, 0, 0, alpha))
        {
            headingToBlue = true;
        }

        if (headingToBlue)
        {
            // Same fixed-fraction Lerp as the blue pulser; only the starting colour and headingToBlue
            // differ.
            gameObject.GetComponent<SpriteRenderer>().color = Color.Lerp(gameObject.GetComponent<SpriteRenderer>().color, new Color(0, 0, 1, alpha), progress);
        }

        // Arrival is tested with Unity's approximate Color equality. With progress at 0.5 the gap
        // halves each frame until it counts as reached, and then the direction flips.
        if (gameObject.GetComponent<SpriteRenderer>().color == new Color(0, 0, 1, alpha))
        {
            headingToBlue = false;
        }
    }
}
