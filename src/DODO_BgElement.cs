/*
 * Each frame while moving is set, shifts the object left along x by speed × frame time × 60,
 * zeroing z, and clears moving once x leaves the -1500 limit (up) or the 1500 limit (not up).
 */
using UnityEngine;

public class DODO_BgElement : MonoBehaviour
{
    public float speed;
    public string elementName;

    public bool up;
    public bool moving;

    float speedFactor = 60f;

    void Update()
    {
        Move();
    }

    void Move()
    {
        if (moving)
        {
            if ((up && transform.position.x > -1500f) || (!up && transform.position.x < 1500f))
            {
                transform.position = new Vector3(transform.position.x - (speed * Time.deltaTime * speedFactor), transform.position.y, 0);
            }
            else
            {
                moving = false;
            }
        }
    }
}
