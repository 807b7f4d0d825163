/*
 * Spawns the explosion prefab at this ball's pose when it receives OnBallPopped.
 */
using UnityEngine;

public class ZM2Explode : MonoBehaviour
{
    public GameObject explosion;

    void OnBallPopped() {
        Instantiate(explosion, transform.position, transform.rotation);
    }
}
