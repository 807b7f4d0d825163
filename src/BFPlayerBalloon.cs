/*
 * An enemy body hitting the player's balloon pops one balloon and bounces the player through
 * messages to the parent, unless that enemy has landed or been electrocuted.
 */
using UnityEngine;

public class BFPlayerBalloon : MonoBehaviour
{
    private void OnCollisionEnter2D(Collision2D coll)
    {
        if (coll.gameObject.name.StartsWith("BF_enemy"))
        {
            BFEnemy e = coll.gameObject.GetComponent<BFEnemy>();

            if (!e.landed && !e.electrocuted)
            {
                transform.parent.SendMessage("OnGetHit", SendMessageOptions.DontRequireReceiver);
                transform.parent.SendMessage("Bounce", coll, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
