/*
 * Blinks the sprite renderer, hiding it and showing it again every blinkDelay seconds, from Start
 * for as long as the object lives.
 */
using System.Collections;
using UnityEngine;

public class FPD_Warning : MonoBehaviour
{
    public float blinkDelay = 0.5f;

    // Use this for initialization
    private void Start()
    {
        StartCoroutine(blink());
    }

    private IEnumerator blink()
    {
        yield return new WaitForSeconds(blinkDelay);
        GetComponent<SpriteRenderer>().enabled = false;
        yield return new WaitForSeconds(blinkDelay);
        GetComponent<SpriteRenderer>().enabled = true;
        StopCoroutine(blink());
        StartCoroutine(blink());
    }
}
