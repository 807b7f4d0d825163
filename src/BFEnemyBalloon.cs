/*
 * Forwards a player's contact with this enemy balloon to the parent's OnGetHit, but only while the
 * balloon collider is enabled.
 */
using UnityEngine;

public class BFEnemyBalloon : MonoBehaviour
{
    private Collider2D balloonCollider;

    void Awake()
    {
        balloonCollider = GetComponent<Collider2D>();
    }

    private void OnCollisionEnter2D(Collision2D coll)
    {
        if (balloonCollider.enabled &&
            coll.gameObject.name.StartsWith("BF_player"))
        {
            transform.parent.SendMessage("OnGetHit", SendMessageOptions.DontRequireReceiver);
        }
    }
}
