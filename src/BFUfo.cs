/*
 * Enemy UFO that, once spawned, drifts at a constant velocity while the game runs and keeps its
 * cannon turned with respect to the player. It fires one bolt per spawn at a point chosen at
 * random between 10% and 90% of the way from start to end. OnRestartGame parks it at its initial
 * scene position and disarms the shot. Its audio plays only while it is visible.
 */
using UnityEngine;

public class BFUfo : MonoBehaviour
{
    public BFUfoBolt bolt;

    Vector3 velocity = Vector3.zero;
	Vector3 shootPos = Vector3.zero;
	Vector3 startPos = Vector3.zero;
	/// <summary>
	/// Starts true, so the UFO can't fire until Spawn arms it.
	/// </summary>
	bool shotFired = true;
    public Transform cannon;

    Vector3 originalPos;

    // Use this for initialization
    void Start()
    {
        originalPos = transform.position;
    }

    public void Spawn(Vector3 pos, Vector3 end, Vector3 vel)
    {
		startPos = pos;
        transform.position = pos;
        velocity = vel;
		float per = Random.Range (0.1f, 0.9f);
		shootPos = Vector3.Lerp (pos, end, per);
		shotFired = false;
		// Mirrors the sprite horizontally when moving toward positive x.
		transform.localScale = new Vector3 (vel.x > 0 ? -1 : 1, 1, 1);
    }

    // Update is called once per frame
    public void Update()
    {
        if (IslandsManager.Instance.currentGameObject.isRunning)
        {
            transform.position += velocity * Time.deltaTime;

            Vector3 dist = cannon.position - BFPlayer.Player.transform.position;

            float angle = Mathf.Atan2(dist.y, dist.x);

            // A mirrored sprite also mirrors rotation, so the angle is reflected as PI minus
            // angle.
            if (transform.localScale.x < 0) { 
                angle = Mathf.PI - angle;
            }

            cannon.rotation = Quaternion.Euler(0, 0, angle * Mathf.Rad2Deg);
			if (!shotFired) {
				Vector3 dist1 = startPos - transform.position;
				Vector3 dist2 = shootPos - transform.position;
				// dist1 points back to the start and dist2 toward the shoot point. Their dot
				// product becomes positive once the UFO has passed shootPos. For example, with
				// start (0,0), shootPos (5,0) and position (6,0): (-6)(-1) = 6 > 0, so it fires.
				if (Vector3.Dot(dist1, dist2) > 0) {
					Fire ();
					shotFired = true;
				}
			} 
        }
    }

    public void Fire()
    {
        BFUfoBolt b = Instantiate(bolt);
        // The bolt starts at the cannon but is aimed along the line from the UFO's center to the
        // player.
        b.Shoot(cannon.position, (BFPlayer.Player.transform.position - transform.position).normalized);

        transform.FindChild("cannon").GetComponent<AudioSource>().Play();
    }

    public void OnRestartGame() {
        velocity = Vector3.zero;
        transform.position = originalPos;
        shotFired = true;
    }

    public void OnBecameInvisible() {
        GetComponent<AudioSource>().Stop();
    }

    public void OnBecameVisible() {
        GetComponent<AudioSource>().Play();
    }
}
