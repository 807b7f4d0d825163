/*
 * Blinks a marker on and off every blinkDelay seconds. The marker is destroyed and removed from
 * the shared pointers list when its one assigned brick object enters its trigger.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FPD_Pointer : MonoBehaviour
{
    public GameObject brick;
    public List<GameObject> pointers;
    public float blinkDelay = 0.5f;

    // Use this for initialization
    private void Start()
    {
        StartCoroutine(blink());
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject == brick)
        {
            Destroy(gameObject);
            pointers.Remove(gameObject);
        }
    }

    private IEnumerator blink()
    {
        yield return new WaitForSeconds(blinkDelay);
        GetComponent<SpriteRenderer>().enabled = false;
        yield return new WaitForSeconds(blinkDelay);
        GetComponent<SpriteRenderer>().enabled = true;
        StopCoroutine(blink());
        // Restarting itself keeps the blink cycle running for the marker's whole life.
        StartCoroutine(blink());
    }
}
