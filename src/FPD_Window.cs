/*
 * Makes a sprite more opaque as health drops below the value captured at Start; for example,
 * health 25 of 100 gives alpha 0.75.
 */
using UnityEngine;

public class FPD_Window : MonoBehaviour
{
    public float health = 100;
    private float healthMax;

    // Use this for initialization
    private void Start()
    {
        gameObject.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0);
        healthMax = health;
    }

    // Update is called once per frame
    private void Update()
    {
        float alpha = 0;
        alpha = 100 - health * 100 / healthMax;
        gameObject.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f * alpha / 100);
    }
}
