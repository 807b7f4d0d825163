/*
 * Places and fades a drop shadow under the ball by casting a ray straight down each frame while
 * the minigame runs. The name of the collider hit picks the case: "hole" and "lava" hide the
 * shadow through ball.castShadow, while "ground" and "sand" put it at the hit point with size and
 * opacity falling as distance grows. When the ball is stopped the shadow is pinned 21 units below
 * the ball.
 */
using UnityEngine;

public class GOLF_ShadowController : MonoBehaviour
{
    public GameObject shadow;
    public GOLF_BallController ball;

    // Update is called once per frame
    void Update()
    {
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            // Resets this object's rotation every frame so it stays upright whatever the ball
            // does.
            transform.rotation = Quaternion.identity;

            if (!ball.isOut)
            {
                CastShadow();
            }

            if (ball.castShadow && !ball.inHole)
            {
                shadow.GetComponent<SpriteRenderer>().enabled = true;
            }
            else
            {
                shadow.GetComponent<SpriteRenderer>().enabled = false;
            }
        }
    }

    private void CastShadow()
    {
        var hit = Physics2D.Raycast(transform.position, Vector2.down);

        float min = 0.2f;
        float max = 0.7f;

        if (hit.collider != null && hit.collider.name == "hole")
        {
            ball.castShadow = false;
        }
        else if (hit.collider != null && hit.collider.name == "ground")
        {
            ball.castShadow = true;

            shadow.transform.position = hit.point;
            // Size is 50 over the hit distance held to 0.2 to 0.7: distance 100 gives 0.5,
            // distance 50 gives 1 held to 0.7; Lerp holds its weight to 1, so opacity is full at
            // 50 or closer.
            Vector3 temp = new Vector3(1 / hit.distance * 50, 1 / hit.distance * 50, 1);
            temp.x = Mathf.Clamp(temp.x, min, max);
            temp.y = Mathf.Clamp(temp.x, min, max);
            shadow.transform.localScale = temp;

            shadow.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, Mathf.Lerp(0.5f, 1f, 1 / hit.distance * 50));
        }
        else if (hit.collider != null && hit.collider.name == "sand")
        {
            ball.castShadow = true;

            // On sand the shadow sits 30 units above the hit point and can fade further, to 0.2
            // instead of 0.5.
            shadow.transform.position = new Vector2(hit.point.x, hit.point.y + 30);
            Vector3 temp = new Vector3(1 / hit.distance * 50, 1 / hit.distance * 50, 1);
            temp.x = Mathf.Clamp(temp.x, min, max);
            temp.y = Mathf.Clamp(temp.x, min, max);
            shadow.transform.localScale = temp;

            shadow.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, Mathf.Lerp(0.2f, 1f, 1 / hit.distance * 50));
        }
        else if (hit.collider != null && hit.collider.name == "lava")
        {
            ball.castShadow = false;
        }

        // Placed after the cases so a stopped ball always shows its shadow just under itself, even
        // over a hole or lava.
        if (hit.collider != null && ball.stopped)
        {
            ball.castShadow = true;

            shadow.transform.position = new Vector2(ball.transform.position.x, ball.transform.position.y - 21);

        }

    }
}
