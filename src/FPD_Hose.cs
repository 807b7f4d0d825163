/*
 * Water particle effect that starts when it enters an object named with "fire " whose FPD_Fire is
 * enabled. It stops on leaving such a fire, or while it overlaps one whose FPD_Fire is disabled.
 */
using UnityEngine;

public class FPD_Hose : MonoBehaviour
{
  // Use this for initialization
  void Start ()
	{
		// Stopped at start, so water shows only on contact with a fire.
		this.gameObject.GetComponent<ParticleSystem> ().Stop ();
		this.gameObject.GetComponent<ParticleSystem> ().playbackSpeed = 8f;
  }

  void OnTriggerEnter2D(Collider2D other)
	{
		if (other.gameObject.name.Contains ("fire ") && other.gameObject.GetComponent<FPD_Fire>().enabled)
		{
			this.gameObject.GetComponent<ParticleSystem> ().Play ();
		}
	}

  void OnTriggerStay2D(Collider2D other)
	{
		if (other.gameObject.name.Contains ("fire ") && !other.gameObject.GetComponent<FPD_Fire>().enabled)
		{
			this.gameObject.GetComponent<ParticleSystem> ().Stop ();
		}
	}

	void OnTriggerExit2D(Collider2D other)
	{
		if (other.gameObject.name.Contains ("fire ") && other.gameObject.GetComponent<FPD_Fire>().enabled)
		{
			this.gameObject.GetComponent<ParticleSystem> ().Stop ();
		}
	}
}
