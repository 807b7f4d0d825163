/*
 * Bolt fired by the UFO. Shoot places it, turns it along its direction and scales its speed by
 * difficulty. While the game runs it moves each frame and is destroyed after lifetime seconds or
 * on contact. Hitting the player's body sends Electrocute, and hitting the balloon sends OnGetHit.
 */
using UnityEngine;

public class BFUfoBolt : MonoBehaviour
{

    Vector3 dir;

    Collider2D col;

    public float speed = 200;

    public float lifetime = 10;

    float speedMod = 1f;

    // Use this for initialization
    void Awake()
    {
        col = GetComponent<Collider2D>();
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            transform.position += dir * speed * Time.deltaTime * speedMod;
            lifetime -= Time.deltaTime;
            if (lifetime < 0)
            {
                Destroy(gameObject);
            }
            else if (col.IsTouching(BFPlayer.Player.Collider))
            {
                BFPlayer.Player.SendMessage("Electrocute", SendMessageOptions.DontRequireReceiver);
                Destroy(gameObject);
            }
            else if (col.IsTouching(BFPlayer.Player.BalloonCollider))
            {
                BFPlayer.Player.SendMessage("OnGetHit", SendMessageOptions.DontRequireReceiver);
                Destroy(gameObject);
            }
        }
    }

    public void Shoot(Vector3 pos, Vector3 direction)
    {
        transform.position = pos;
        dir = direction;
        transform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg);
        // The speed multiplier is 1 plus a quarter of the current difficulty, and it is fixed at
        // the moment of firing.
        speedMod = 1f + BFGameLogic.Instance.GetDifficulty() / 4;
    }

}
