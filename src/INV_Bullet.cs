/*
 * Flags a bullet for removal when its trigger touches a Deadly-tagged collider or an object named
 * parachute or crate, and for those two also records which bonus part it hit; nothing here clears
 * the flags.
 */
using UnityEngine;

public class INV_Bullet : MonoBehaviour 
{
    public bool canRemove;
    public bool destroyCrate;
    public bool destroyParachute;

    private Quaternion trailRotation;

    private void Awake() {}

    private void Start() {}

    private void Update() {}

	private void OnTriggerEnter2D(Collider2D other)
    {
        if(other.tag == "Deadly")
        {
            canRemove = true;
        }

        if(other.name == "parachute")
        {
            canRemove = true;
            destroyParachute = true;
        }

        if(other.name == "crate") 
        {
            canRemove = true;
            destroyCrate = true;
        }
    }
}
