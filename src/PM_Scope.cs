using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class PM_Scope : MonoBehaviour {
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Plays the bullet's own "scopeEffect" particles when a bullet enters; that child must exist
	/// on every object named "bullet".
	/// </summary>
	void OnTriggerEnter2D(Collider2D col) {
		//if bullet enter to scope do color efect
		if (col.gameObject.name == "bullet") {
			col.gameObject.transform.Find ("scopeEffect").GetComponent<ParticleSystem> ().Play ();
		}
	}
}
