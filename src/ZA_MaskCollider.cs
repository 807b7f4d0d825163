/*
 * When a ZumaBall enters this trigger, it is flagged disabled and drawn one sorting order above
 * this sprite.
 */
using DG.Tweening;
using UnityEngine;

public class ZA_MaskCollider : MonoBehaviour 
{
    private int sortingOrderToSet;

    void Start()
    {
        // The order is read once here, so later changes to this sprite's order are not followed.
        sortingOrderToSet = GetComponent<SpriteRenderer>().sortingOrder + 1;
    }

    void Update()
    {
        
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        ZumaBall zumaBall = other.GetComponent<ZumaBall>();
        if (zumaBall)
        { 
            zumaBall.disabled = true;
            other.gameObject.GetComponent<SpriteRenderer>().sortingOrder = sortingOrderToSet;
        }
    }
}
